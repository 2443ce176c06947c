namespace Meta.Platform
{
    /// <param name="progressPercentage">Percentage completed.</param>
    /// <param name="message">Current operation in progress. May be an empty string if not applicable.</param>
    public delegate void UpdateProgressChangedEventHandler(int progressPercentage, string message);
}
