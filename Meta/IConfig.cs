namespace Meta
{
	/// <summary>
	/// 配置文件
	/// </summary>
	public interface IConfig
	{
		/// <summary>
		///  配置文件
		/// </summary>
		string GetConfigfile();
	}
}
