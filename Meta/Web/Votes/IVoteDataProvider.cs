/*
 * Declares the vote storage contract: one action-driven Access call for changes, plus lookups of
 * all votes, a single vote, or a page filtered by state.
 */
using System.Collections.Generic;
using System.Web;


using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta;

namespace Meta.Web.Votes
{
    public enum VoteMode
    {
        Radio,
        Check 
    }

    public interface IVoteDataProvider
    {
        int Access(Vote vote, ObjectAction action);

        List<Vote> GetVotes();

        Vote GetVote(int voteId);

        ObjectSet GetVotes(int state, int pageIndex, int pageSize);
    }
}
