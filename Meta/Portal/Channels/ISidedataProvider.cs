using System.Collections;

namespace Meta.Portal.Channels
{
    /// <summary>
    /// Supplies side data as an untyped ArrayList and stores a content item.
    /// </summary>
    public interface ISidedataProvider
    {
        /// <summary>
        /// 获取侧边栏目
        /// </summary>
        /// <returns></returns>
        ArrayList GetSidedata();
        /// <summary>
        /// 保存侧边栏目
        /// </summary>
        /// <param name="content"></param>
        void Save(IContent content);
    }
}
