/*
 * Thin layer over ContentDataProvider for specials and the index entries that place content into
 * them. Single specials are cached in MCache under "MCACHE_SPECIAL." followed by the id. Any add,
 * change or delete clears the keys matching the "MCACHE_SPECIAL" pattern before the provider is
 * called, so the next GetSpecial reloads. Lists and index entries are never cached and always go
 * to the provider.
 */
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 专题和专题内容索引
    /// </summary>
    public static class Specials
    {
        private const string CACHE_KEY = "MCACHE_SPECIAL";

        /// <summary>
        /// 获取一个专题
        /// </summary>
        public static Special GetSpecial(int specialId)
        {
            string key = CACHE_KEY + "." + specialId;
            Special special = MCache.Get(key) as Special;
            if (special == null)
            {
                // A special that is not found is not cached, so each lookup of an unknown id asks
                // the provider again.
                special = ContentDataProvider.Instance().GetSpecial(specialId);
                if (special != null)
                    MCache.Insert(key, special);
            }
            return special;
        }

        /// <summary>
        /// 栏目下按显示方式的专题
        /// </summary>
        public static ObjectSet GetSpecials(int channelId, DisplayStyle display, int pageIndex, int pageSize)
        {
            return ContentDataProvider.Instance().GetSpecials(channelId, display, pageIndex, pageSize);
        }

        /// <summary>
        /// 下级专题, parentId为-1时为顶级专题
        /// </summary>
        public static ObjectSet GetSpecials(int parentId, int pageIndex, int pageSize)
        {
            return ContentDataProvider.Instance().GetSpecials(parentId, pageIndex, pageSize);
        }

        /// <summary>
        /// 添加、修改或删除专题
        /// </summary>
        public static void SpecialAltering(Special special, ActionType action)
        {
            // The cache is cleared for every special, not only the one being altered.
            MCache.RemoveByPattern(CACHE_KEY);
            ContentDataProvider.Instance().SpecialAltering(special, action);
        }

        /// <summary>
        /// 把内容加入专题, 状态1为已审核
        /// </summary>
        public static void CreateIndex(Content content, int specialId, int state)
        {
            ContentDataProvider.Instance().CreateIndex(content, specialId, state);
        }

        /// <summary>
        /// 管理员把内容加入专题 (已审核)
        /// </summary>
        public static void CreateIndex(Content content, int specialId)
        {
            // Content added this way goes in with state 1 and needs no later AllowIndex.
            CreateIndex(content, specialId, 1);
        }

        /// <summary>
        /// 审核专题索引
        /// </summary>
        public static void AllowIndex(int id)
        {
            // id identifies an index entry that links a content item to a special, not the special
            // itself; RemoveIndex uses the same kind of id.
            ContentDataProvider.Instance().AllowIndex(id);
        }

        /// <summary>
        /// 删除专题索引
        /// </summary>
        public static void RemoveIndex(int id)
        {
            ContentDataProvider.Instance().RemoveIndex(id);
        }

        /// <summary>
        /// 专题中按状态的内容索引
        /// </summary>
        public static ObjectSet GetSpecialIndexs(int specialId, int state, int pageIndex, int pageSize)
        {
            return ContentDataProvider.Instance().GetSpecialIndexs(specialId, state, pageIndex, pageSize);
        }
    }
}
