/*
 * Result set of a query: a list of loaded objects plus a separately set count of matching records,
 * with a helper that sums an int property over the items.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Meta.Data
{
    /// <summary>
    /// 有列表的数据记录。
    /// </summary>
	[Serializable]
    public class ObjectSet : BaseObject, IDisposable
    {
        private List<object> list = new List<object>();

        /// <summary>
        /// 加载的结果多少 
        /// </summary>
        private int total;

        /// <summary>
        /// 符合查询条件的总数。
        /// </summary>
        public int TotalCount
        {
            // Independent of List.Count; nothing here keeps the two equal.
            get { return total; }
            set { total = value; }
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        public List<object> List
        {
            get { return list; }
        }

        /// <summary>
        /// 是否存在数据
        /// </summary>
        public bool HasData
        {
            get { return list.Count > 0; }
        }


        public string Total(string proName)
        {
            if (!HasData)
            {
                return "";
            }
            // The property is found on the first item's type, case-insensitively, so every item
            // must be of that type or derived from it for GetValue to succeed.
            Type type = List[0].GetType();
            PropertyInfo pi = type.GetProperty(proName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            // Only int properties are summed; e.g. items with Hits 3 and 4 give "7", while a
            // string property or an unknown name gives "".
            if (pi != null && pi.PropertyType == typeof(int))
            {
                int result = 0;
                foreach (object t in List)
                {
                    result += (int)pi.GetValue(t, null);
                }
                return result.ToString();
            }
            return "";
           
        }

        public void Dispose()
        {
            for (int i = 0; i < List.Count; i++)
            {
                // The entries are cleared before the list reference is dropped.
                List[i] = null;
            }
            list = null;
        }

    }
}
