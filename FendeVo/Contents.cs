/*
 * Static front over CMSDataProvider for content records. Reads first check the content type
 * against configuration, then are served from MCache under keys built from their query arguments.
 * List results have their items chained into previous/next links before caching. Writes go through
 * Access or PropertiesUpdate, which clear cache entries matching "contents." and the single
 * "content-{id}" key before calling the provider. Non-delete writes also store tags, author and
 * source in the visitor's history cookie through Records; deletes remove the generated static
 * page.
 */
#region Using
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Web.Caching;
using System.Collections.Generic;
using System.Net;
using Meta.Web.Configuration;
using Meta;
using Meta.Web;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal.Channels;
using FendeVo.Configuration;
using Meta.Web.Common;
using RecordType = Meta.Web.UI.RecordType;
#endregion

namespace FendeVo
{
    /// <summary>
    /// Contents
    /// </summary>
    public class Contents
    {
        /// <summary>
        /// 初始化content
        /// </summary>
        /// <param name="content"></param>
        public static void InitializeContent(Content content)
        {
            // Creator fields come from the current request context. Author and Source are filled
            // only when they are empty, so values the caller set are kept: an empty Author becomes
            // the user's nick name.
            Meta.Web.CurrentContext meta = MContext.Current;
            content.UserId = meta.User.UserId;
            content.UserName = meta.User.NickName;
            content.UserIP = meta.IPAddress;
            if (string.IsNullOrEmpty(content.Author))       //如果为空
                content.Author = content.UserName;
            if (string.IsNullOrEmpty(content.Source))       //如果为空
                content.Source = GeneralConfig.SiteTitle;

            // 增加积分
            if (meta.IsAuthenticated)
                UCScoreset.SetScore(meta.User.UserId, content.ChannelId, 0, 0.00M, content.Subject);
        }

