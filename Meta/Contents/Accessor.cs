/*
 * Accessor is a static front over ContentDataProvider for reading and changing content items. Most
 * methods first check the content type against ContentConfig and return an empty result for an
 * unknown type. Many reads are cached in MCache under a key built from every argument. Writes
 * remove cached entries by key or pattern before they reach the provider. Access is the main write
 * path: it runs plugins, then approval-flow, scoring, tag, index or page-file steps chosen by the
 * action, then clears caches and persists. Most GetContents overloads only fill in defaults (-1
 * ids, empty arrays, DateTime.MinValue, "" sql) and forward to one of a few cached overloads.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using Meta.Data;
using Meta.Security;
using Meta.Passport;
using Meta.Diagnostics;
using System.IO;
using Meta.Generating;

namespace Meta.Contents
{
    /// <summary>
    /// 内容访问
    /// </summary>
    public class Accessor
    {
        /// <summary>
        /// 获取一个容器的子级内容
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<object> GetCtChilds(Content ct,string type)
        {
            // Reads only the first page of approved children, with the container's ContentId as
            // parent and its own PageSize as the page size. It goes through the cached Guid-parent
            // overload, so repeated calls for the same container share one MCache entry.
            return GetContents(type, ct.ContentId,ApproveState.Approved,1,ct.PageSize).List;
        }
        /// <summary>
        /// 获取扩展的内容
        /// </summary>
        /// <param name="typeCode"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public static object GetExtendContent(string typeCode,Guid contentId)
        {
            // Goes straight to the provider, with no type check and no caching.
            return ContentDataProvider.Instance().GetExtendContent(typeCode, contentId);
        }

        #region private
        /// <summary>
        /// Does nothing outside a web request. Inside one, it stamps the author's user id, name and
        /// IP (and the admin id when an admin is signed in), then records a Post score for that
        /// user. Access calls it only for ActionType.Add, after the approval-flow instance is
        /// created.
        /// </summary>
        public static void InitializeContent(Content content)
        {
            if (MContext.IsWebRequest)
            {
                content.UserId = Authentication.User.UserId;
                content.UserName = Authentication.User.UserName;
                if (Authentication.IsAdmin)
                {
                    content.AdminId = Authentication.AdminId;
                }
                content.UserIP = MContext.GetUserIP();
                 //发表内容
                 ContentScore.SetScore(content.UserId, content.ContentType, ScoreType.Post, "发表:" + content.Subject);
            }
        }

        /// <summary>
        /// Removes the generated static page of a content item and takes back the Post score. A
        /// null content or an empty PageUrl skips both steps.
        /// </summary>
        public static void DeletePage(Content content)
        {
            if (content != null && !string.IsNullOrEmpty(content.PageUrl))
            {
                // An absolute URL is not a local file, so the method returns at once, and the
                // score deduction below is skipped as well.
                if (StringHelper.IsAbsoluteUrl(content.PageUrl))
                {
                    return;
                }
                // MapPath turns the relative PageUrl into a disk path. The score is deducted even
                // when no file exists at that path.
                string page = MContext.MapPath(content.PageUrl);
                if (File.Exists(page))
                {
                    // When watching is on, the watcher is told about the change to this relative
                    // URL before the file is removed.
                    if (Watcher.EnableWatching)
                    {
                        Watcher.Instance().BeiginChangeFile(content.PageUrl);
                    }
                    File.Delete(page);
                }
                //发表内容减分
                ContentScore.SetScore(content.UserId, content.ContentType, ScoreType.Post, "删除:" + content.Subject,true);
            }
        }


        #endregion private

        /// <summary>
        /// Pass-through lookup with no caching.
        /// </summary>
        public static int GetChannelId(Guid contentId)
        {
            return ContentDataProvider.Instance().GetChannelId(contentId);
        }
        /// <summary>
        /// 内容处理
        /// </summary>
        /// <param name="content">被操作的内容对象</param>
        /// <param name="action">操作类型</param>
        public static int Access(Content content, ActionType action)
        {
            // Plugins run before every other step, with the content as OwnerData and the action in
            // State["ActionType"]. Registered handlers therefore see the content before approval,
            // stamping, indexing or persistence.
            PlugContext pc = new PlugContext(typeof(Accessor), "Access");
            pc.OwnerData = content;
            pc.State["ActionType"] = action;
            //执行内容插件注册
            PlugProc.Instance().Call(pc);
            
            // Delete only removes the page file and adjusts the score here. The record itself is
            // removed by ContentAltering at the end.
            if (action == ActionType.Delete)
            {
                DeletePage(content);
            }
            else if (action == ActionType.Add)
            {
                // For Add, the approval-flow instance is created first, then author fields are
                // stamped, then the content's tags are recorded with search=false. Keyword
                // searches record theirs through UpdateTags(string) with search=true instead.
                Approvals.CreateAppflowInstance(content);
                //初始化一些信息
                InitializeContent(content);
                //更新标签
                UpdateTags(content.TagArray, false);

            }
            else
            {
                // Any action other than Delete or Add is handled as an update and compares against
                // the stored copy, which must exist; it is read past the cache, whose object may be
                // the one being saved.
                Content old = ContentDataProvider.Instance().GetContent(content.ContentType, content.ContentId, false);
                // The search index is rebuilt only when the stored copy was already approved and
                // either Subject or the Tags string changed. For example, retitling an approved
                // item reindexes it, while editing a pending one does not.
                if (old.State == ApproveState.Approved)
                {
                    //如果已审核 且 修改的属性为 名称或标签则重建索引
                    if (old.Subject != content.Subject || old.Tags != content.Tags)
                    {
                        SearchIndexs.IndexContent(content);
                    }
                }
                // A stored copy still waiting for approval re-enters the approval flow on every
                // update.
                if (old.State == ApproveState.WaitForApprove)
                {
                    //审批流
                    Approvals.CreateAppflowInstance(content);
                }
                // The _Polled flag marks an update that carries a vote. The Poll score goes to the
                // current signed-in user and is labelled with the stored subject and type, not the
                // submitted ones.
                if (MContext.IsWebRequest && content._Polled)
                {
                    //投票
                    ContentScore.SetScore(Users.CurrentUser.UserId, old.ContentType, ScoreType.Poll, "投票:" + old.Subject);
                }
            }
            // Both list caches and the single-item entry "content-{id}" read by GetContent are
            // cleared before the write. This keeps later reads from serving the pre-change object.
            MCache.RemoveByPattern("contents.");
            MCache.Remove(String.Format("content-{0}",content.ContentId));
            // The method's result is whatever int the provider's ContentAltering returns for this
            // action.
            return ContentDataProvider.Instance().ContentAltering(content, action);
        }

        #region GET
        /// <summary>
        /// 检测类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool CheckType(string type)
        {
            // A null or empty type is rejected at once. Any other type is valid only if
            // ContentConfig has a registration for it. The callers below turn a false result into
            // null, 0, or an empty list or set instead of an error.
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }
            return ContentConfig.GetConfig().Get(type) != null;
        }
        /// <summary>
        /// 获取下一篇
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static Content GetNext(Content ct)
        {
           // The next item is the smallest numeric Id above this one in the same channel. For Id
           // 42, the filter is "id>42", sorted ascending, page 1, size 1, so at most one row comes
           // back. Any user (-1) and no recommend filter are used.
           SortOrder sort=new SortOrder();
           sort.AddField("id",SortOrderType.Asc);
           ObjectSet ob= GetContents(ct.ContentType,-1,new int[]{ct.ChannelId},new int[]{},DateTime.MinValue,DateTime.MinValue,"id>"+ct.Id,1,1,sort);
           // When no higher Id exists in the channel, the method returns null.
           if(ob.HasData){
              return ob.List[0] as Content;
           }
           else
           {
               return null;
           }
        }
        /// <summary>
        /// 获取上一篇
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static Content GetPrevious(Content ct)
        {
            // The previous item mirrors GetNext: for Id 42, the filter is "id<42", sorted
            // descending, so the single row is the largest Id below it in the same channel.
            SortOrder sort = new SortOrder();
            sort.AddField("id", SortOrderType.Desc);
            ObjectSet ob = GetContents(ct.ContentType, -1, new int[] { ct.ChannelId }, new int[]{},DateTime.MinValue, DateTime.MinValue, "id<" + ct.Id, 1, 1, sort);
            if (ob.HasData)
            {
                return ob.List[0] as Content;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 获取内容对象
        /// 全局唯一的Id
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public static Content GetContent(Guid contentId)
        {
            // Looks up by global id only, with no type check and no MCache use, unlike the typed
            // Guid overload below.
            return ContentDataProvider.Instance().GetContent(contentId);
        }
        /// <summary>
        /// 返回指定类型和Id的内容
        /// 用于构造外链的地址:类型-Id
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Content GetContent(string contentType, int id)
        {
            // Addresses content by type and numeric Id. An unknown type gives null; a known type
            // is read from the provider with no caching.
            if (!CheckType(contentType))
            {
                return null;
            }
            return ContentDataProvider.Instance().GetContent(contentType, id);
        }
        /// <summary>
        /// 获取指定类型的内容对象
        /// 根据全局唯一的Id
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public static Content GetContent(string contentType, Guid contentId)
        {
            // Plain reads do not count a view, so they may be served from the shared
            // "content-{id}" cache entry.
            return GetContent(contentType, contentId,false);
        }

        /// <summary>
        /// 获取指定类型的内容对象
        /// 根据全局唯一的Id
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public static Content GetContent(string contentType, Guid contentId,bool updateTotalView)
        {
             // Type is checked first; an unknown type returns null without touching the cache.
             if (!CheckType(contentType))
             {
                  return null;
             }
            // This key is shared with Access, PropertiesUpdate and the recommend methods, which
            // remove it when the item changes.
            string key=string.Format("content-{0}",contentId);
            Content content =  MCache.Get(key) as Content;
            // A counted view always bypasses the cache and calls the provider with
            // updateTotalView=true. The cache is then refreshed with the object just read, so
            // later plain reads see it.
            if (content == null||updateTotalView)
            {
                content = ContentDataProvider.Instance().GetContent(contentType, contentId, updateTotalView);
                MCache.Insert(key, content);
                // A visit row is written only for counted views, and only when the site's Visitlog
                // setting is on. The row is built from the loaded content and added through
                // DataHelper.
                if (updateTotalView && SiteConfig.GetConfig().Visitlog)
                {
                    ContentVisit c = ContentVisit.Create(content);
                    DataHelper.Access(c, ActionType.Add);
                }
            }
            return content;
        }
        /// <summary>
        /// 内容的访问统计
        /// </summary>
        /// <param name="contentid"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static List<ContentVisit> GetContentVisits(Guid contentid, int year, int month, int day)
        {
            // Each content id and year/month/day combination gets its own cache entry. Nothing in
            // this class removes these entries; they use the Insert overload without a duration.
            string key = string.Format("MCACHE_CONTENTS-VISIT-{0}-{1}-{2}-{3}", contentid,year,month,day);
            List<ContentVisit> visits = MCache.Get(key) as List<ContentVisit>;
            if (visits == null)
            {
                visits = ContentDataProvider.Instance().GetContentVisits(contentid, year, month, day);
                MCache.Insert(key, visits);
            }
            return visits;
        }
        /// <summary>
        /// word|word
        /// </summary>
        /// <param name="word"></param>
        public static void UpdateTags(string word)
        {
            // Records a single word with search=true. The keyword queries call this after their
            // cache lookup, whether it hit or missed, so every search passes its keyword here.
            UpdateTags(new string[]{word}, true);
        }

        /// <summary>
        /// 更新words
        /// </summary>
        public static void UpdateTags(string[] words,bool search)
        {
            // Hands the words and the search flag to the provider unchanged.
            ContentDataProvider.Instance().UpdateTags(words,search);
        }
        /// <summary>
        /// 获取文章热门关联词
        /// </summary>
        /// <param name="sortby">排序方式
        /// 0:更新日期
        /// 1:总量
        /// </param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">记录数</param>
        /// <returns></returns>
        public static ObjectSet GetContentTags(int sortby,int pageIndex, int pageSize)
        {
            // Each sort, page and size combination is cached separately. The duration argument
            // here is 10, where the list queries pass 5.
            string key = string.Format("MCACHE_CONTENTS-TAGS-{0}-{1}-{2}", sortby, pageIndex, pageSize);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContentTags(sortby, pageIndex, pageSize);
                MCache.Insert(key, os,10);
            }
            return os;
        }

        /// <summary>
        /// 设置全局的内容分类显示模式
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="channelId"></param>
        /// <param name="style"></param>
        public static void SetContents(string contentType, int channelId, int style)
        {
            // Writes the display style straight through the provider.
            ContentDataProvider.Instance().SetContents(contentType, channelId, style);
        }
        #region contents

        /// <summary>
        /// 获取内容数量
        /// 用于判断容器是否有子级
        /// Container
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static int  GetTotal(string contentType, int state)
        {
            // An unknown type counts as 0, so a container of that type looks empty. Known types
            // are counted by the provider without caching.
            if (!CheckType(contentType))
            {
                return 0;
            }
            return ContentDataProvider.Instance().GetTotal(contentType, state);
        }
        /// <summary>
        /// 基本获取方法
        /// 消耗少
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        public static List<Content> GetContents(string contentType,string subject)
        {
            // An unknown type gives an empty list rather than null. Known types are matched by
            // subject through the provider without caching.
            if (!CheckType(contentType))
            {
                return new List<Content>();
            }
            return ContentDataProvider.Instance().GetContents(contentType, subject);
        }

        /// <summary>
        /// 基本获取方法
        /// 消耗少
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="channelId"></param>
        /// <param name="state"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType,int channelId,ApproveState state,int pageIndex,int pageSize)
        {
            // For example, ("article", 5, Approved, 1, 20) gives the key
            // "MCACHE_CONTENTS-STATE-article-5-Approved-1-20". The enum is formatted by its name.
            // The entry uses the Insert overload without duration or priority.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            string key = string.Format("MCACHE_CONTENTS-STATE-{0}-{1}-{2}-{3}-{4}", contentType, channelId, state, pageIndex, pageSize);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, channelId, state, pageIndex, pageSize);
                MCache.Insert(key, os);
            }
            return os;
            
        }
        /// <summary>
        /// 基本获取方法
        /// 消耗少
        /// 适合子级内容列表
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="parentId"></param>
        /// <param name="state"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, Guid parentId, ApproveState state, int pageIndex, int pageSize)
        {
            // Same scheme as the channel-id overload, but the key holds the parent Guid in its
            // 36-character hyphenated form. This keeps its entries apart from those keyed by an
            // int channel id.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            string key = string.Format("MCACHE_CONTENTS-STATE-{0}-{1}-{2}-{3}-{4}", contentType, parentId, state, pageIndex, pageSize);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, parentId, state, pageIndex, pageSize);
                MCache.Insert(key, os);
            }
            return os;

        }

        /// <summary>
        /// 非常强大的综合查询
        /// 3级缓存
        /// 通过排序+LowPriority实现了类似缓存分页查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="parentId"></param>
        /// <param name="state"></param>
        /// <param name="keyWord"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId,Guid parentId, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Unknown types get an empty ObjectSet and neither touch the cache nor record the
            // keyword.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            // All ten arguments appear in the key. Dates use their default string form, and
            // orderSort enters through its string form, so differing arguments give separate
            // entries.
            string key = string.Format("MCACHE_CONTENTS-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}"
                , contentType, userId, parentId,state, keyWord, startDate, endDate,
                pageIndex, pageSize, orderSort);
            ObjectSet os = MCache.Get(key) as ObjectSet;
          
            if (os == null)
            {
                os=ContentDataProvider.Instance().GetContents(contentType, userId,parentId, state, keyWord, startDate, endDate, pageIndex, pageSize, orderSort);
                // Entries use duration 5 and CacheItemPriority.Low, which ASP.NET removes earlier
                // than normal items under memory pressure.
                MCache.Insert(key, os,5,System.Web.Caching.CacheItemPriority.Low);
            }
            // The keyword is recorded on every call for a known type, including cache hits.
            UpdateTags(keyWord);
            return os;

        }
        /// <summary>
        /// 指定用户内容
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType,int userId, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // A user's items across all channels: empty channel and recommend arrays and
            // DateTime.MinValue for both dates. The call goes through the 9- and 10-argument
            // overloads to the cached 12-argument one, which adds sortid -1 and adminId -1.
            return GetContents(contentType, userId, new int[]{},new int[]{}, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// 频道推荐内容列表
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="channelId"></param>
        /// <param name="recommend"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int channelId,int recommend, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Wraps the single channel and recommend value into one-element arrays, with userId -1
            // for any user. It ends at the cached 12-argument overload.
            return GetContents(contentType, -1, new int[]{channelId},new int[]{recommend}, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// 频道内指定多少天的推荐内容列表
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="channelId"></param>
        /// <param name="recommend"></param>
        /// <param name="days"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType,int channelId,int recommend, int days, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Both dates are taken from DateTime.Now when called; for example, days=7 gives a
            // start seven days before the call. Both values become part of the cache key in the
            // 12-argument overload.
            return GetContents(contentType, -1, new int[] { channelId }, new int[] { recommend }, DateTime.Now.AddDays(-days), DateTime.Now, pageIndex, pageSize, orderSort);
        }
       
        /// <summary>
        /// 多个频道内容列表
        /// 按upd 排序
        /// 频道Ids列表形式如 17,18,19
        /// </summary>
       /// <param name="contentType"></param>
       /// <param name="userId"></param>
       /// <param name="channelIds"></param>
       /// <param name="recommends"></param>
       /// <param name="startDate"></param>
       /// <param name="endDate"></param>
       /// <param name="pageIndex"></param>
       /// <param name="pageSize"></param>
       /// <param name="orderSort"></param>
       /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds,int[] recommends, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Adds an empty sql filter and forwards to the overload that also fills sortid.
            return GetContents(contentType, userId, channelIds, recommends, startDate, endDate, "", pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// 多个频道内容列表
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelIds"></param>
        /// <param name="recommends"></param>
        /// <param name="sortid"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds, int[] recommends, int sortid, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Adds an empty sql filter while keeping the given sortid.
            return GetContents(contentType, userId, channelIds, recommends, sortid, startDate, endDate, "", pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// 指定多个频道的综合查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelIds"></param>
        /// <param name="recommends"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="sql"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds, int[] recommends, DateTime startDate, DateTime endDate, string sql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // sortid -1 is passed, which its parameter note marks as not set.
            return GetContents(contentType, userId, channelIds,recommends, -1,startDate, endDate, sql, pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// 指定多个频道的综合查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelIds"></param>
        /// <param name="recommends"></param>
        /// <param name="sortid"> 大于-1则有效</param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="sql"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds, int[] recommends, int sortid, DateTime startDate, DateTime endDate, string sql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Fills adminId with -1 and reaches the cached overload that handles every
            // channel-list query above.
            return GetContents(contentType, userId,-1, channelIds, recommends, sortid, startDate, endDate, sql, pageIndex, pageSize, orderSort);
        }

        /// <summary>
        /// 指定多个频道的综合查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="adminId"></param>
        /// <param name="channelIds"></param>
        /// <param name="recommends"></param>
        /// <param name="sortid"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="sql"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId,int adminId, int[] channelIds, int[] recommends, int sortid, DateTime startDate, DateTime endDate, string sql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // An unknown type gives an empty set before any key is built or the cache is read.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            // Arrays are joined with "|", so channel ids {17,18,19} appear as "17|18|19". The raw
            // sql text is part of the key as well. This key family starts with "MCACHE_CONTENTS:",
            // with a colon, unlike the hyphen used by the keyword queries.
            string key = string.Format("MCACHE_CONTENTS:{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}-{10}-{11}"
                , contentType, userId, adminId, StringHelper.Join("|", channelIds), StringHelper.Join("|", recommends),sortid,startDate, endDate, sql,
                pageIndex, pageSize,orderSort);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, userId, adminId, channelIds,recommends, sortid,startDate, endDate, sql, pageIndex, pageSize, orderSort);
                // A miss stores the provider result with duration 5 and low priority, like the
                // other heavy queries.
                MCache.Insert(key, os, 5, System.Web.Caching.CacheItemPriority.Low);
            }
            return os;

        }
        /// <summary>
        /// 指定容器内容的综合查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="parentId"></param>
        /// <param name="recommends"></param>
        /// <param name="sortid"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="sql"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, Guid parentId, int[] recommends, int sortid, DateTime startDate, DateTime endDate, string sql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Parent-container form of the query above: a Guid parent replaces the admin and
            // channel filters. It uses the same colon prefix but only eleven fields.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            string key = string.Format("MCACHE_CONTENTS:{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}-{10}"
                , contentType, userId, parentId, StringHelper.Join("|", recommends), sortid, startDate, endDate, sql,
                pageIndex, pageSize, orderSort);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, userId,parentId, recommends, sortid, startDate, endDate, sql, pageIndex, pageSize, orderSort);
                MCache.Insert(key, os, 5, System.Web.Caching.CacheItemPriority.Low);
            }
            return os;

        }
        /// <summary>
        /// 指定用户频道的字符查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelId"></param>
        /// <param name="state"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int channelId, ApproveState state, string keyWord, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Wraps one channel into an array and forwards with DateTime.MinValue for both dates
            // to the cached keyword overload below.
            return GetContents(contentType, userId, new int[]{channelId}, state, keyWord, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);
        }
        /// <summary>
        /// 指定用户频道的字符查询
        /// 这里实现了缓存
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelIds"></param>
        /// <param name="state"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds, ApproveState state, string keyWord, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Forwards a channel list with DateTime.MinValue for both dates to the same cached
            // keyword overload.
            return GetContents(contentType, userId, channelIds, state, keyWord, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize, orderSort);
        }

        /// <summary>
        /// 指定用户频道的时间字符查询
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelId"></param>
        /// <param name="keyWord"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId,int channelId, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Always queries Approved items, whatever the caller might want, and forwards to the
            // cached keyword overload.
            return GetContents(contentType,userId, new int[]{channelId}, ApproveState.Approved, keyWord, startDate, endDate, pageIndex,pageSize,orderSort);
        }
        /// <summary>
        /// 指定用户频道的时间字符查询
        /// 指定审核状态
        /// 强大而消耗大
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="userId"></param>
        /// <param name="channelIds"></param>
        /// <param name="state"></param>
        /// <param name="keyWord"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Unknown types get an empty ObjectSet and do not record the keyword.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            // The key joins channel ids with "|" and uses the "MCACHE_CONTENTS-" hyphen prefix,
            // the same ten-field layout as the parent-Guid keyword query. The channel text and the
            // Guid text differ, so the two do not share entries.
            string key = string.Format("MCACHE_CONTENTS-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}"
                , contentType,userId,StringHelper.Join("|",channelIds),state, keyWord, startDate, endDate,
                pageIndex, pageSize, orderSort);
            
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, userId,channelIds, state, keyWord, startDate, endDate, pageIndex, pageSize, orderSort);
                MCache.Insert(key, os,5,System.Web.Caching.CacheItemPriority.Low);
            }
            // As in the parent-Guid variant, the keyword is recorded after every lookup, hit or
            // miss.
            UpdateTags(keyWord);
            return os;
        }

        /// <summary>
        /// 获取指定管理员的内容列表
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="adminId"></param>
        /// <param name="state"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int adminId,ApproveState state,string keyWord, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Admin listing goes directly to the provider: no type check and no caching.
            return ContentDataProvider.Instance().GetContents(contentType,adminId,state, keyWord, pageIndex, pageSize, orderSort);
        }
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds,string keyWord, DateTime startDate, DateTime endDate,QueryItem[] exts, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // sortid -1 is passed and the call forwards to the extension-filter query.
            return GetContents(contentType, userId, channelIds, -1, keyWord, startDate, endDate, exts, pageIndex, pageSize, orderSort);
        }
        public static ObjectSet GetContents(string contentType, int userId, int[] channelIds, int sortid, string keyWord, DateTime startDate, DateTime endDate, QueryItem[] exts, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Queries with extra QueryItem conditions are never cached; only the type check runs
            // before the provider call.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            return ContentDataProvider.Instance()
                .GetContents(contentType, userId, channelIds, sortid, keyWord, startDate, endDate, exts, pageIndex, pageSize, orderSort);
        }

        public static ObjectSet GetContentsByAdmin(string contentType,string adminType, int[] channelIds, int sortid, DateTime startDate, DateTime endDate,int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Admin-type listing is checked for type but not cached.
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            return ContentDataProvider.Instance()
                .GetContentsByAdmin(contentType,adminType, channelIds, sortid,startDate, endDate, pageIndex, pageSize, orderSort);
        }

        /// <summary>
        /// 获取相关的或有联系的内容列表
        /// 更通用的是投票日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="content"></param>
        /// <param name="userid"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public static ObjectSet GetAttachContents(string type,Content content,int userid,int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Pass-through with no type check or caching. The caller supplies the loaded content
            // object and a user filter.
            return ContentDataProvider.Instance().GetAttachContents(type, content, userid, pageIndex, pageSize, orderSort);
        }
        public static ObjectSet GetAttachContents(string type, Guid contentId, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // The content is resolved by global id first. An unknown id gives an empty set, and a
            // found one is queried with userid -1.
            Content c = GetContent(contentId);
            if (c == null)
            {
                return new ObjectSet();
            }
            return GetAttachContents(type, c,-1, pageIndex, pageSize, orderSort);
        }
        public static ObjectSet GetAttachContents(string type, Guid contentId, int pageIndex, int pageSize)
        {
            // Uses a new SortOrder as the default sort.
            return GetAttachContents(type, contentId, pageIndex, pageSize, new SortOrder());
        }
        public static ObjectSet GetContents(string contentType, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Tag search with no channel restriction, passed as an empty channel array.
            return GetContents(contentType, new int[]{}, tags, pageIndex, pageSize, orderSort);
        }

        public static ObjectSet GetContents(string contentType, int[] channelIds, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            if (!CheckType(contentType))
            {
                return new ObjectSet();
            }
            // Tags are joined with string.Join, which throws ArgumentNullException for a null
            // array. orderSort.ToString() is called directly, so a null sort throws
            // NullReferenceException.
            string key = string.Format("MCACHE_CONTENTS-{0}-{1}-{2}-{3}-{4}-{5}", contentType,StringHelper.Join("|",channelIds), string.Join("|",tags), pageIndex, pageSize, orderSort.ToString());
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if(os==null)
            {
                os=ContentDataProvider.Instance().GetContents(contentType, channelIds, tags, pageIndex, pageSize, orderSort);
                MCache.Insert(key, os,5,System.Web.Caching.CacheItemPriority.Low);
            }
            return os;
        }
        #endregion

        /// <summary>
        /// 内容关系  Insert
        /// </summary>
        /// <param name="contentId"></param>
        /// <param name="rels"></param>
        public static void SetRelate(Guid contentId, List<Relate> rels)
        {
            // Cached relation lists are removed by pattern before the provider writes. The relate
            // keys built by the two methods below start with "MCACHE_CONTENTS_RELATE".
            MCache.RemoveByPattern("MCACHE_CONTENTS_RELATE.*");
            ContentDataProvider.Instance().SetRelate(contentId, rels);
        }
        /// <summary>
        /// 数量有限
        /// 但关联内容必须要再次查询数据库
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="channelids"></param>
        /// <param name="relateType"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, Guid contentId, int[] channelids, int relateType, int pageIndex, int pageSize)
        {
            // A null channel list becomes an empty array, so the key join and the provider always
            // receive an array.
            if (channelids == null)
            {
                channelids = new int[0];
            }
            // There is no type check on this path. The key starts with "MCACHE_CONTENTS_RELATE-",
            // which SetRelate's pattern is built to clear.
            string key = string.Format("MCACHE_CONTENTS_RELATE-{0}-{1}-{2}-{3}-{4}-{5}", contentType, contentId, StringHelper.Join("|", channelids), relateType, pageIndex, pageSize);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, contentId, channelids, relateType, pageIndex, pageSize);
                MCache.Insert(key, os,5,System.Web.Caching.CacheItemPriority.Low);
            }
            return os;
        }
        /// <summary>
        /// 获取容器下的关联内容
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="ownercId"></param>
        /// <param name="channelids"></param>
        /// <param name="relateType"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetContents(string contentType, int ownercId, int[] channelids, int relateType, int pageIndex, int pageSize)
        {
            // Like the Guid overload, a null channel list becomes an empty array before the key is
            // built.
            if (channelids == null)
            {
                channelids = new int[0];
            }
            // An owner id shares the key layout of the Guid form above. The int and the Guid
            // format differently, so their entries stay apart.
            string key = string.Format("MCACHE_CONTENTS_RELATE-{0}-{1}-{2}-{3}-{4}-{5}", contentType, ownercId, StringHelper.Join("|", channelids), relateType, pageIndex, pageSize);
            ObjectSet os = MCache.Get(key) as ObjectSet;
            if (os == null)
            {
                os = ContentDataProvider.Instance().GetContents(contentType, ownercId, channelids, relateType, pageIndex, pageSize);
                MCache.Insert(key, os, 5, System.Web.Caching.CacheItemPriority.Low);
            }
            return os;
        }

        #endregion
        #region 属性修改
        /// <summary>
        /// 单个对象的多个属性修改
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        public static void PropertiesUpdate(string contentType, Guid contentId, string[] properties, object[] value)
        {
            // An unknown type makes the call do nothing, without an error.
            if (!CheckType(contentType))
            {
                return;
            }
            // List caches and the item's own entry are cleared before the write. Property names
            // and values are passed to the provider as index-matched arrays.
            MCache.RemoveByPattern("MCACHE_CONTENTS.*");
            MCache.Remove(string.Format("content-{0}",contentId));
            ContentDataProvider.Instance().PropertiesUpdate(contentType, contentId, properties, value);
        }
        /// <summary>
        /// 单个对象的单个属性修改
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        public static void PropertiesUpdate(string contentType, Guid contentId, string properties,object value)
        {
            if (!CheckType(contentType))
            {
                return;
            }
            // The single pair is wrapped into one-element arrays. The item key is removed again
            // after the write, which drops any copy re-cached from the database between the first
            // removal and the update.
            PropertiesUpdate(contentType, contentId, new string[]{properties}, new object[] { value });
            MCache.Remove(string.Format("content-{0}", contentId));
        }

        public static void UpdateTotalView(string contentType, Guid contentId)
        {
            // Increments the view count through the provider. Unlike GetContent(type, id, true),
            // no visit log is written here.
            ContentDataProvider.Instance().UpdateTotalView(contentType, contentId);
        }

        /// <summary>
        /// 追加推荐
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="values"></param>
        public static void AppedRecommends(string contentType, Guid contentId, string[] values)
        {
            // Recommend values are stored in one string, pipe-delimited with pipes at both ends,
            // such as "|top|hot|".
            if (!CheckType(contentType))
            {
                return;
            }
            // A null or empty value list returns early, so the content is never loaded.
            if (values == null||values.Length==0)
            {
                return;
            }
            // Loads through the cached typed read, so the object changed below may be the instance
            // held in MCache.
            Content c = GetContent(contentType, contentId);
            string recs = c.Recommends;
            // With no existing recommends, values {"top","hot"} become "|top|hot|".
            if(string.IsNullOrEmpty(recs)){
                recs="|"+string.Join("|",values)+"|";
            }else{
                // Splitting "|top|" gives "", "top", "", so empty pieces are dropped before
                // rebuilding.
                string[] rs=recs.Split('|');
                List<string> sbs=new List<string>();
                foreach(string s in rs)
                {
                    if(!string.IsNullOrEmpty(s))
                    {
                        sbs.Add(s);
                    }
                }
                foreach (string s in values)
                {
                    // A value is appended only if it is not already in the stored list; empty
                    // values are always skipped. Duplicates within values itself are not checked
                    // against each other. For example, "|top|" plus {"hot","top"} gives
                    // "|top|hot|".
                    if (!inArray(s, rs))
                    {
                        sbs.Add(s);
                    }
                }
                recs="|"+string.Join("|", sbs.ToArray())+"|";
            }
            c.Recommends =recs;
            // Caches are cleared and the change goes to the provider as an Update directly. This
            // skips Access, so no plugins, approval or reindexing run.
            MCache.RemoveByPattern("contents.*");
            MCache.Remove(string.Format("content-{0}",c.ContentId));
            ContentDataProvider.Instance().ContentAltering(c,ActionType.Update);
        }

        /// <summary>
        /// 移除推荐属性
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="values"></param>
        public static void RemoveRecommends(string contentType,Guid contentId,string[] values)
        {
            // Returns early for null or empty values, or an unknown type, before any load.
            if (values == null||values.Length==0||!CheckType(contentType))
            {
                return;
            }
            Content c = GetContent(contentType, contentId);
            // A null Recommends is treated as empty, so Replace has a string to work on.
            string recs = c.Recommends ?? "";
            foreach (string r in values)
            {
                // Each "|r|" is replaced by a single "|". For example, "|top|hot|" minus "top"
                // gives "|hot|", and minus both gives "|".
                recs = recs.Replace("|"+r+"|", "|");
            }
            // A lone "|" left after removing every value is stored as an empty string instead.
            if (recs == "|")
            {
                recs = "";
            }
            c.Recommends = recs;
            // As when appending, caches are cleared and the provider Update is called directly
            // rather than through Access.
            MCache.RemoveByPattern("contents.*");
            MCache.Remove(string.Format("content-{0}", c.ContentId));
            ContentDataProvider.Instance().ContentAltering(c, ActionType.Update);
        }
        /// <summary>
        /// Null or empty strings count as already present, so AppedRecommends never appends them.
        /// Otherwise this is an exact, case-sensitive string match.
        /// </summary>
        private static bool inArray(string s,string[] ss){
           if(string.IsNullOrEmpty(s)){
             return true;
           }
           foreach(string str in ss)
           {
               if(str==s)
               {
                return true;
               }
           }
           return false;
 
        }
        #endregion

    }
}
