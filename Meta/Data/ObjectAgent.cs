/*
 * Wraps one object so its public properties can be read by name and filled from query-string text,
 * reusing ODConvert's case-insensitive lookup and value conversion.
 */
using System.Reflection;

namespace Meta.Data
{
    /// <summary>
    /// 按属性名(忽略大小写)读写一个对象的属性
    /// </summary>
    public class ObjectAgent
    {
        private object target;

        public ObjectAgent(object o)
        {
            target = o;
        }

        /// <summary>
        /// 属性值, 没有该属性时为 null
        /// </summary>
        public object this[string name]
        {
            get
            {
                PropertyInfo pi = ODConvert.GetProperty(target.GetType(), name);
                // A missing or write-only property gives null, which looks the same as a property
                // whose value is null.
                return pi == null || !pi.CanRead ? null : pi.GetValue(target, null);
            }
        }

        /// <summary>
        /// 以查询字符串形式(名称=值&amp;名称=值)设置属性, 没有的属性跳过
        /// </summary>
        public void SetValues(string values)
        {
            UrlParams ps = new UrlParams(values);
            foreach (string name in ps.Keys)
            {
                PropertyInfo pi = ODConvert.GetProperty(target.GetType(), name);
                if (pi != null && pi.CanWrite)
                    pi.SetValue(target, ODConvert.ChangeType(ps[name], pi.PropertyType), null);
            }
        }
    }
}