        public static void DeletePage(Content content)
        {
            // PageUrl is a virtual path mapped to disk. A null content or an empty url does
            // nothing, and a file that is not there is skipped.
            if (content != null && !string.IsNullOrEmpty(content.PageUrl))
            {
                string file = MContext.Current.MapPath(content.PageUrl);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        public static int GetChannelId(Guid contentId)
        {
            return CMSDataProvider.Instance().GetChannelId(contentId);
        }

        /// <summary>
        /// Links each item to its neighbours in list order. For [A,B,C], A.Next=B, B.Prev=A,
        /// B.Next=C and C.Prev=B; the first item's Prev and the last item's Next are not touched.
        /// Every element must be a Content, or the foreach cast throws.
        /// </summary>
        public static void SetNextAndPre(List<object> list)
        {
            Content prev = null;
            foreach (Content content in list)
            {
                if (prev != null)
                {
                    content.Prev = prev;
                    prev.Next = content;
                }
                prev = content;
            }
        }

        /// <summary>
        /// 添加CMS操作
        /// </summary>
        /// <param name="content"></param>
        /// <param name="action"></param>
        public static int Access(Content content, ObjectAction action)
        {
            // Create additionally initializes creator fields; Update and other non-delete actions
            // only record history. Tags are split on commas, so "a,b" records two keywords. Delete
            // skips all of this and only removes the static page.
            if (action != ObjectAction.Delete)
            {
                if (action == ObjectAction.Create)
                    InitializeContent(content);//初始化组件
                 if (!string.IsNullOrEmpty(content.Tags))
                    Records.SetRecord(RecordType.KeyWord, content.Tags.Split(','));

                if (!string.IsNullOrEmpty(content.Author))
                    Records.SetRecord(RecordType.Author, content.Author);
                if (!string.IsNullOrEmpty(content.Source))
                    Records.SetRecord(RecordType.Source, content.Source);
            }
            else
            {
                DeletePage(content);
            }
            // Cache clearing runs for every action, delete included, and happens before the
            // provider write. The provider's return value is passed back unchanged.
            MCache.RemoveByPattern("contents.");
            MCache.Remove(string.Format("content-{0}", content.ContentId));
            return CMSDataProvider.Instance().ContentAccess(content, action);
        }

       
        /// <summary>
        /// A type is valid only when the content configuration has an item for that code. Most
        /// methods below return an empty result, null or 0 without querying when this fails.
        /// </summary>
        private static bool CheckType(string type)
        {
            return ContentConfiguration.GetConfig.Items[type] != null;
        }

        /// <summary>
        /// Gets the specified id.
        /// </summary>
        /// <param name="contentType">Type name.</param>
        /// <param name="contentId">The id.</param>
        /// <returns></returns>
        public static Content GetContent(string contentType, Guid contentId,bool updateTotalView)
        {
            if (!CheckType(contentType))
                return null;
            // The single-item key holds only the id, so the same id cached under one content type
            // is returned for another type that passes CheckType.
            string key = string.Format("content-{0}", contentId);

            Content item = MCache.Get(key) as Content;

            // With updateTotalView true the cache is skipped and the provider result replaces the
            // cached entry. The two-argument overload passes true, so it always reads from the
            // provider.
            if (item == null || updateTotalView)
            {
                item = CMSDataProvider.Instance().GetContent(contentType, contentId, updateTotalView);
                MCache.Insert(key, item);

            }
            return item;
        }

        public static Content GetContent(string contentType, Guid contentId)
        {
            return GetContent(contentType, contentId, true);
        }

        /// <summary>
        /// Gets the content by id.
        /// </summary>
        /// <param name="contentType">Type name.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static Content GetContent(string contentType, int id)
        {
            if (!CheckType(contentType))
                return null;
            // Lookups by integer id are not cached.
            return CMSDataProvider.Instance().GetContent(contentType, id);
        }

        /// <summary>
        /// 内容统计
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static int GetTotal(string contentType, int state)
        {
            if (!CheckType(contentType))
                return 0;
            return CMSDataProvider.Instance().GetTotal(contentType, state);
        }


        /// <summary>
        /// Gets the contents by subject.
        /// </summary>
        /// <param name="contentType">Type name.</param>
        /// <param name="subject">The subject.</param>
        /// <returns></returns>
        public static List<Content> GetContents(string contentType, string subject)
        {
            if (!CheckType(contentType))
                return new List<Content>();
            // The key includes type and subject, e.g. "contents-s-news-Hello". This list is cached
            // without neighbour linking.
            string key = string.Format("contents-s-{0}-{1}", contentType, subject);

            List<Content> item = MCache.Get(key) as List<Content>;

            if (item == null)
            {
                item = CMSDataProvider.Instance().GetContents(contentType, subject);
                MCache.Insert(key, item);
            }
            return item;
        }

        /// <summary>
        /// Gets the contents by state.
        /// </summary>
        /// <param name="channelId">The channel id.</param>
        /// <param name="state">The state.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int channelId, ApproveState state, int pageIndex, int pageSize)
        {
            if (!CheckType(contentType))
                return new ObjectSet();
            // The key takes every argument; the "-state-" part keeps it apart from the other list
            // keys.
            string key = string.Format("contents-state-{0}-{1}-{2}-{3}-{4}", contentType, channelId, state, pageIndex, pageSize);

            ObjectSet item = MCache.Get(key) as ObjectSet;
            if (item == null)
            {
                item = CMSDataProvider.Instance().GetContents(contentType, channelId, state, pageIndex, pageSize);
                SetNextAndPre((List<object>)item.List);
                MCache.Insert(key, item);

            }
            return item;
        }

        /// <summary>
        /// Gets the specified special.
        /// </summary>
        /// <param name="specialId">The id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType, int specialId, int pageIndex, int pageSize, SortOrder orderSort)
        {           
            // For a special list, the channel and recommend filters are empty arrays and both
            // dates are MinValue.
            return GetContents(contentType, specialId, new int[] { }, new int[] { }, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);            
        }

        /// <summary>
        /// Gets the specified channel id.
        /// </summary>
        /// <param name="channelId">The channel id.</param>
        /// <param name="recommend">The top.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType, int channelId, int recommend, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Passes -1 as the special id and wraps the single channel and recommend values in
            // one-element arrays.
            return GetContents(contentType, -1, new int[] { channelId }, new int[] { recommend }, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);
        }

        public static ObjectSet GetContents(string contentType, int channelId, int recommend,int days, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // The window ends at the call time and starts days earlier: days 7 covers the seven
            // days before the call.
            return GetContents(contentType, -1, new int[] { channelId }, new int[] { recommend }, DateTime.Now.AddDays(-days),DateTime.Now, pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// Gets the specified channel ids.
        /// </summary>
        /// <param name="channelIds">The channel ids.</param>
        /// <param name="recommends">The tops.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType,int specialId, int[] channelIds, int[] recommends, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            if (!CheckType(contentType))
                return new ObjectSet();
            // Arrays are joined with "|" in the key, e.g. channelIds {3,5} gives "3|5". The same
            // values in another order therefore make a separate entry.
            string key = string.Format("contents-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}",contentType,specialId, Util.Join("|", channelIds), Util.Join("|", recommends), startDate, endDate, pageIndex, pageSize, orderSort.ToString());

            ObjectSet item = MCache.Get(key) as ObjectSet;

            if (item == null)
            {
                item = CMSDataProvider.Instance().GetContents(contentType, specialId,channelIds, recommends, startDate, endDate, pageIndex, pageSize, orderSort);
                SetNextAndPre((List<object>)item.List);
                MCache.Insert(key, item);

            }
            return item;
        }

        /// <summary>
        /// Gets the specified user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="channelId">The channel id.</param>
        /// <param name="keyWord">The key word.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType,int userId, int channelId, string keyWord, int pageIndex, int pageSize, SortOrder orderSort)
        {
            if (!CheckType(contentType))
                return new ObjectSet();
            string key = string.Format("contents-{0}-{1}-{2}-{3}-{4}-{5}-{6}",contentType,userId, channelId, keyWord, pageIndex, pageSize, orderSort);

            ObjectSet item = MCache.Get(key) as ObjectSet;

            if (item == null)
            {
                // Both dates are passed as MinValue, and the key leaves them out.
                item = CMSDataProvider.Instance().GetContents(contentType,userId, channelId, keyWord, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);
                SetNextAndPre((List<object>)item.List);
                MCache.Insert(key, item);

            }
            return item;
        }

        

        /// <summary>
        /// Gets the specified user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="channelId">The channel id.</param>
        /// <param name="keyWord">The key word.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType,int userId, int channelId, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            if (!CheckType(contentType))
                return new ObjectSet();
            string key = string.Format("contents-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", contentType, userId, channelId, keyWord, startDate, endDate, pageIndex, pageSize, orderSort);

            ObjectSet item = MCache.Get(key) as ObjectSet;

            if (item == null)
            {
                item = CMSDataProvider.Instance().GetContents(contentType, userId, channelId, keyWord, startDate, endDate, pageIndex, pageSize, orderSort);
                SetNextAndPre((List<object>)item.List);
                MCache.Insert(key, item);

            }
            return item;
        }

        /// <summary>
        /// Gets the specified special id.
        /// </summary>
        /// <param name="specialId">The special id.</param>
        /// <param name="tags">The tags.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType,int specialId, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            if (!CheckType(contentType))
                return new ObjectSet();
            // Tags are joined with "|" for the key, so the order of tags matters, as with the
            // channel arrays.
            string key = string.Format("contents-{0}-{1}-{2}-{3}-{4}-{5}",contentType, specialId, string.Join("|", tags), pageIndex, pageSize, orderSort);

            ObjectSet item = MCache.Get(key) as ObjectSet;

            if (item == null)
            {

                item = CMSDataProvider.Instance().GetContents(contentType, specialId, tags, pageIndex, pageSize, orderSort);
                SetNextAndPre((List<object>)item.List);
                MCache.Insert(key, item);

            }
            return item;
        }

