/*
 * Abstract data-access contract for the content system, covering comments, content items, records,
 * templates, search, statistics, shortcut menus, custom attributes, and backup and restore. The
 * static constructor picks the concrete provider once, either from the cache under
 * DataProviderName or from ProviderManager, and Instance hands out that single object afterwards.
 * PopulateAttributesFromIDataReader is the one shared helper: it turns a database row into an
 * Attributes set whose field list comes from the row's sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Meta.Web.Configuration;
using Meta;
using Meta.Web;
using Meta.Web.Common;
using ObjectSet = Meta.Web.Common.ObjectSet;
using SortOrder = Meta.Web.Common.SortOrder;
using ApproveState = Meta.Web.Common.ApproveState;
using BaseObject = Meta.Web.Common.BaseObject;
using ShortcutMenu = Meta.Contents.ShortcutMenu;
using RecordType = Meta.Web.UI.RecordType;
using FendeVo;
using Meta.Data;
using Meta.Portal.Channels;

namespace FendeVo
{
    /// <summary>
    /// CMS数据提供类.
    /// </summary>
    public abstract class CMSDataProvider
    {
        /// <summary>
        /// Used both as the cache key and as the name passed to ProviderManager, so the provider
        /// must be registered under this same name.
        /// </summary>
        public static readonly string DataProviderName = "CMSDataProvider";

        /// <summary>
        /// 检查评论权限.
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public abstract int CommentAccess(Comment comment, ObjectAction action);

        /// <summary>
        /// 跟据ID获取评论.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public abstract Comment GetComment(int id);

        /// <summary>
        /// The two GetComments overloads page comments either by the content item's GUID or by the
        /// author's user id; pageIndex and pageSize select the page.
        /// </summary>
        public abstract ObjectSet GetComments(Guid contentId, int pageIndex, int pageSize);

        public abstract ObjectSet GetComments(int userId, int pageIndex, int pageSize);

        /// <summary>
        /// 检查内容权限.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public abstract int ContentAccess(Content content, ObjectAction action);

        public abstract Content GetContent(string contentType, Guid contentId, bool updateTotalView);

        public abstract List<Content> GetContents(string contentType,string subject);

        /// <summary>
        /// Each paged GetContents overload narrows by a different set of filters, such as sort,
        /// special topic, tags, user, channel, keyword, date range or recommendation, and returns
        /// one page as an ObjectSet. The List&lt;Content&gt; overload is unpaged and filters by
        /// subject.
        /// </summary>
        public abstract ObjectSet GetContents(string contentType, int sortId, ApproveState state, int pageIndex, int pageSize);

        public abstract ObjectSet GetContents(string contentType, int specialId, int[] sortIds, int[] recommends, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort);

        public abstract ObjectSet GetContents(string contentType, int userId, int channelId, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort);

        public abstract ObjectSet GetContents(string contentType, string[] tags, int pageIndex, int pageSize, SortOrder orderSort);
        public abstract ObjectSet GetContents(string contentType, int specialId, string[] tags, int pageIndex, int pageSize, SortOrder orderSort);

        public abstract int GetChannelId(Guid contentId);

        /// <summary>
        /// 如果要更新的字段含有自增长类型的，则此方法无效！
        /// </summary>
        /// <param name="contentId"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        public abstract void PropertiesUpdate(string contentType, Guid contentId, string[] properties, Object[] value);


        public abstract Content GetContent(string contentType, int id);

        public abstract void UpdateTotalView(string contentType, Guid contentId);

        public abstract int GetTotal(string contentType, int state);

        public abstract List<Record> GetRecords(RecordType type, int count);

        public abstract void SetRecord(RecordType type, string[] records);

        public abstract string GetSmiliesFile(string code);

        public abstract void TemplateAccess(TemplatePage page, ObjectAction action);

        public abstract TemplatePage GetTemplatePage(int id);

        public abstract List<TemplatePage> GetTemplatePages(int themeId, int sortId);

        public abstract void InsertIntoSearch(Hashtable words, Content content);

        public abstract ObjectSet Search(SearchQuery query);

        public abstract Hashtable GetSearchIgnoreWords();

        /// <summary>
        /// Reads the ContentId and sortid columns, loads the custom fields defined for that sort,
        /// and copies each field's column into the set as a string. A field read that fails is
        /// caught and stored as an empty string, whether from a missing column, a DBNull or a
        /// non-string value, so every field always gets an entry. ContentId and sortid are cast
        /// directly and throw if absent or of another type.
        /// </summary>
        public Attributes PopulateAttributesFromIDataReader(IDataReader dr)
        {
            Attributes atts = new Attributes();
            atts.ContentId = (Guid)dr["ContentId"];
            atts.SortId = (int)dr["sortid"];
            List<AttributeItem> fields = CustomAttributes.GetFields(atts.SortId,false);
            atts.Fields = fields;
            foreach (AttributeItem item in fields)
            {
                try
                {
                    atts[item.AttributeField] = (string)dr[item.AttributeField];
                }
                catch { atts[item.AttributeField] = ""; }
            }
            return atts;
        }
        public abstract Statistic LoadStatisticData();

        public abstract ChannelStatistical ToCount(int channelID);

        public abstract UserStatistical ToCountOfUser(int userID,string contentType, int channelid);

        public abstract void ShortcutMenuCUD(ShortcutMenu menu, ObjectAction action);

        public abstract List<ShortcutMenu> GetUserMenus(int userId);
        /// <summary>
        /// 获得指定类别对应的自定义属性列表.
        /// </summary>
        /// <param name="sortId"></param>
        /// <returns></returns>
        public abstract List<AttributeItem> GetFields(int sortId);
        /// <summary>
        /// 获得自定义属性项.
        /// </summary>
        /// <param name="fieldId"></param>
        /// <returns></returns>
        public abstract AttributeItem GetField(int fieldId);

        public abstract void FieldAccess(AttributeItem field, ObjectAction action);

        public abstract Attributes GetAttributes(Guid contentid);

        public abstract void AttributAccess(Attributes atts, ObjectAction action);

        /// <summary>
        /// 获得数据库表的所有字段列表.
        /// </summary>
        /// <returns></returns>
        public abstract string[] GetTableFields();

        public abstract void Backup(string path);

        public abstract void Restore(string path);
        /// <summary>
        /// Gets the current instance of the data provider.
        /// </summary>
        /// <returns></returns>
        public static CMSDataProvider Instance()
        {
            return _defaultInstance;
        }
        #region Private Static Methods

        private static CMSDataProvider _defaultInstance = null;

        /// <summary>
        /// Creates the default instance of the data provider and
        /// stores it for fast retrival.
        /// </summary>
        static CMSDataProvider()
        {
            CreateDefaultProvider();
        }

        /// <summary>
        /// Creates the default provider instance.
        /// </summary>
        private static void CreateDefaultProvider()
        {
            // A provider already cached under DataProviderName is reused; otherwise
            // ProviderManager creates one, which is then stored in the cache with MCache.Max.
            _defaultInstance = MCache.Get(DataProviderName) as CMSDataProvider;
            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance(DataProviderName) as CMSDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }
        #endregion
    }
}
