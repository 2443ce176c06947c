using System.Collections.Generic;
using Meta.Data;

namespace Meta.Member
{
    public class BoardAccess
    {
        public static void Access(Board b, ActionType a)
        {
            MCache.Remove(string.Format("Board-{0}", b.Id));
            MCache.Remove(string.Format("Boards-{0}",b.OwnerId));
            DataHelper.Execute(Board.EntityCode, b, a);
        }

        public static Board GetBoard(int id)
        {
            string cacheKey = string.Format("Board-{0}", id);
            Board member = MCache.Get(cacheKey) as Board;
            if (member == null)
            {
                member = DataHelper.Get(Board.EntityCode, id) as Board;
                MCache.Insert(cacheKey, member);
            }
            return member;
        }

        public static ObjectSet GetBoardsByOwnerId(int oid, int pageIndex, int pageSize)
        {
            string cacheKey = string.Format("Boards-{0}", oid);
            string pageKey = string.Format("{0}-{1}", pageIndex, pageSize);
            Dictionary<string, ObjectSet> pages = MCache.Get(cacheKey) as Dictionary<string, ObjectSet>;
            if (pages == null)
            {
                pages = new Dictionary<string, ObjectSet>();
                MCache.Insert(cacheKey, pages);
            }
            ObjectSet os;
            lock (pages)
            {
                pages.TryGetValue(pageKey, out os);
            }
            if (os == null)
            {
                Query q = new Query(Board.EntityCode);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                q.AddParam("ownerid", oid);
                q.AddSort(" id desc");
                os = DataHelper.GetList(q);
                lock (pages)
                {
                    pages[pageKey] = os;
                }
            }
            return os;
        }
    }
}
