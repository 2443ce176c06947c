/*
 * Reads and writes Message records through DataHelper, caching list results in MCache under keys
 * that begin with "message-". Every write goes through Access, which first clears cache entries
 * matching "message", so a later list call queries afresh. GetMessages turns optional filters, a
 * search word and a sort string into a paged Query, and a search that reaches the database also
 * raises totalview on every matching row.
 */
using System.Text.RegularExpressions;
using Meta.Data;
using Meta.Generating.Tags;
using Meta.Generating;

namespace Meta.Plugin
{
    public class MessageAccess
    {
        public static void Access(Message o, ActionType ac)
        {
            MCache.RemoveByPattern("message");
            DataHelper.Execute(Message.EntityCode, o, ac);
        }

        public static Message GetMessage(int id)
        {
            return DataHelper.Get(Message.EntityCode, id) as Message;
        }

        public static Message GetMessage(int id,bool updateTotalView)
        {
            Message m = GetMessage(id);
            if (updateTotalView)
            {
                // The view count is written back through Access, which also clears cached lists.
                m.TotalView += 1;
                Access(m, ActionType.Update);
            }
            return m;
        }

        public static ObjectSet GetMessages(int groupId,int display,int state,string word, int pageIndex, int pageSize, string sortOrder)
        {
            string key = string.Format("message-{0}-{1}-{2}-{3}-{4}-{5}-{6}",
                groupId,display,state,word,pageSize, pageIndex, sortOrder);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            // q stays null on a cache hit, so the totalview update below runs only when the list
            // was actually queried.
            Query q = null;
            if (os == null)
            {
                q = new Query(Message.EntityCode);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                q.AddParam("groupid", groupId);
                // -1 means no filter for display or state.
                if (display != -1)
                    q.AddParam("display", display);
                if (state != -1)
                    q.AddParam("state", state);
                if (!string.IsNullOrEmpty(word))
                {
                    word = Query.CleanSqlString(word);
                    // The "(" before subject and ")" after content bracket the OR pair, so it
                    // joins the AND filters as one condition.
                    q.AddParam("(subject", "'%" + word + "%'", "like", LogicalOperator.And);
                    q.AddParam("content", "'%" + word + "%')", "like", LogicalOperator.Or);
                }

                // The sort falls back to "id desc" unless every comma part is a name with optional
                // asc/desc; "id desc,subject" passes, "id desc limit" fails.
                if (string.IsNullOrEmpty(sortOrder) || !IsSortOrder(sortOrder))
                    q.AddSort("id desc");
                else
                    q.AddSort(sortOrder);
                os = DataHelper.GetList(q);
                MCache.Insert(key, os);
            }
            if (q != null && !string.IsNullOrEmpty(word)&&os.TotalCount>0)
            {
                Entity e= EntityConfig.GetConfig().FindNode(Message.EntityCode);
                string sql = string.Format("update {0} set totalview=totalview+1 where {1}",
                    DataHelper.Tableprefix+e.Table,
                    q.GetQueryString());
                DataHelper.ExecuteSql(sql);
            }
            return os;
        }

        public static ObjectSet GetMessages(int groupId, int display, int state, int pageIndex, int pageSize)
        { return GetMessages(groupId, display, state, null, pageIndex, pageSize, null); }

        private static bool IsSortOrder(string sortOrder)
        {
            foreach (string part in sortOrder.Split(','))
            {
                if (!Regex.IsMatch(part, @"^\s*[A-Za-z_][A-Za-z0-9_\.]*(\s+(asc|desc))?\s*$", RegexOptions.IgnoreCase))
                    return false;
            }
            return true;
        }
    }
}
