using System;

namespace FendeVo
{
	/// <summary>
	/// 搜索排列方式
	/// </summary>
	public enum SearchSort
	{
		/// <summary>
		/// 最早
		/// </summary>
		DateAsc = 1,
		/// <summary>
		/// 最新
		/// </summary>
		DateDesc = 2,
		/// <summary>
		/// 相关性
		/// </summary>
		Relevance = 3,
		/// <summary>
		/// 页面排列
		/// </summary>
		Index = 4,
	}
}
