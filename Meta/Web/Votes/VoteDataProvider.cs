using System.Configuration;

using System.Collections.Generic;
using Meta.Web.Common;

namespace Meta.Web.Votes
{
#if OLDER_COPY
    //interface
    public interface IVoteDataProvider
    {
        int Access(Vote vote, ObjectAction action);
        Vote GetVote(int voteId);
        List<Vote> GetVotes();
        ObjectSet GetVotes(int state,   int pageIndex, int pageSize);
    }
#endif

    public abstract class VoteDataProvider
    {
        public static readonly string DataProviderName = "ModuleDataProvider";

        private static IVoteDataProvider _defaultInstance=null;


        static VoteDataProvider()
        {
            CreateDefaultProvider();
        }

        public static IVoteDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            _defaultInstance = MCache.Get(DataProviderName)as IVoteDataProvider;

            if (_defaultInstance == null)
            {

                _defaultInstance = Meta.Web.Configuration.ProviderManager.Instance(DataProviderName) as IVoteDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }

    }
}