        /// <summary>
        /// Gets the specified tags.
        /// </summary>
        /// <param name="tags">The tags.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        public static ObjectSet GetContents(string contentType, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            if (!CheckType(contentType))
                return new ObjectSet();
            string key = string.Format("contents-{0}-{1}-{2}-{3}-{4}",contentType, string.Join("|", tags), pageIndex, pageSize, orderSort);

            ObjectSet item = MCache.Get(key) as ObjectSet;

            if (item == null)
            {

                item = CMSDataProvider.Instance().GetContents(contentType, tags, pageIndex, pageSize,orderSort);
                SetNextAndPre((List<object>)item.List);
                MCache.Insert(key, item);
            }
            return item;
        }

        /// <summary>
        /// 属性修改
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        public static void PropertiesUpdate(string contentType, Guid contentId, string[] properties, object[] value)
        {
            if (!CheckType(contentType))
                return ;
            // Caches are cleared before the write. Properties and values pair by position, e.g.
            // {"Hits"} with {5}.
            MCache.RemoveByPattern("contents.");
            MCache.Remove(string.Format("content-{0}", contentId));
            CMSDataProvider.Instance().PropertiesUpdate(contentType, contentId, properties, value);
        }

        public static void PropertiesUpdate(string contentType, Guid contentId, string properties, object value)
        {
            if (!CheckType(contentType))
                return;
            // Wraps one property and value into one-element arrays for the array overload, which
            // checks the type again.
            PropertiesUpdate(contentType, contentId, new string[] { properties }, new object[] { value });
        }

