/*
 * Reads and changes user score totals through UsersDataProvider, caching each UserScore per
 * request in Context under "score-{userId}". GetScore falls back to creating a starting UserScore
 * for an existing user with no stored score, seeds it from the UCScoreset provider and saves it
 * through Operate. Operate clears the cache entry before writing and sends only UserId on delete.
 * Score history is written by Record and read through GetScoreRecords, which caches in MCache by
 * all filter values.
 */
using Meta.Contents;
using System;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using System.Reflection;

namespace Meta.UC
{
    public class Scores : Access
    {
        /// <summary>
        /// 用户分数信息
        /// </summary>
        /// <param name="score"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static int Operate(UserScore score, ObjectAction action)
        {
            Context["score-" + score.UserId] = null;
            object objAction = score;
            if (action == ObjectAction.Delete)
            {
                objAction = score.UserId;
            }
            return UsersDataProvider.Instance().ScoreCUD(objAction, action);
        }

        public static UserScore GetScore(int userID)
        {
            string cachekey ="score-"+ userID ;
            UserScore userscore = Context[cachekey] as UserScore;
            if (userscore == null)
            {
                userscore = UsersDataProvider.Instance().GetScore(userID);
                Context[cachekey] = userscore;
            }
            if (userscore == null)
            {
                User user = Users.GetUser(userID);
                if (user != null)
                {
                    userscore = new UserScore();
                    userscore.UserId = userID;
                    IScoreset scoreset = ProviderManager.Instance("UCScoreset") as IScoreset;
                    // Reflection finds every public decimal property of UserScore, which are
                    // Extend1 to Extend8. SetExtend adds each starting amount to the zero default,
                    // so Initial("Extend1") = 10 leaves Extend1 at 10.
                    PropertyInfo[] props = typeof(UserScore).GetProperties();
                    decimal n;
                    foreach (PropertyInfo prop in props)
                    {
                        if (prop.PropertyType == typeof(Decimal))
                        {
                            n = scoreset.Initial(prop.Name);
                            userscore.SetExtend(prop.Name, n);
                        }
                    }
                    // The new score is saved but not put back into Context, because Operate has
                    // just cleared that key. The next GetScore in this request reads it from the
                    // provider.
                    Operate(userscore, ObjectAction.Create);
                }
            }
            return userscore;
        }

        public static void Record(ScoreRecord record)
        {
            UsersDataProvider.Instance().Record(record);
        }

        public static ObjectSet GetScoreRecords(int userId, ScoreAction action, DateTime sdate, DateTime edate, int pageIndex, int pageSize)
        {
            // All six filter values form the key, so each distinct user, action, date range and
            // page is cached as a separate entry.
            string key = string.Format("scorerecords-{0}-{1}-{2}-{3}-{4}-{5}",
                userId, action, sdate, edate, pageIndex, pageSize);
            ObjectSet records =  MCache.Get(key) as ObjectSet;
            if (records == null)
            {
                records = UsersDataProvider.Instance().GetScoreRecords(userId, action, sdate, edate, pageIndex, pageSize);
                MCache.Insert(key, records);
            }
            return records;
        }
    }
}
