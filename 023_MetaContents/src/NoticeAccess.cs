using System.Collections.Generic;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 读取当前有效的公告
    /// </summary>
    public class NoticeAccess
    {
        private const string CACHE_KEY = "notices.";

        /// <summary>
        /// 获取一条有效的公告
        /// </summary>
        public static Notice GetNotice(int noticeId)
        {
            return ContentDataProvider.Instance().GetNotice(noticeId);
        }

        /// <summary>
        /// 所有当前有效的公告
        /// </summary>
        public static List<object> GetNotices()
        {
            List<object> notices = MCache.Get(CACHE_KEY) as List<object>;
            if (notices == null)
            {
                notices = ContentDataProvider.Instance().GetNotices();
                MCache.Insert(CACHE_KEY, notices);
            }
            return notices;
        }

        /// <summary>
        /// 当前用户的有效公告
        /// </summary>
        public static List<object> GetUserNotices()
        {
            return GetUserNotices(Users.CurrentUser);
        }

        /// <summary>
        /// 某一用户的有效公告
        /// </summary>
        public static List<object> GetUserNotices(User user)
        {
            List<object> notices = new List<object>();
            foreach (Notice notice in GetNotices())
            {
                if (notice.IsUserNotice(user))
                    notices.Add(notice);
            }
            return notices;
        }
    }
}
