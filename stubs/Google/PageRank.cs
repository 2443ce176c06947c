namespace Meta.Web.UI
{
    /// <summary>
    /// Stand-in for the checksum that signs a Google toolbar PageRank query (AlexaHelper.GooglePR).
    /// That service can't be reached here; this signs the query with a plain FNV-1a hash of
    /// "info:" + url, so the lookup runs and, getting no rank back, shows its "unknown" text.
    /// </summary>
    public class PageRank
    {
        public string CalculateChecksum(string url)
        {
            uint hash = 2166136261;
            foreach (char c in "info:" + url)
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash.ToString();
        }
    }
}
