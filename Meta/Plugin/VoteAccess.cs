/*
 * Defines the Answer content type and the static data access for votes. Single votes and vote
 * lists are read through MCache and loaded from DataHelper on a miss. Writes go through Access,
 * which clears the related cache entries before running the action.
 */
using System.Collections.Generic;
using Meta.Data;
using Meta.Contents;
using System.Xml.Serialization;

namespace Meta.Plugin
{
    public class Answer : Content
    {
        private string body;

        public string Body { get { return body; } set { body = value; } }

        public override bool AllowExtend { get { return false; } }

        public override string ContentType
        {
            get { return "ans"; }
        }
    }
    /// <summary>
    /// data access for vote
    /// </summary>
    public class VoteAccess
    {
        /// <summary>
        /// Cache entries are removed before the write runs, so the next GetVote or GetVotes call
        /// reloads from DataHelper.
        /// </summary>
        public static void Access(Vote vote,ActionType action)
        {
            MCache.Remove(string.Format("vote-{0}", vote.Id));
            MCache.RemoveByPattern("Votes");

            DataHelper.Execute(Vote.EntityCode,vote, action);
        }

        public static Vote GetVote(int voteId)
        {
            string dialogCacheKey = string.Format("vote-{0}", voteId);

            // Read-through cache: a miss loads the vote by id and stores whatever comes back under
            // "vote-{id}".
            Vote vote = MCache.Get(dialogCacheKey) as Vote;
            if (vote == null)
            {
                vote = DataHelper.Get(Vote.EntityCode, voteId) as Vote;
                MCache.Insert(dialogCacheKey, vote);
            }
            return vote;
        }

        /// <summary>
        /// 获取当前有效的调查
        /// </summary>
        /// <returns></returns>
        public static List<Vote> GetVotes()
        {
            string cacheKey = "votes";
            List<Vote> list = MCache.Get(cacheKey) as List<Vote>;
            if (list == null)
            {
                list = new List<Vote>(); ;

                Query query = new Query(Vote.EntityCode);
                // Both are set to -1 here, unlike the paged overload, which passes the caller's
                // values through.
                query.PageIndex = -1;
                query.PageSize = -1;
                // These two parameters keep only votes whose begindate is before getdate() and
                // whose enddate is after it, which matches the summary's "current" votes.
                query.AddParam("begindate", "getdate()", "<");
                query.AddParam("enddate", "getdate()", ">");
                query.AddParam("enable", "1");
                query.AddSort("id desc");
                ObjectSet os = DataHelper.GetList(query);
                // Copies the rows into a typed list, so the cached value is a List<Vote> and the
                // "as List<Vote>" check on later calls succeeds.
                foreach (Vote vote in os.List)
                {
                    list.Add(vote);
                }

                MCache.Insert(cacheKey, list);
            }
            return list;
        }

        public static ObjectSet GetVotes(int enable, int pageIndex, int pageSize)
        {
            // Every combination of arguments gets its own entry. For example, enable 1, page 2,
            // size 10 is cached as "votes-1-2-10".
            string cacheKey = string.Format("votes-{0}-{1}-{2}", enable, pageIndex, pageSize);
            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;
            if (os == null)
            {
                Query query = new Query(Vote.EntityCode);
                query.PageIndex = pageIndex;
                query.PageSize = pageSize;
                // Any enable of -1 or below adds no enable filter, so both enabled and disabled
                // votes are returned.
                if (enable > -1)
                    query.AddParam("enable", enable);
                query.AddSort("id desc");

                os = DataHelper.GetList(query);

                MCache.Insert(cacheKey, os);
            }
            return os;
        }
    }
}
