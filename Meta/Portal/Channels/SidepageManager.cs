/*
 * Serves side pages from a list cached under the "sidepages" key. The list is loaded from the
 * portal data provider on a cache miss. Every write through Access drops the cache, so the next
 * read reloads it.
 */
using System.Collections.Generic;
using Meta.Portal.DataProvider;
using Meta.Web;
using Meta;

namespace Meta.Portal.Channels
{
	/// <summary>
	/// 边页管理
	/// </summary>
	public class SidepageManager
	{
		private static string key = "sidepages";
		/// <summary>
		/// 获取面页列表
		/// </summary>
		/// <returns></returns>
		public static List<Sidepage> GetSidepages()
		{
			List<Sidepage> sps = MCache.Get(key) as List<Sidepage>;
			if (sps == null)
			{
				sps = PortalDataProvider.Instance().GetSidepages();
				MCache.Insert(key, sps);
			}
			return sps;
		}
		/// <summary>
		/// 获取单个边业
		/// </summary>
		/// <param name="pageID"></param>
		/// <returns></returns>
		public static Sidepage GetSidepage(int pageID)
		{
			List<Sidepage> sps = GetSidepages();
			foreach (Sidepage sp in sps)
			{
				// Scans the cached list in order and returns null when no page has the id.
				if (sp.PageID == pageID)
					return sp;
			}
			return null;
		}
		/// <summary>
		/// 操作边页
		/// </summary>
		/// <param name="page"></param>
		/// <param name="operate"></param>
		/// <returns></returns>
		public static Sidepage Access(Sidepage page,Operate operate)
		{
			// The cache entry is removed before the provider call, so it is dropped even if the
			// write throws.
			MCache.Remove(key);
			return PortalDataProvider.Instance().SidepageAccess(page, operate);
		}
	}
}
