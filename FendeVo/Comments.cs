/*
 * Caches comment data and keeps that cache consistent on writes. Each reader (a single comment, a
 * content's comment pages, a user's comment pages) tries MCache first and fills it from
 * CMSDataProvider on a miss. Access, the write path, first removes every cached entry the change
 * could affect and only then hands the comment to the provider. The key formats in the readers and
 * the removal patterns in Access must stay in step, or stale pages will be served.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Portal;
using Meta.Web.Configuration;

namespace FendeVo
{
	/// <summary>
	/// 评论操作
	/// </summary>
	public class Comments
    {

        #region 访问数据
        #region accessdata
        /// <summary>
        /// 评论数据操作
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static int Access(Comment comment, ObjectAction action)
        {
            // Read as a pattern, "comments-{ContentId}." reaches list keys such as
            // comments-{ContentId}-2-10 written by GetComments, and the user pattern reaches keys
            // such as comments-user-{UserId}-2-10 in the same way.
            MCache.RemoveByPattern(string.Format("comments-{0}.",comment.ContentId));
            MCache.RemoveByPattern(string.Format("comments-user-{0}.", comment.UserId));
            // Single-comment entries ("comments-" followed by a numeric id) are dropped as well.
            MCache.RemoveByPattern("comments-\\d+$");

            // Only creation updates the author's score through UCScoreset; updates and deletes
            // leave it alone.
            if (action == ObjectAction.Create)
            {
                UCScoreset.SetScore(comment.UserId,-1, 1, 0.00m, comment.Subject);
            }
            // The cache is cleared before the provider call, and the provider's result is returned
            // unchanged.
            return CMSDataProvider.Instance().CommentAccess(comment, action);
           
        }
        #endregion
        #endregion
        #region 操作数据
        #region operdata
        /// <summary>
        /// 获取评论信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Comment GetComment(int id)
        {
            string key = string.Format("comments-{0}", id);
            Comment comment = MCache.Get(key) as Comment;
           
            if (comment == null)
            {
                comment= CMSDataProvider.Instance().GetComment(id);
                // The result is cached under a plain numeric-id key of the form that Access's last
                // removal pattern targets.
                MCache.Insert(key, comment);
            }
            return comment;
        }

        /// <summary>
        /// 获取表情路径
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetSmiliesUrl(string code)
        {
            string file = Smilies.GetSmiliesFile(code);
            string path =  SiteConfig.Instance().SmiliesPath;
            // Adds the separator only when it is missing, so "/images/smilies" and
            // "/images/smilies/" both give "/images/smilies/" followed by the file name.
            if (path[path.Length - 1] != '/')
                path += "/";
            return path + file;
        }

        /// <summary>
        /// 获取评论列表
        /// </summary>
        /// <param name="contentId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetComments(Guid contentId, int pageIndex, int pageSize)
        {
            string key=string.Format("comments-{0}-{1}-{2}",contentId,pageIndex,pageSize);
            ObjectSet set = MCache.Get(key) as ObjectSet;
            if (set == null)
            {
                set = CMSDataProvider.Instance().GetComments(contentId, pageIndex, pageSize);
                // Numbers comments across pages: page 3 with size 10 starts at (3 - 1) * 10 + 1 =
                // 21, so its items get listindex 21 to 30.
                int orderid = (pageIndex - 1) * pageSize + 1;
                foreach (Comment cmt in set.List)
                {
                    cmt["listindex"] = orderid.ToString();
                    orderid++;
                }
                // Numbering happens before caching, so sets served from the cache keep their
                // listindex values.
                MCache.Insert(key, set);
            }
            return set;
        }


        /// <summary>
        /// 获取评论列表
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetComments(int userId, int pageIndex, int pageSize)
        {
            string key = string.Format("comments-user-{0}-{1}-{2}", userId, pageIndex, pageSize);
            ObjectSet set = MCache.Get(key) as ObjectSet;
            if (set == null)
            {
                set = CMSDataProvider.Instance().GetComments(userId, pageIndex, pageSize);
                MCache.Insert(key, set);
            }
            return set;
        }
        #endregion

        #endregion
    }
}
