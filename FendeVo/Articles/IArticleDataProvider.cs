namespace FendeVo.Articles
{
    using Meta.Portal;

    using Meta.Portal.Channels;
    using Meta.Web.Common;
    /// <summary>
    /// 文章数据支持接口
    /// </summary>
    public interface IArticleDataProvider
    {
        /// <summary>
        /// Returns one page of picture articles. Callers pass an empty recommends array when
        /// recommend should not filter.
        /// </summary>
        ObjectSet GetImageArticles(int specialId,int[] channelIds, int[] recommends,int pageIndex,int pageSize,SortOrder sortOrder);

        /// <summary>
        /// 获取用户文章列表
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        ObjectSet GetArticles(int userID, int channelId, int pageIndex, int pageSize,SortOrder sortOrder);
    }
}
