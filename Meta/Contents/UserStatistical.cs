/*
 * Holds a user's content counters and per-recommendation totals: denied, allowed, pending, posts,
 * views, polls and replies, all filled by the data provider. ToCount fetches or caches an instance
 * per user, channel, content type and optional start date, and attaches the current User on each
 * call. The name properties read through User, so it must be set first.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using Meta.Passport;

namespace Meta.Contents
{
    public class UserStatistical
    {
        /// <summary>
        /// 用户
        /// </summary>
        private User _user;
        /// <summary>
        /// 不允许
        /// </summary>
        private int totalDeny = 0;
        /// <summary>
        /// 通过
        /// </summary>
        private int totalAllow = 0;
        /// <summary>
        /// 等待审批
        /// </summary>
        private int totalNotset = 0;
        /// <summary>
        /// 发表文章
        /// </summary>
        private int totalPost = 0;
        /// <summary>
        /// 查看数
        /// </summary>
        private int totalView = 0;
        /// <summary>
        /// 投票数
        /// </summary>
        private int totalPoll = 0;
        /// <summary>
        /// 回复数
        /// </summary>
        private int totalReply = 0;

        /// <summary>
        /// Holds recommendation counts keyed by ID string and stays null until TotalRecommendation
        /// is first read.
        /// </summary>
        private NameValueCollection totalRecommendation;


        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Reads through _user, so it throws NullReferenceException if User was never set; ToCount
        /// always sets it.
        /// </summary>
        public string UserName
        {
            get
            {
                return this._user.UserName;
            }
        }

        public int UserID
        {
            get { return _user.UserId; }
        }

        public string NickName
        {
            get
            {
                return this._user.NickName;
            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        public int TotalDeny
        {
            get { return this.totalDeny; }
            set { this.totalDeny = value; }
        }

        public int TotalAllow
        {
            get { return this.totalAllow; }
            set { this.totalAllow = value; }
        }

        public int TotalNotset
        {
            get { return this.totalNotset; }
            set { this.totalNotset = value; }
        }

        public int TotalPost
        {
            get { return this.totalPost; }
            set { this.totalPost = value; }
        }

        public int TotalView
        {
            get { return this.totalView; }
            set { this.totalView = value; }
        }

        public int TotalPoll
        {
            get { return this.totalPoll; }
            set { this.totalPoll = value; }
        }

        public int TotalReply
        {
            get { return this.totalReply; }
            set { this.totalReply = value; }
        }

        /// <summary>
        /// 获取指定推荐数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int this[string id]
        {
            get
            {
                // Keys shorter than two characters give 0; otherwise the first character is
                // dropped and the rest is parsed as an ID, so "r3" reads recommendation 3.
                if (id.Length < 2)
                {
                    return 0;
                }
                else
                {
                    return TotalOfRecommendation(TypeParse.ToInt(id.Substring(1)));
                }
            }
        }

        /// <summary>
        /// 得到推荐的总数
        /// </summary>
        public NameValueCollection TotalRecommendation
        {
            get
            {
                // Created on first access, so callers can add entries to a fresh instance without
                // a null check.
                if (totalRecommendation == null)
                {
                    totalRecommendation = new NameValueCollection();
                }
                return totalRecommendation;
            }
        }

        /// <summary>
        /// 获取指定推荐数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int TotalOfRecommendation(int id)
        {
            // The collection is keyed by the ID's decimal string, and a missing entry is passed to
            // TypeParse.ToInt with 0 as the default.
            string r = TotalRecommendation[id.ToString()];
            return TypeParse.ToInt(r, 0);
        }


        public static UserStatistical ToCount(int userID, string contentType, int channelid)
        {
            // Cache key includes contentType, so each content type gets its own cached result.
            UserStatistical insm = MCache.Get("MCACHE_USERSTATISTICAL-" + userID + "-" + channelid + "-" + contentType) as UserStatistical;
            // On a cache miss, the counts come from the provider with DateTime.MinValue as the
            // start date and are stored under a key with no date part.
            if (insm == null)
            {
                insm = ContentDataProvider.Instance().ToCountOfUser(userID, contentType, channelid, DateTime.MinValue);
                MCache.Insert("MCACHE_USERSTATISTICAL-" + userID + "-" + channelid + "-" + contentType, insm);
            }
            // The user is looked up on every call, even on a cache hit, and is written onto the
            // cached instance itself.
            insm.User = Users.GetUser(userID);
            return insm;
        }

        /// <summary>
        /// Passes start to the provider; in the key, start appears in its default string form, so
        /// the key text follows the current culture's date format.
        /// </summary>
        public static UserStatistical ToCount(int userID, string contentType, int channelid, DateTime start)
        {
            // Content type and start date are part of the key, so each distinct pair gets its own cached entry.
            UserStatistical insm = MCache.Get("MCACHE_USERSTATISTICAL-" + userID + "-" + channelid + "-" + contentType + "-" + start) as UserStatistical;
            if (insm == null)
            {
                insm = ContentDataProvider.Instance().ToCountOfUser(userID, contentType, channelid, start);
                MCache.Insert("MCACHE_USERSTATISTICAL-" + userID + "-" + channelid + "-" + contentType + "-" + start, insm);
            }
            // As in the overload above, the cached instance receives a freshly looked-up user on
            // each call.
            insm.User = Users.GetUser(userID);
            return insm;
        }
    }
}
