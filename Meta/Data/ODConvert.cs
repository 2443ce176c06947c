/*
 * Turns the current row, or each remaining row, of an IDataReader into a new object by matching
 * each column name to a public settable property, converting values through ChangeType.
 * GetProperty and ChangeType are also reused by ObjectAgent and SqlHelper for name-based property
 * access.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Meta.Data
{
    /// <summary>
    /// 把数据读取器的行按列名填入对象的同名属性
    /// </summary>
    public static class ODConvert
    {
        /// <summary>
        /// 以当前行创建对象; manageDataReader 为 true 时先读一行(没有行返回 null)并在结束时关闭读取器
        /// </summary>
        public static object FillObject(IDataReader dr, Type type, bool manageDataReader)
        {
            try
            {
                // When the caller manages the reader, it is advanced here; otherwise the caller
                // must already have placed it on a row.
                if (manageDataReader && !dr.Read()) return null;
                return CreateObject(dr, type);
            }
            finally
            {
                // Close runs even when CreateObject throws, but only when this method owns the
                // reader.
                if (manageDataReader) dr.Close();
            }
        }

        /// <summary>
        /// 以余下的每一行创建对象加入列表, 并关闭读取器
        /// </summary>
        public static void FillCollection(IDataReader dr, Type type, IList list)
        {
            try
            {
                while (dr.Read())
                {
                    list.Add(CreateObject(dr, type));
                }
            }
            finally
            {
                dr.Close();
            }
        }

        private static object CreateObject(IDataReader dr, Type type)
        {
            // Activator needs a public parameterless constructor. Properties with no matching
            // column, read-only properties and DBNull columns are skipped, so they keep whatever
            // that constructor set.
            object o = Activator.CreateInstance(type);
            for (int i = 0; i < dr.FieldCount; i++)
            {
                PropertyInfo pi = GetProperty(type, dr.GetName(i));
                object value = dr.GetValue(i);
                if (pi != null && pi.CanWrite && !(value is DBNull))
                {
                    pi.SetValue(o, ChangeType(value, pi.PropertyType), null);
                }
            }
            return o;
        }

        /// <summary>
        /// 名称相同(忽略大小写)的公共实例属性, 索引器除外
        /// </summary>
        internal static PropertyInfo GetProperty(Type type, string name)
        {
            foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // If two properties differ only by case, the first one in reflection order wins.
                if (string.Equals(pi.Name, name, StringComparison.OrdinalIgnoreCase) && pi.GetIndexParameters().Length == 0)
                    return pi;
            }
            return null;
        }

        internal static object ChangeType(object value, Type type)
        {
            // Values already of the target type pass through unchanged, and nullable targets
            // convert to their underlying type. Example: the int 2 for an enum property becomes
            // Enum.ToObject(t, 2L), the string "Open" is parsed without regard to case, and a
            // string for a Guid property goes through the Guid constructor.
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsEnum)
                return value is string ? Enum.Parse(t, (string)value, true) : Enum.ToObject(t, Convert.ToInt64(value));
            if (t == typeof(Guid))
                return new Guid(value.ToString());
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
    }
}
