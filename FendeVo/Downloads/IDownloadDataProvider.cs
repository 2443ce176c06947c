/*
 * Declares the paged download query that DownloadAccess expects from its provider.
 */
using Meta.Web.Common;

namespace FendeVo.Downloads
{
    public interface IDownloadDataProvider
    {
        ObjectSet GetDownloads(int sortId,int pageIndex, int pageSize, SortOrder sortOrder);
    }
}
