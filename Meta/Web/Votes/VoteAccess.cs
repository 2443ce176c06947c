/*
 * Caching layer over the vote data provider. Reads look in MCache under a key built from their
 * arguments, ask the provider only on a miss, and then cache the result. Writes clear the cached
 * entries before passing the change to the provider.
 */
using System.Collections.Generic;

using Meta.Portal;
using Meta.Web.Common;

namespace Meta.Web.Votes
{
    public class VoteAccess
    {
        public static int Access(Vote vote, ObjectAction action)
        {
            // Clears this vote's own entry and the entries matched by the votes pattern, so later
            // reads of the full list and of every page go back to the provider.
            MCache.Remove(string.Format("vote-{0}", vote.VoteId));
            MCache.RemoveByPattern("votes");

            return VoteDataProvider.Instance().Access(vote, action);
        }
        public static Vote GetVote(int voteId)
        {
            string key = string.Format("vote-{0}", voteId);
            Vote vote = MCache.Get( key ) as Vote ;

            if (vote == null)
            {
                vote = VoteDataProvider.Instance().GetVote(voteId);
                MCache.Insert(key, vote);
            }

            return vote;
        }
        public static List<Vote> GetVotes()
        {
            string key = "votes";
            List<Vote> votes = MCache.Get(key) as List<Vote>;
            if (votes == null)
            {
                votes = VoteDataProvider.Instance().GetVotes();

                MCache.Insert(key, votes);
            }
            return votes;
        }
        public static ObjectSet GetVotes(int state,  int pageIndex, int pageSize)
        {
            // Each state, page and size combination has its own entry; for example, state 1, page
            // 2 and size 20 give votes-1-2-20.
            string key = string.Format("votes-{0}-{1}-{2}",state ,  pageIndex, pageSize);
            ObjectSet os = MCache.Get(key) as ObjectSet;

            if (os == null)
            {
                os = VoteDataProvider.Instance().GetVotes(state, pageIndex, pageSize);

                MCache.Insert(key, os);
            }
            return os;
        }
    }
}
