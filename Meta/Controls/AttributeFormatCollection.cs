/*
 * A typed list of AttributeFormat items, built on CollectionBase, that skips an item already
 * present when adding and can copy itself item by item. Add and AddAt both check Contains first,
 * so no entry that Equals another is inserted through them. Clone builds a new collection of the
 * same runtime type and fills it with each item's own Clone result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Meta.Controls
{
    public class AttributeFormatCollection : CollectionBase,ICloneable
    {
        #region public object Clone()
        /// <summary>
        /// 实现 ICloneable 接口
        /// 创建当前AttributeFormatCollection实例的副本
        /// </summary>
        /// <returns>作为此AttributeFormatCollection实例的副本新对象</returns>
        public virtual object Clone()
        {
            // Uses this.GetType() with the NonPublic flag, so a subclass copies as its own type
            // even when its parameterless constructor is not public; a type lacking such a
            // constructor throws here.
            AttributeFormatCollection stc = (AttributeFormatCollection)System.Activator.CreateInstance(this.GetType(),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.CreateInstance, null, null, null);
            foreach (AttributeFormat p in this.List)
            {
                // Adds the result of each item's Clone rather than the item itself; the foreach
                // casts every entry to AttributeFormat.
                stc.List.Add(p.Clone());
            }
            return stc;
        }
        #endregion

        #region Functions

        /// <summary>
        /// 添加指定AttributeFormat，已存在则不添加
        /// </summary>
        /// <param name="item">指定AttributeFormat</param>
        public void Add(AttributeFormat item)
        {
            // Presence is tested through List.Contains, which compares with Equals; a duplicate is
            // dropped silently and no exception is raised.
            if (!this.Contains(item))
            {
                List.Add(item);
            }
        }

        /// <summary>
        /// 将AttributeFormat添加到指定的索引处
        /// </summary>
        /// <param name="index">AttributeFormat应添加的位置</param>
        /// <param name="item">添加到列表中的AttributeFormat</param>
        public void AddAt(int index, AttributeFormat item)
        {
            // When the item is already present, nothing is inserted and index is not checked;
            // otherwise Insert requires 0 <= index <= Count.
            if (!this.Contains(item))
            {
                List.Insert(index, item);
            }
        }

        /// <summary>
        /// 确定某AttributeFormat元素是否在AttributeFormatCollection中
        /// </summary>
        /// <param name="item">要查找的AttributeFormat对象</param>
        /// <returns>如果在集合中找到该对象，则为 true；否则为 false。</returns>
        public bool Contains(AttributeFormat item)
        {
            return List.Contains(item);
        }

        /// <summary>
        /// 搜索指定的AttributeFormat，返回它的从零开始的索引
        /// </summary>
        /// <param name="item">要定位的AttributeFormat</param>
        /// <returns>该对象从零开始的索引；未找到则为 -1。</returns>
        public int IndexOf(AttributeFormat item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// 移除指定AttributeFormat
        /// </summary>
        /// <param name="item">要移除的AttributeFormat</param>
        public void Remove(AttributeFormat item)
        {
            List.Remove(item);
        }
        #endregion

        /// <summary>
        /// Read-only; an index outside 0..Count-1 throws, and the cast assumes every entry is an
        /// AttributeFormat.
        /// </summary>
        public AttributeFormat this[int index]
        {
            get { return (AttributeFormat)List[index]; }
        }
    }
}
