/*
 * A typed list of FlexItem that holds each item at most once. Add and AddAt first check Contains,
 * which relies on the underlying List and so on FlexItem's equality, and they skip items already
 * present. Reads go through a get-only indexer that casts the stored object back to FlexItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Meta.Controls
{
    public class FlexItemCollection : BaseItemCollection
    {
        #region "方法"
        public void Add(FlexItem item)
        {
            if (!this.Contains(item))
            {
                base.List.Add(item);
            }
        }
        /// <summary>
        /// The index goes straight to Insert, but a duplicate is skipped before it is used, so the
        /// call then does nothing.
        /// </summary>
        public void AddAt(int index, FlexItem item)
        {
            if (!this.Contains(item))
            {
                base.List.Insert(index, item);
            }
        }
        public bool Contains(FlexItem item)
        {
            return base.List.Contains(item);
        }
        public int IndexOf(FlexItem item)
        {
            return base.List.IndexOf(item);
        }
        public void Remove(FlexItem item)
        {
            base.List.Remove(item);
        }
        #endregion
        #region "属性"
        /// <summary>
        /// There is no setter, so items can only be replaced by Remove followed by Add or AddAt.
        /// </summary>
        public FlexItem this[int index]
        {
            get
            {
                return ((FlexItem)(base.List[index]));
            }
        }
        #endregion
    }
}
