/*
 * Caches reads of single links and link pages in front of the data provider returned by
 * LinkDataProvider.Instance(). Each read looks up a string key in MCache and, on a miss, loads
 * from the provider and inserts the result. The single write path, Access, removes cached entries
 * by the "hotlink." pattern before it passes the action to the provider.
 */
using Meta.Web.Common;

namespace Meta.Web.Links
{
    /// <summary>
    /// 用户访问类
    /// </summary>
    public  class HotlinkAccess
    {
        /// <summary>
        /// 用户访问
        /// </summary>
        public static int Access(Hotlink hotlink, ObjectAction ObjectAction)
        {
            MCache.RemoveByPattern("hotlink.");
            // The provider's int result is returned unchanged.
            return LinkDataProvider.Instance().Access(hotlink, ObjectAction);
        }

        /// <summary>
        /// 获取热点链接
        /// </summary>
        public static Hotlink GetHotlink(int id)
        {
            string key = string.Format("hotlink-{0}", id);

            Hotlink hotlink = MCache.Get(key) as Hotlink;

            if (hotlink == null)
            {
                 hotlink = LinkDataProvider.Instance().GetHotlink(id);
                 MCache.Insert(key, hotlink);
            }

            return hotlink;
        }

        /// <summary>
        /// 获取链接集合
        /// </summary>
        public static ObjectSet GetHotlinks(int groupId, ApproveState state,int pageIndex, int pageSize)
        {
            // The key puts pageSize before pageIndex, the reverse of the argument order, and
            // stores the state as its int value.
            string key = string.Format("hotlinks-{0}-{1}-{2}-{3}", groupId,(int)state, pageSize,pageIndex);

            ObjectSet set = MCache.Get(key) as ObjectSet;

            if (set == null)
            {
                set = LinkDataProvider.Instance().GetHotlinks(groupId,(int)state, pageIndex, pageSize);
                MCache.Insert(key, set);
            }

            return set;
        }

        /// <summary>
        /// 获取链接集合
        /// </summary>
        public static ObjectSet GetHotlinks(int groupId, int pageIndex, int pageSize)
        {
            // Passes -1 in place of a state; for group 3, page 2 and size 20 the key is
            // "hotlinks-3--1-20-2".
            string key = string.Format("hotlinks-{0}-{1}-{2}-{3}", groupId, -1, pageSize, pageIndex);

            ObjectSet set = MCache.Get(key) as ObjectSet;

            if (set == null)
            {
                set = LinkDataProvider.Instance().GetHotlinks(groupId, -1, pageIndex, pageSize);
                MCache.Insert(key, set);
            }

            return set;
        }
    }
}
