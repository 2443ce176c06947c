/*
 * Cached access to interaction records of any entity type, named by etype. A single record is
 * cached under "etype-id". Lists by owner or by creator are cached under "etype-o-ownerId" and
 * "etype-u-userId", and each list key holds a dictionary of the pages read so far. Access drops
 * all three keys for a record before handing the action to DataHelper, so later reads rebuild from
 * the data layer. The filtered owner query with extra parameters bypasses the cache.
 */
using System.Collections.Generic;
using Meta.Data;
using System.Collections.Specialized;
using Meta.Passport;

namespace Meta.Member
{
    public class Interactions
    {

        public static void Access(string etype, Interaction at, ActionType a)
        {
            MCache.Remove(etype + "-" + at.Id);
            MCache.Remove(etype + "-o-" + at.OwnerId);
            MCache.Remove(etype + "-u-" + at.UserId);
            DataHelper.Execute(etype, at, a);
        }
        /// <summary>
        /// 根据记录ID获取交互行为记录
        /// </summary>
        public static Interaction Get(string etype,int id)
        {
            // Example: etype "frd" and id 7 give the key "frd-7", the same key Access removes.
            string ck = etype + "-" + id;
            Interaction ia = MCache.Get(ck) as Interaction;
            if (ia == null)
            {
                ia = DataHelper.Get(etype,id) as Interaction;
                MCache.Insert(ck, ia);
            }
            return ia;
        }

        /// <summary>
        /// 根据记录拥有者获取交互行为记录
        /// </summary>
        public static ObjectSet GetDataByOwnerId(string etype,int oid,int pageIndex,int pageSize)
        {
            return GetPage(etype + "-o-" + oid, etype, "ownerid", oid, pageIndex, pageSize);
        }
        /// <summary>
        /// 根据记录创建者获取交互行为记录
        /// </summary>
        public static ObjectSet GetDataByUserId(string etype, int uid, int pageIndex, int pageSize)
        {
            return GetPage(etype + "-u-" + uid, etype, "userid", uid, pageIndex, pageSize);
        }

        /// <summary>
        /// 按页缓存: 键下存放已读过的各页(按页码和页大小), 移除该键即清除所有页
        /// </summary>
        internal static ObjectSet GetPage(string key, string etype, string field, int id, int pageIndex, int pageSize)
        {
            // Example: page 2 at size 20 is stored as "2-20", so the same page at another size is
            // a separate entry.
            string pk = pageIndex + "-" + pageSize;
            Dictionary<string, ObjectSet> pages = MCache.Get(key) as Dictionary<string, ObjectSet>;
            ObjectSet os = null;
            if (pages == null || !pages.TryGetValue(pk, out os))
            {
                Query q = new Query(etype);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                q.AddParam(field, id);
                // Highest id first.
                q.AddSort(" id desc");
                os = DataHelper.GetList(q);
                // Builds a new dictionary instead of adding to the cached one, so a caller still
                // holding the previous dictionary never sees it change. The copy then replaces it
                // under the same key.
                pages = pages == null ? new Dictionary<string, ObjectSet>() : new Dictionary<string, ObjectSet>(pages);
                pages[pk] = os;
                MCache.Insert(key, pages);
            }
            return os;
        }

        public static ObjectSet GetDataByOwnerId(string etype, int oid,NameValueCollection param, int pageIndex, int pageSize)
        {
             Query q = new Query(etype);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                // Non-admins see only records with their ownerid. An admin sees records whose
                // contentId matches the ContentId of the shop loaded for Authentication.AdminId.
                if(!Authentication.IsAdmin)
                    q.AddParam("ownerid", oid);
                else
                {
                  AdminShop ashop=  new AdminShop();
                    Shop s= ashop.GetObj(Authentication.AdminId) as Shop;
                    q.AddParam("contentId",s.ContentId.ToString(),true);
                }
                q.AddSort(" id desc");
                // Every extra key becomes another query parameter, added after the owner or shop
                // filter.
                if (param != null)
                {
                    foreach (string k in param.Keys)
                    {
                        q.AddParam(k, param[k]);
                    }
                }
                return DataHelper.GetList(q);
        }
    }
}
