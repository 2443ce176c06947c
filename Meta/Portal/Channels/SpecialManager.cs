/*
 * Caches specials read from the portal data provider. Single specials are stored under
 * "Special-{id}" and channel lists under "Specials-{channelId}-{display}". Both kinds of entry are
 * cleared before each write.
 */
using System.Collections.Generic;
using Meta.Portal.DataProvider;
using Meta.Web;
using Meta;

namespace Meta.Portal.Channels
{
	/// <summary>
	/// 专题管理
	/// </summary>
	public class SpecialManager
	{
		/// <summary>
		/// 获取专题
		/// </summary>
		/// <param name="specialId"></param>
		/// <returns></returns>
		public static Special GetSpecial(int specialId)
		{
			string key = string.Format("Special-{0}", specialId);

			Special special = MCache.Get(key) as Special;
			if (special == null)
			{
				special = PortalDataProvider.Instance().GetSpecial(specialId);
				// A missing special is not cached, so every lookup of an unknown id goes to the
				// provider.
				if (special != null)
					MCache.Insert(key, special);
			}

			return special;
		}

		/// <summary>
		/// 获取专题集合
		/// </summary>
		/// <param name="channelId"></param>
		/// <param name="dispaly"></param>
		/// <returns></returns>
		public static List<Special> GetSpecials(int channelId, DisplayStyle dispaly)
		{
			string key = string.Format("Specials-{0}-{1}", channelId, dispaly);
			List<Special> specials = MCache.Get(key) as List<Special>;
			if (specials == null)
			{
				specials = PortalDataProvider.Instance().GetSpecials(channelId, dispaly);
				// The list is inserted without the null check that GetSpecial makes.
				MCache.Insert(key, specials);
			}
			return specials;
		}

		/// <summary>
		/// 专题操作
		/// </summary>
		/// <param name="sp"></param>
		/// <param name="operate"></param>
		public static void SpecialOperate(Special sp, Operate operate)
		{
			// Clears the cached lists by pattern along with the single entry, so both kinds of
			// read reload after the write.
			MCache.RemoveByPattern("Specials.");
			MCache.Remove("Special-" + sp.SpecialId);
			PortalDataProvider.Instance().SpecialOperate(sp, operate);
		}
	}
}