        public static void UpdateTotalView(string contentType, Guid contentId)
        {
            // Nothing is checked or cleared here, so a cached item keeps its old view count until
            // a write clears it or GetContent runs with updateTotalView true.
            CMSDataProvider.Instance().UpdateTotalView(contentType, contentId);
        }

        public static void AppedRecommends(string contentType, Guid contentId, string[] values)
        {
            if (!CheckType(contentType))
                return;

            // A null or empty values array leaves the content unchanged and skips the save.
            if (values == null || values.Length == 0)
                return;

            // This goes through GetContent with updateTotalView true, so it bypasses the cache and
            // refreshes the cached entry.
            Content content = GetContent(contentType, contentId);
            string recs = content.Recommends;
            if (string.IsNullOrEmpty(recs))
            {
                // Recommends is stored with bars around and between entries: values {"a","b"} on
                // an empty field give "|a|b|".
                recs = "|" + string.Join("|", values) + "|";
            }
            else
            {
                // "|a|b|" splits into "", "a", "b", "". Blanks are dropped when the list is
                // rebuilt, and a new value is added only if it is not already in the old list, so
                // adding {"b","c"} gives "|a|b|c|".
                string[] tmp = recs.Split('|');

                List<string> ps = new List<string>();
                foreach (string s in tmp)
                {
                    if (!string.IsNullOrEmpty(s))
                        ps.Add(s);
                }
                foreach (string v in values)
                {
                    if (!inArray(v, tmp))
                        ps.Add(v);
                }
                //去掉重复的
                recs = "|" + string.Join("|", ps.ToArray()) + "|";

            }
            content.Recommends = recs;

            // Saving as Update also records tags, author and source and clears the caches.
            Access(content, ObjectAction.Update);
        }

        private static bool inArray(string s, string[] ss)
        {
            // Null or empty counts as already present, so blank values are never appended.
            if (string.IsNullOrEmpty(s))
                return true;
            foreach (string key in ss)
            {
                if (key == s)
                    return true;
            }
            return false;
        }
    }    
}
