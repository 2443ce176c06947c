/*
 * Typed read access over CollectionBase; the indexer casts each stored entry to BaseItem.
 */
using System.Collections;

namespace Meta.Controls
{
    /// <summary>
    /// 子项集合的基类
    /// </summary>
    public class BaseItemCollection : CollectionBase
    {
        public BaseItem this[int index]
        {
            get { return (BaseItem)List[index]; }
        }
    }
}
