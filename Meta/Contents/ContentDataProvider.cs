/*
 * Abstract data-access contract for the content system: comments, content items and their
 * relations, attachments, template pages, search, statistics, channels, specials, side pages,
 * rankings, group permissions, notices, scores, content states, visits and tags. Callers never
 * construct a provider. The static constructor asks DataHelper.GetProvider for the provider
 * registered under "ContentDataProvider", keeps the result in one shared field, and Instance()
 * hands that object out. Statistic.LoadStatisticData, for example, reaches the store through
 * ContentDataProvider.Instance().LoadStatisticData(). Many operations are overloads that differ
 * only in parameter types or count, so the argument types decide which query runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Meta.Data;
using Meta.Passport;
using Notice = Meta.Web.Notices.Notice;

namespace Meta.Contents
{
	/// <summary>
	/// Concrete storage backends derive from this class and implement every abstract member; the
	/// base keeps only the single shared instance.
	/// </summary>
	public abstract class ContentDataProvider
	{
		/// <summary>
		/// Holds the same text that CreateDefaultProvider passes as a literal, so the two must be
		/// kept in step if the registered name changes.
		/// </summary>
		public static readonly string DataProviderName = "ContentDataProvider";
		/// <summary>
		/// Set at most once, by the static constructor; every call to Instance() returns this same
		/// object for the life of the AppDomain.
		/// </summary>
		private static ContentDataProvider _defaultInstance = null;

		/// <summary>
		/// The runtime runs this once, before any static member of the type is first used, so the
		/// provider is resolved before Instance() can return.
		/// </summary>
		static ContentDataProvider()
		{
			CreateDefaultProvider();
		}

		/// <summary>
		/// Performs no lookup of its own and never retries; if resolution produced null, every call
		/// returns null.
		/// </summary>
		public static ContentDataProvider Instance()
		{
			return _defaultInstance;
		}

		private static void CreateDefaultProvider()
		{
			// Only fills the field while it is still null, so an existing instance is never
			// replaced.
			if(_defaultInstance==null)
            {
				// The "as" cast yields null when the registered object is not a
				// ContentDataProvider, and the field then stays null.
				_defaultInstance=DataHelper.GetProvider("ContentDataProvider") as ContentDataProvider;
			}
		}

		#region comment

        /// <summary>
        /// 执行评论的添加,删除,修改,审批过程
        /// </summary>
		public abstract int CommentAltering(Comment comment,ActionType action);

		/// <summary>
		/// Fetches a single comment by its numeric id.
		/// </summary>
		public abstract Comment GetComment(int id);

		/// <summary>
		/// Pages through comments attached to one content item, filtered by an array of comment
		/// type codes and a state value; desc selects the ordering direction.
		/// </summary>
		public abstract ObjectSet GetComments(Guid contentId,int[] type,int state,int pageIndex,int pageSize,bool desc);

		/// <summary>
		/// Same paging as the previous overload, but keyed by user id instead of content id.
		/// </summary>
		public abstract ObjectSet GetComments(int[] type,int userId,int pageIndex,int pageSize,bool desc);

		/// <summary>
		/// Returns the direct children of one comment, filtered by state, as a plain list rather
		/// than a paged ObjectSet.
		/// </summary>
		public abstract List<Comment> GetCommentChilds(int parentId,int state);

		/// <summary>
		/// Takes a single type code, a groupId and a string so in place of the array and bool of
		/// the other overloads, so calls must match this exact signature.
		/// </summary>
		public abstract ObjectSet GetComments(Guid contentId,int type,int groupId,int pageIndex,int pageSize,string so);
		#endregion

		#region content

		/// <summary>
		///  设置某一内容类别设置编辑界面
		/// </summary>
        /// <param name="contentType">内容类型编号</param>
        /// <param name="channelId">栏目编号</param>
        /// <param name="style">编辑界面样式</param>
        public abstract void SetContents(string contentType, int channelId, int style);

        /// <summary>
        /// 执行对内容的添加，删除,修改,酱油各种操作
        /// </summary>
        /// <param name="content">要执行操作的内容</param>
        /// <param name="action">操作方案</param>
        public abstract int ContentAltering(Content content, ActionType action);

        /// <summary>
        /// 获取特定内容
        /// </summary>
        public abstract Content GetContent(string contentType, Guid contentId, bool updateTotalView);

        /// <summary>
        /// 根据主题获取内容
        /// </summary>
        public abstract List<Content> GetContents(string contentType, string subject);

        /// <summary>
        /// 获取特定内容
        /// </summary>
        /// <param name="contentType">内容类型</param>
        /// <param name="sortId">栏目编号</param>
        /// <param name="state">执行状态</param>
        /// <param name="pageIndex">页码/param>
        /// <param name="pageSize">内容数量</param>
        public abstract ObjectSet GetContents(string contentType, int sortId, ApproveState state, int pageIndex, int pageSize);

        /// <summary>
        /// The widest listing overload: user, admin, channel id array, recommend values, sortId, a
        /// date range, a sql string, paging and a SortOrder.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, int userId, int adminId, int[] channelIds, int[] recommends, int sortId, DateTime startDate, DateTime endDate, string sql, int pageIndex, int pageSize, SortOrder orderSort);
        /// <summary>
        /// Differs from the overload above by taking an ApproveState and a keyWord instead of the
        /// admin, recommend, sortId and sql arguments.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, int userId, int[] channelIds, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort);

        /// <summary>
        /// Filters one admin's items by approval state and keyword, with no channel or date filter.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, int adminId, ApproveState state, string keyWord, int pageIndex, int pageSize, SortOrder orderSort);
        /// <summary>
        /// Selects by channel ids and a tag array rather than by user or state.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, int[] channelids, string[] tags, int pageIndex, int pageSize, SortOrder orderSort);

        /// <summary>
        /// 获取特定内容
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, Guid parentId, ApproveState state, int pageIndex, int pageSize);

        /// <summary>
        /// 执行内容检索
        /// </summary>
        /// <param name="contentType">内容类型编号</param>
        /// <param name="userId">用户编号</param>
        /// <param name="parentId">内容父级编号</param>
        /// <param name="state">执行状态</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">长度</param>
        /// <param name="orderSort">排序配置</param>
        public abstract ObjectSet GetContents(string contentType, int userId, Guid parentId, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort);

		//备用:content-1
        public abstract ObjectSet GetContents(string contentType, int userId, Guid parentId, int[] recommends, int sortId, DateTime startDate, DateTime endDate, string sql, int pageIndex, int pageSize, SortOrder orderSort);
		#endregion

		#region content Relateion

        /// <summary>
        /// Replaces or records the relations of one content item from the given list of Relate
        /// entries.
        /// </summary>
        public abstract void SetRelate(Guid contentId, List<Relate> rels);
        /// <summary>
        /// Lists items related to a content id; it differs from the next overload only in taking a
        /// Guid rather than an int second argument, and that type alone picks the overload.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, Guid contentId, int[] channelids, int relateType, int pageIndex, int pageSize);
        /// <summary>
        /// Same relation listing keyed by an int ownercId.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, int ownercId, int[] channelids, int relateType, int pageIndex, int pageSize);
		#endregion

		#region attach

		/// <summary>
		/// Pages through attached items of a given type for a parent content and user, ordered by
		/// SortOrder.
		/// </summary>
		public abstract ObjectSet GetAttachContents(string type,Content content,int userid,int pageIndex,int pageSize,SortOrder orderSort);
		#endregion

        /// <summary>
        /// Returns an untyped object, so callers must cast it to the extension type named by
        /// typeCode.
        /// </summary>
        public abstract object GetExtendContent(string typeCode, Guid contentId);

		#region 客户端的时候用到的方法
        /// <summary>
        /// Loads an item from its Guid alone, without the content type that the GetContent(string,
        /// Guid, bool) overload needs.
        /// </summary>
        public abstract Content GetContent(Guid contentId);

        /// <summary>
        /// 获取特定内容
        /// </summary>
        /// <param name="contentType">内容类型</param>
        /// <param name="sortId">栏目编号</param>
        /// <param name="state">执行状态</param>
        /// <param name="pageIndex">页码/param>
        /// <param name="pageSize">内容数量</param>
        public abstract ObjectSet GetContents(string contentType, int userId, int[] channelIds, int sortid, string keyWord, DateTime startDate, DateTime endDate, QueryItem[] exts, int pageIndex, int pageSize, SortOrder orderSort);
		#endregion

        /// <summary>
        /// Admin-side listing keyed by an adminType string instead of an admin id.
        /// </summary>
        public abstract ObjectSet GetContentsByAdmin(string contentType, string adminType, int[] channelIds, int sortid, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort);
        /// <summary>
        /// Resolves which channel a content item belongs to from its Guid.
        /// </summary>
        public abstract int GetChannelId(Guid contentId);

        /// <summary>
        /// 执行指定属性的修改操作
        /// </summary>
        /// <param name="contentType">内容类型</param>
        /// <param name="contentId">内容编号</param>
        /// <param name="properties">属性字段名称数组</param>
        /// <param name="value">属性值数组</param>
        public abstract void PropertiesUpdate(string contentType, Guid contentId, string[] properties, object[] value);

        /// <summary>
        /// 获取站点内容
        /// </summary>
        /// <param name="contentType">内容类型</param>
        /// <param name="id">内容编号</param>
        public abstract Content GetContent(string contentType, int id);

        /// <summary>
        /// 给内容累计点击量
        /// </summary>
        public abstract void UpdateTotalView(string contentType, Guid contentId);

        /// <summary>
        /// 获取内容数量
        /// </summary>
        /// <param name="state">状态码</param>
        public abstract int GetTotal(string contentType, int state);

        /// <summary>
        /// Pages through the children of a parent content, without a content-type filter.
        /// </summary>
        public abstract ObjectSet GetChilds(Guid parentId, int pageIndex, int pageSize, SortOrder orderSort);

		#region 附件管理
        /// <summary>
        /// 按编号获取附件列表
        /// </summary>
        public abstract List<Attachment> GetAttachments(int[] ids);

        /// <summary>
        /// 执行附件添加、删除、修改
        /// </summary>
        public abstract int AttAccess(Attachment att, ActionType action); 
		#endregion

		#region  templatepage
        /// <summary>
        /// 获取特定模板页
        /// </summary>
        /// <param name="id">页面编号</param>
        /// <returns>如果为空则无法获取继续降级处理</returns>
        public abstract TemplatePage GetTemplatePage(int id);

        /// <summary>
        /// 获取取指定模板主题中的模板页
        /// </summary>
        /// <param name="themeId">主题编号</param>
        /// <param name="childs">是否包含子页面</param>
        public abstract List<TemplatePage> GetTemplatePages(int themeId, bool childs);

        /// <summary>
        /// 执行模板添加,删除,修改操作
        /// </summary>
        public abstract void TemplateAccess(TemplatePage page, ActionType action);

		#endregion

        #region search
        /// <summary>
        /// 向数据库索引中添加内容
        /// </summary>
        public abstract void InsertIntoSearch(Hashtable words, Content content);

        /// <summary>
        /// Runs a search described by a SearchQuery object and returns a paged ObjectSet.
        /// </summary>
        public abstract ObjectSet Search(SearchQuery query);

        /// <summary>
        /// Returns the ignore-word table as a Hashtable.
        /// </summary>
        public abstract Hashtable GetSearchIgnoreWords();
        /// <summary>
        /// Returns at most count words ordered by hits.
        /// </summary>
        public abstract string[] GetWordsSortByHits(int count);

        #endregion

        #region 是否去掉

        /// <summary>
        /// Stores a page URL against a content id.
        /// </summary>
        public abstract void SetIndexPageUrl(Guid contentId,string pageUrl);
        /// <summary>
        /// 用于统计的更新方法
        /// </summary>
        public abstract void UpdateHits(string word);

        /// <summary>
        /// 获取统计数据
        /// </summary>
        public abstract Statistic LoadStatisticData();

        /// <summary>
        /// Builds per-channel counts for one channel id.
        /// </summary>
        public abstract ChannelStatistical ToCount(int channelID);

        /// <summary>
        /// Builds per-user counts for one user, narrowed by content type and channel, starting from
        /// the given date.
        /// </summary>
        public abstract UserStatistical ToCountOfUser(int userID, string contentType,int channelid,DateTime start);

        /// <summary>
        /// 添加用户菜单
        /// </summary>
        public abstract void SetUserMenu(int uid, string name, string url);

        /// <summary>
        /// 获取用户快捷菜单
        /// </summary>
        public abstract List<ShortcutMenu> GetUserMenus(int userId);

        /// <summary>
        /// Writes a backup to the given path; Restore reads one from a path.
        /// </summary>
        public abstract void Backup(string path);

        /// <summary>
        /// Counterpart of Backup; takes a path as well.
        /// </summary>
        public abstract void Restore(string path); 
        #endregion

        #region Channel

        /// <summary>
        /// 获取指定栏目下的全部栏目
        /// </summary>
        public abstract List<Channel> GetChannels();

        /// <summary>
        /// Unlike ParameterAltering, which returns nothing, this returns a Channel after the
        /// action.
        /// </summary>
        public abstract Channel ChannelAltering(Channel cn, ActionType action);

        /// <summary>
        /// 获取指定栏目下的竞争参数
        /// </summary>
        public abstract ChannelParameter GetParameter(int channelId, string paramCode);

        /// <summary>
        /// 按参数值编号获取
        /// </summary>
        public abstract ChannelParameter GetParameter(int paramId);

        /// <summary>
        /// Lists every parameter defined for one channel.
        /// </summary>
        public abstract List<ChannelParameter> GetParams(int channelId);

        /// <summary>
        /// Adds, changes or removes a channel parameter according to the ActionType.
        /// </summary>
        public abstract void ParameterAltering(ChannelParameter param, ActionType action);

        /// <summary>
        /// 执行内容类型的添加,删除,修改,查询等操作
        /// </summary>
        public abstract void ChildContentAccess(ChildContent cnct, ActionType action);

        /// <summary>
        /// 指定栏目关联的自定义类型
        /// </summary>
        public abstract List<ChildContent> GetChildContents(int channelId);

        /// <summary>
        /// A call with two arguments (id plus child flag) picks this overload; a single int
        /// argument picks the channel-id overload below.
        /// </summary>
        public abstract ChildContent GetChildContent(int id, bool child);
        /// <summary>
        /// A call with one int picks this overload, so that int is read as a channel id, not a
        /// record id.
        /// </summary>
        public abstract ChildContent GetChildContent(int channelId);
        #endregion

        #region Special
        /// <summary>
        /// Loads one special by id.
        /// </summary>
        public abstract Special GetSpecial(int specialId);

        /// <summary>
        /// Adds, changes or removes a special according to the ActionType.
        /// </summary>
        public abstract void SpecialAltering(Special sp, ActionType action);

        /// <summary>
        /// 执行专题列表获取
        /// </summary>
        public abstract ObjectSet GetSpecials(int channelId, DisplayStyle dispaly, int pageIndex, int pageSize);

        /// <summary>
        /// Has the same leading int as GetSpecials(channelId, DisplayStyle, ...) but no
        /// DisplayStyle, so the argument count decides whether that int is a channel or a parent
        /// id.
        /// </summary>
        public abstract ObjectSet GetSpecials(int parentId, int pageIndex, int pageSize);
        #endregion

        #region special index
        /// <summary>
        /// 执行专题编辑索引编辑
        /// </summary>
        public abstract void CreateIndex(Content content, int specialId, int state);

        /// <summary>
        /// Acts on a special index entry by its id; RemoveIndex takes the same id.
        /// </summary>
        public abstract void AllowIndex(int id);

        /// <summary>
        /// Takes the same index id as AllowIndex.
        /// </summary>
        public abstract void RemoveIndex(int id);

        /// <summary>
        /// Pages through the index entries of one special, filtered by state.
        /// </summary>
        public abstract ObjectSet GetSpecialIndexs(int specialId, int state, int pageIndex, int pageSize);
        #endregion

        #region SidePage
        /// <summary>
        /// 获取单页设置列表
        /// </summary>
        /// <returns>没有分组,调用者需要自行分组</returns>
        public abstract List<Sidepage> GetSidepages();

        /// <summary>
        /// Adds, changes or removes a side page according to the ActionType.
        /// </summary>
        public abstract void SidepageAltering(Sidepage page, ActionType action);
        #endregion

        #region 排行方式展示
        /// <summary>
        /// 按指定方式展示
        /// </summary>
        /// <param name="sortby">评论总排序方式:阅读量-review;评论-comment;[用户]下载-download,发表-create,审核-audit</param>
        /// <param name="contentType">内容类型</param>
        /// <param name="channelid">栏目ID</param>
        /// <param name="sortid">内容栏目分类ID</param>
        /// <param name="count">记录数</param>
        /// <param name="orders">"时间限制"参数</param>
        /// <returns>栏目根据类型[]0年1月2周3日</returns>
        public abstract List<Sort> SortBy(string sortby, string contentType, int channelid, int sortid, int count, string[] orders);

        #endregion

        #region 权限分配
        /// <summary>
        /// 获取用户组的权限设置
        /// </summary>
        public abstract int[] RolesForUserGroup(int groupId);

        /// <summary>
        /// 取消指定的权限设置
        /// </summary>
        public abstract void RemoveRolesFromUserGroup(int groupId, int[] roleIds);

        /// <summary>
        /// 添加新的权限配置
        /// </summary>
        public abstract void AddRolesToUserGroup(int groupId, int[] roleIds);
        #endregion

        #region Notice
        /// <summary>
        /// 获取首页公告列表
        /// </summary>
        /// <returns>如果为null则终止,否则利用Notice类型进行转换</returns>
        public abstract List<object> GetNotices();

        /// <summary>
        /// Returns the Notice type from Meta.Web.Notices, brought in through the alias at the top
        /// of the file.
        /// </summary>
        public abstract Notice GetNotice(int id);
        #endregion

        #region 用户分组及积分管理
        /// <summary>
        /// 获取用户分组
        /// </summary>
        public abstract List<UserGroup> GetGroups();

        /// <summary>
        /// 执行积分规则处理
        /// </summary>
        public abstract int ScoresAltering(object score, ActionType action);

        /// <summary>
        /// 获取积分规则
        /// </summary>
        public abstract UserScore GetScore(int id);

        /// <summary>
        /// 插入积分变更记录
        /// </summary>
        public abstract void Record(ScoreRecord record);

        /// <summary>
        /// 获取变更记录
        /// </summary>
        /// <param name="userId">="0"表示全部用户 &gt;0为某用户</param>
        /// <param name="action"> "0"</param>
        public abstract ObjectSet GetScoreRecords(int userId, ScoreAction action, DateTime sdate, DateTime edate, int pageIndex, int pageSize);
        #endregion

        #region 状态管理系列方法

        /// <summary>
        /// Records a state of type stateType on a content item with an hours value and a reset
        /// flag.
        /// </summary>
        public abstract void SetContentState(Content ct, int stateType, int hours, bool reset);

        /// <summary>
        /// Takes no arguments; it works across all stored content states.
        /// </summary>
        public abstract void RefreshContentState();

        /// <summary>
        /// Returns the content states that are due.
        /// </summary>
        public abstract List<ContentState> GetDueState();

        /// <summary>
        /// Reads the stored state of one type for one content item.
        /// </summary>
        public abstract ContentState GetContentState(Content ct, int stateType); 
        #endregion

        /// <summary>
        /// Returns visit records for one content item, narrowed by year, month and day values.
        /// </summary>
        public abstract List<ContentVisit> GetContentVisits(Guid contentid,int year,int month,int day);

        #region Tags系列方法.
        /// <summary>
        /// 更新Tag数据.
        /// </summary>
        public abstract void UpdateTags(string[] words,bool search);

        /// <summary>
        /// 获取Tag列表.
        /// </summary>
        public abstract ObjectSet GetContentTags(int sortby,int pageIndex,int pageSize);
        #endregion
	}
}
