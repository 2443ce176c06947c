/*
 * Supplies portal tags with notice data. NoticeListTag returns one page of state-1 notices sized
 * by its attributes. NoticeDataProvider resolves the INoticeDataProvider implementation once, in
 * its static constructor, and hands that same instance to every caller.
 */
using System.Collections.Generic;
using Meta.Portal.Tags;
using Meta.Portal;
using Meta.Web.Common;

namespace Meta.Web.Notices
{
    /// <summary>
    ///  NoticeList
    /// </summary>
    public class NoticeListTag : DataList
    {
        /// <summary>
        /// 实例化NoticeList标签
        /// </summary>
        public NoticeListTag(string expression)
            : base(expression)
        {
        }
        /// <summary>
        /// 实例化NoticeList标签
        /// </summary>
        public NoticeListTag(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            int pageSize = Attributes.GetInt("pagesize");
            int pageIndex = Attributes.GetInt("pageIndex");

            // Values below 1, such as 0, become 1, so the smallest request is one notice on the
            // first page.
            if (pageSize < 1) pageSize = 1;
            if (pageIndex < 1) pageIndex = 1;

            ObjectSet set = NoticeAccess.GetNotices(1, pageIndex, pageSize);
            return set.List;
        }
    }

    /// <summary>
    /// NoticeDataProvider的摘要说明
    /// </summary>
    public abstract class NoticeDataProvider
    {
        public  static readonly string DataProviderName = "ModuleDataProvider";

        private static INoticeDataProvider _defaultInstance = null;

        static NoticeDataProvider()
        {
            CreateDefaultProvider();
        }

        /// <summary>
        /// 获取系统的提供者的实现
        /// </summary>
        /// <returns></returns>
        public static INoticeDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            // The provider is looked up in the cache first and created through ProviderManager
            // only on a miss; if neither yields an INoticeDataProvider, Instance returns null.
            _defaultInstance = MCache.Get(DataProviderName) as INoticeDataProvider;
            if(_defaultInstance==null)
            {
                _defaultInstance = Web.Configuration.ProviderManager.Instance(DataProviderName) as INoticeDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }
    }
}
