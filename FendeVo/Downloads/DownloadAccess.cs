/*
 * Gives cached access to the download data provider and to paged download lists. Instance resolves
 * the provider once per process, first from MCache and otherwise from ProviderManager under
 * DataProviderName. GetDownloads caches each provider result under a key built from all four
 * arguments.
 */
using System.Data.OleDb;

using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Common;

namespace FendeVo.Downloads
{
	/// <summary>
	/// DownloadAccess 的摘要说明
	/// </summary>
	public class DownloadAccess
	{

        public static
        IDownloadDataProvider Instance()
        {
            if (_defaultInstance == null)
                CreateDefaultProvider();
            return _defaultInstance;
        }

        public static readonly string DataProviderName = "ContentDataProvider";

        private static IDownloadDataProvider _defaultInstance = null;

        private static void CreateDefaultProvider()
        {
            _defaultInstance = MCache.Get(DataProviderName)
                as IDownloadDataProvider;

            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance
                    (DataProviderName) as IDownloadDataProvider;

                // Stored back in the cache so a later CreateDefaultProvider call finds it there
                // before asking ProviderManager.
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }

        public static
        ObjectSet GetDownloads(int sortId, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            string key = "contents-Downloads-{0}-{1}-{2}-{3}";
            string sortIdAlias = sortId.ToString();
            string postionAlias = sortOrder.ToString();
            // For sortId 5, page 2 and size 20 the key is "contents-Downloads-5-2-20-" followed by
            // the sort order's name, so each page and order is cached separately.
            string contentsKey = string.Format(key, sortIdAlias, pageIndex, pageSize, postionAlias);

            ObjectSet list = MCache.Get(contentsKey) as ObjectSet;

            if (list == null)
            {
                list = Instance().GetDownloads(sortId, pageIndex, pageSize, sortOrder);
                MCache.Insert(contentsKey, list);
            }

            return list;
        }
    }
}
