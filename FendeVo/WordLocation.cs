namespace FendeVo
{
	/// <summary>
	/// 词条位置定义
	/// </summary>
	public enum WordLocation
	{
		/// <summary>
		/// 标签
		/// </summary>
		Tag,
		/// <summary>
		/// 标题
		/// </summary>
		Subject,
		/// <summary>
		/// 摘要
		/// </summary>
		Description,
		/// <summary>
		/// 正文
		/// </summary>
		Body,
		/// <summary>
		/// 作者
		/// </summary>
		Author
	}
}
