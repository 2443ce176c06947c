/*
 * Splits a flat list into consecutive chunks, where each chunk is a GroupList holding up to a
 * fixed number of items in source order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Meta.Generating.Tags
{
    // <summary>
    /// 列表组功能
    /// </summary>
    public class GroupList
    {
        private List<object> list = new List<object>();

        public List<object> List
        {
            get
            {
                return list;
            }
        }

        public int Count
        {
            get
            {
                return List.Count;
            }
        }

        public void Add(object o)
        {
            List.Add(o);
        }

        /// <summary>
        /// A counter resets each time it reaches groupsize, closing the current group; with 5 items
        /// and groupsize 2 the result is groups of 2, 2 and 1.
        /// </summary>
        public static List<object> GetList(IList srcList, int groupsize)
        {
            List<object> list = new List<object>();
            GroupList group = new GroupList();

            int i = 0;
            foreach (object o in srcList)
            {
                group.Add(o);
                i = i + 1;
                // With groupsize zero or less this never matches, so every item lands in one
                // group.
                if(i == groupsize)
                {
                    i = 0;
                    list.Add(group);
                    group = new GroupList();
                }
            }
            // Keeps the trailing partial group, while an empty source yields an empty list.
            if(group.Count > 0)
            {
                list.Add (group);
            }
            return list;
        }
    }
}
