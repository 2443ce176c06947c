/*
 * Puts a cache in front of the notice data providers. Reads of one notice, of a page of notices
 * and of all current notices look in MCache first and fill it on a miss. Access and
 * PropertyOperate clear the keys under the notices prefix and the single-notice key before passing
 * the write to the provider, so later reads reload. NoticeDataProvider serves the paged and single
 * lookups, while Meta.Contents.ContentDataProvider serves the current notices that GetUserNotices
 * filters by user group.
 */
using System.Collections.Generic;
using Meta.Web.Common;
using Meta.Passport;
using ContentDataProvider = Meta.Contents.ContentDataProvider;

namespace Meta.Web.Notices
{
    public class NoticeAccess
    {
        /// <summary>
        /// Prefix handed to RemoveByPattern on every write, and also the key under which the full
        /// list of current notices is cached.
        /// </summary>
        private const string CACHE_KEY = "notices.";
        private const string CACHE_NOTICE_KEY = "notice-{0}";
        private const string CACHE_NOTICELIST_KEY = "notices-{0}-{1}-{2}-{3}";

        #region 访问动作
        /// <summary>
        /// 访问对象
        /// </summary>
        /// <param name="notice"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static int Access(Notice notice, Web.Common.ObjectAction action)
        {
            // 清除缓存
            MCache.RemoveByPattern(CACHE_KEY);
            // The single-notice key is removed by name as well, since notice-{id} does not contain
            // the notices. prefix.
            MCache.Remove(string.Format(CACHE_NOTICE_KEY, notice.NoticeId));
            return NoticeDataProvider.Instance().Access(notice, action);
        }
        #endregion

        #region 获取当前页面
        /// <summary>
        /// 获取一个页面信息
        /// </summary>
        /// <param name="noticeId"></param>
        /// <returns></returns>
        public static Notice GetNotice(int noticeId, bool updateTotalView)
        {
            string key = string.Format(CACHE_NOTICE_KEY, noticeId);
            Notice tmp = MCache.Get(key) as Notice;
            // A true updateTotalView bypasses the cache, always asks the provider with the flag
            // passed on, and the fresh result replaces the cached copy; only a false flag with a
            // cached entry skips the provider.
            if (tmp == null || updateTotalView)
            {
                tmp = NoticeDataProvider.Instance().GetNotice(noticeId, updateTotalView);

                MCache.Insert(key, tmp);
            }
            return tmp;
        }
        public static Notice GetNotice(int noticeId)
        {
            // Defaults updateTotalView to true, so this overload always reaches the provider.
            return GetNotice(noticeId, true);
        }
        #endregion

        #region 获取管理器保存的页面
        /// <summary>
        /// 系统所有页面
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static ObjectSet GetNotices(int state, int pageIndex, int pageSize)
        {
            return GetNotices(state, false,pageIndex, pageSize);
        }
        /// <summary>
        /// 系统所有页面
        /// </summary>
        /// <param name="state"></param>
        /// <param name="onlyeffective">只检索当前有效的页面</param>
        /// <returns></returns>
        public static ObjectSet GetNotices(int state,bool onlyeffective, int pageIndex, int pageSize)
        {
            // The key puts pageSize before pageIndex: state 1, effective only, page 2 of size 10
            // gives notices-1-True-10-2, so each combination is cached separately.
            string key = string.Format(CACHE_NOTICELIST_KEY, state, onlyeffective, pageSize, pageIndex);
            ObjectSet objset = MCache.Get(key) as ObjectSet;
            if (objset == null)
            {
                objset = NoticeDataProvider.Instance().GetNotices(state,onlyeffective, pageIndex, pageSize);
                MCache.Insert(key, objset);
            }
            return objset;
        }
        public static ObjectSet GetNotices(int pageIndex, int pageSize)
        {
            // State 1 with only currently effective notices, whereas the three-argument overload
            // keeps the given state with effective filtering off.
            return GetNotices(1, true, pageIndex, pageSize);
        }
        #endregion

        #region 新版的公告 (表 notice, Meta.Contents.ContentDataProvider)
        /// <summary>
        /// 获取一条当前有效的公告
        /// </summary>
        public static Notice GetEffectiveNotice(int noticeId)
        {
            // Not cached, unlike the other reads.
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
            // Filters the cached list rather than querying again; foreach casts each item to
            // Notice, so the list must hold only notices.
            foreach (Notice notice in GetNotices())
            {
                if (notice.IsUserNotice(user))
                    notices.Add(notice);
            }
            return notices;
        }
        #endregion

        public static int PropertyOperate(Notice notice, string property, object value)
        {
            MCache.RemoveByPattern(CACHE_KEY);
            MCache.Remove(string.Format(CACHE_NOTICE_KEY, notice.NoticeId));
            return NoticeDataProvider.Instance().PropertyOperate(notice, property, value);
        }
    }
}
