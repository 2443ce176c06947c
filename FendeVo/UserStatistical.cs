using System.Collections.Specialized;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo
{
    /// <summary>
    /// Per-user totals for one channel, cached by ToCount.
    /// </summary>
    public class UserStatistical
    {
        int totalDeny;
        int totalAllow;
        int totalNotset;
        int totalPost;
        int totalView;
        int totalPoll;
        int totalReply;

        User _user;
        /// <summary>
        /// 用户
        /// </summary>
        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            // UserName, UserID and NickName need User to be set first; ToCount sets it.
            get { return _user.UserName; }
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID
        {
            get { return _user.UserId; }
        }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName
        {
            get { return _user.NickName; }
        }

        /// <summary>
        /// 合计阻止
        /// </summary>
        public int TotalDeny
        {
            get { return totalDeny; }
            set { totalDeny = value; }
        }

        /// <summary>
        /// 合计同意
        /// </summary>
        public int TotalAllow
        {
            get { return totalAllow; }
            set { totalAllow = value; }
        }

        /// <summary>
        /// 合计不确定
        /// </summary>
        public int TotalNotset
        {
            get { return totalNotset; }
            set { totalNotset = value; }
        }

        /// <summary>
        /// 合计发文
        /// </summary>
        public int TotalPost
        {
            get { return totalPost; }
            set { totalPost = value; }
        }

        /// <summary>
        /// 合计阅读数
        /// </summary>
        public int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        }

        /// <summary>
        /// 合计调查数
        /// </summary>
        public int TotalPoll
        {
            get { return totalPoll; }
            set { totalPoll = value; }
        }

        /// <summary>
        /// 合计评论数
        /// </summary>
        public int TotalReply
        {
            get { return totalReply; }
            set { totalReply = value; }
        }

        /// <summary>
        /// 得到数值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int this[string id]
        {
            get
            {
                // The first character is a prefix and the rest is the id, e.g. "r5" reads
                // TotalOfRecommendation(5); shorter strings give 0.
                if (id.Length < 2) return 0;
                return TotalOfRecommendation(Utils.ToInt(id.Substring(1)));
            }
        }

        NameValueCollection totalRecommendation;

        /// <summary>
        /// 合计推荐数
        /// </summary>
        public NameValueCollection TotalRecommendation
        {
            get
            {
                // Created on first use so callers never get null.
                if (totalRecommendation == null) totalRecommendation = new NameValueCollection();
                return totalRecommendation;
            }
        }

        /// <summary>
        /// 得到符合评分的统计
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int TotalOfRecommendation(int id)
        {
            // Keys are decimal id strings; 0 is the default for a missing or unreadable value.
            string r = TotalRecommendation[id.ToString()];
            return Utils.ToInt(r, 0);
        }

        /// <summary>
        /// 得到发文量统计
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="contentType"></param>
        /// <param name="channelid"></param>
        /// <returns></returns>
        public static UserStatistical ToCount(int userID, string contentType, int channelid)
        {
            // Key holds the user and channel ids and the content type, e.g. user 7 in channel 3
            // with type "a" gives "UserStatistical-7-3-a".
            UserStatistical us = MCache.Get("UserStatistical-" + userID + "-" + channelid + "-" + contentType) as UserStatistical;
            if (us == null)
            {
                us = CMSDataProvider.Instance().ToCountOfUser(userID, contentType, channelid);
                MCache.Insert("UserStatistical-" + userID + "-" + channelid + "-" + contentType, us);
            }
            // The user is looked up on every call, cache hit or not, and stored on the shared
            // cached object.
            us.User = Users.GetUser(userID);
            return us;
        }
    }
}
