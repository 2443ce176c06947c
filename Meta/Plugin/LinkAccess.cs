/*
 * Cached read access to Link entities, plus a write path that clears link cache entries and then
 * runs the action through DataHelper. The reads cache by id, by filtered page, and as the full
 * list.
 */
using Meta.Data;
using Meta.Generating.Tags;
using Meta.Generating;
using Meta.Passport;
using Meta.Web.UI;

namespace Meta.Plugin
{
    public class LinkAccess
    {
        public static void Access(Link link, ActionType action)
        {
            // The cache is cleared before the write, so later reads refetch instead of serving
            // stale lists.
            MCache.RemoveByPattern("link.");
            DataHelper.Execute(Link.EntityCode, link, action);
        }

        public static Link GetLink(int id)
        {
            string key = string.Format("link-{0}", id);
            Link l = MCache.Get(key) as Link;
            if (l == null)
            {
                l = DataHelper.Get(Link.EntityCode, id) as Link;
                MCache.Insert(key, l);
            }
            return l;
        }

        public static ObjectSet GetLinks(int groupId, int enable, int pageIndex, int pageSize)
        {
            // Every argument is part of the key, so each filter and page combination is cached
            // separately; for example groupId 3, enable -1, pageSize 10 and pageIndex 2 give
            // "links-3--1-10-2".
            string key = string.Format("links-{0}-{1}-{2}-{3}",
                groupId, enable, pageSize, pageIndex);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                Query q = new Query(Link.EntityCode);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                // groupId -1 or lower means no group filter, and enable -1 means no enable filter.
                if(groupId>-1)
                q.AddParam("groupid", groupId);
                if(enable!=-1)
                q.AddParam("enable", enable);
                // Results are ordered by sortorder first, then by traffic.
                q.AddSort("sortorder", true);
                q.AddSort("traffic", true);
                os = DataHelper.GetList(q);
                MCache.Insert(key, os);
            }
            return os;
        }

        public static ObjectSet GetLinks()
        {
            string key = "links";
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                Query q = new Query(Link.EntityCode);
                os = DataHelper.GetList(q);
                MCache.Insert(key, os);
            }
            return os;
        }

        /// <summary>
        /// The argument is matched against sortOrder, and this overload bypasses the cache.
        /// </summary>
        public static ObjectSet GetLinks(int os)
        {
            Query q = new Query(Link.EntityCode);
            q.AddParam("sortOrder", os);
            return DataHelper.GetList(q);
        }
    }
}
