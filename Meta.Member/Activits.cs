/*
 * Static helpers that read and write activities of a given entity type through DataHelper. Single
 * records and owner or author pages are cached in MCache under keys built from the type and an id.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;
using System.Web;

namespace Meta.Member
{
	/// <summary>
	/// <b>动态的基本数据操作方法。</b>
	/// </summary>
	/// <example>
	/// 访问某个数据
	/// <code>
	/// Activit a = Meta.Member.Activits.Get("Status", 1);
	/// </code>
	/// </example>
    public class Activits
    {
        /// <summary>
        /// 访问。
        /// </summary>
        public static void Access(string etype, Activit at, ActionType a)
        {
            // Clears every cached view the record appears in before the write; for etype Status,
            // Id 5, OwnerId 3 and UserId 7 the keys are Status-5, Status-o-3 and Status-u-7,
            // matching those built by Get and the paging methods.
            MCache.Remove(etype + "-" + at.Id);
            MCache.Remove(etype + "-o-" + at.OwnerId);
            MCache.Remove(etype + "-u-" + at.UserId);
            DataHelper.Execute(etype, at, a);
        }

        /// <summary>
        /// 取活动。
        /// </summary>
        public static Activit Get(string etype, int id)
        {
            string key = etype + "-" + id;
            Activit a = MCache.Get(key) as Activit;
            // On a miss the record is loaded from the store and cached under the same key that
            // Access removes.
            if (a == null)
            {
                a = DataHelper.Get(etype, id) as Activit;
                MCache.Insert(key, a);
            }
            return a;
        }

        /// <summary>
        /// 取指定用户的Activit。
        /// </summary>
        public static ObjectSet GetDataByOwnerId(string etype, int oid,
            int pageIndex, int pageSize)
        {
            return Interactions.GetPage(etype + "-o-" + oid, etype, "ownerid", oid, pageIndex, pageSize);
        }

        /// <summary>
        /// 取得指定人员的动态。
        /// </summary>
        public static ObjectSet GetDataByUserId(string etype, int uid,
            int pageIndex, int pageSize)
        {
            return Interactions.GetPage(etype + "-u-" + uid, etype, "userid", uid, pageIndex, pageSize);
        }
		
		public static ObjectSet GetDataByOwnerId(string etype, int oid, NameValueCollection param, int pageIndex, int pageSize)
		{
			Query q = new Query(etype);
			q.PageIndex = pageIndex;
			q.PageSize = pageSize;
			q.AddParam("ownerid", oid);
			// Sorts newest first by id; this overload passes no cache key, so Access does not
			// clear its results.
			q.AddSort(" id desc");
				
			// Each extra key becomes another filter; with null only the owner filter applies.
			if (param != null)
			{
				foreach (string s in param.Keys)
				{
					q.AddParam(s, param[s]);
				}
			}
			return DataHelper.GetList(q);
		}
    }
}
