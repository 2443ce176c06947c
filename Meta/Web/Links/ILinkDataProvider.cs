using Meta.Web.Common;

namespace Meta.Web.Links
{
    /// <summary>
    /// ILinkDataProvider
    /// </summary>
    public interface ILinkDataProvider
    {
        /// <summary>
        /// 用户访问
        /// </summary>
        int Access(Hotlink link, ObjectAction ObjectAction);

        /// <summary>
        /// 获取热点链接
        /// </summary>
        Hotlink GetHotlink(int id);

        /// <summary>
        /// 获取链接集合
        /// </summary>
        ObjectSet GetHotlinks(int groupId, int state, int pageIndex, int pageSize);
    }
}
