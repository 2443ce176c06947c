using System;
 

namespace Meta.Contents {

	/// <summary>
	/// 搜索结果排序依据常量
	/// </summary>
	public enum SearchSort {
		/// <summary>
		/// 按时间升序输出
		/// </summary>
		DateAsc = 1,
		/// <summary>
		/// 按最新时间降序输出
		/// </summary>
		DateDesc = 2,
		/// <summary>
		/// 按相关性输出
		/// </summary>
		Relevance = 3,
		/// <summary>
		/// 按排序值输出
		/// </summary>
		Index = 4,
		// 调用者使用的同义名称
		ByTimeAsc = DateAsc, ByTimeDesc = DateDesc, ByID = Index
	}
}
