/*
 * Cached data access for Board entities. Reads go through MCache under Board-{id}, and each write
 * first evicts both that entry and the owner's Boards-{ownerId} entry.
 */
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Member
{
    public class BoardAccess
    {
        public static void Access(Board b, ActionType a)
        {
            // Both keys are cleared before the write, so the next read of either the board or the
            // owner's list reloads from the data layer.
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
            // Uses the same Boards-{ownerId} key that Access clears, so owner pages reload after
            // any board change.
            return Interactions.GetPage(string.Format("Boards-{0}", oid), Board.EntityCode, "ownerid", oid, pageIndex, pageSize);
        }
    }
}
