namespace FendeVo
{
	/// <summary>
	/// 记录类型
	/// </summary>
	public enum RecordType
	{
		/// <summary>
		/// 作者
		/// </summary>
		Author,
		/// <summary>
		/// 来源
		/// </summary>
		Source,
		/// <summary>
		/// 关键字
		/// </summary>
		KeyWord,
	}
}
