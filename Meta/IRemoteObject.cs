namespace Meta
{
	/// <summary>
	/// It's a template to support creating remote object.
	/// </summary>
	public interface IRemoteObject
	{
		/// <summary>
		/// Calls method on the object selected by typeKey, passing args.
		/// </summary>
		object Invoke(string typeKey, string method, params object[] args);
	}
}
