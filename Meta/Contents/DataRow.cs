/*
 * Holds one row of values whose column names come from a header array, with access by position or
 * by name. Reading an index outside the row gives null and writing one is ignored, so an unknown
 * column name, which IndexOf maps to -1, reads as null and ignores writes. Fill copies the row
 * onto an object: it matches each column to a public property by name, ignoring case, and converts
 * the value to the property's type. A column with no matching property is stored as a string
 * through BaseObject's indexer.
 */
using System;
using System.Reflection;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 数据行
    /// </summary>
    public class DataRow
    {
        object[] row;
        string[] header;

        internal DataRow(string[] cols)
        {
            header = cols;
            // The row always has exactly as many slots as there are header names; column i of the
            // header names slot i of the row.
            row = new object[cols.Length];
        }

        public object this[int index]
        {
            get
            {
                // A bad index is not an error: reads give null and writes are silently dropped.
                if (index < 0 || index >= row.Length)
                {
                    return null;
                }
                return row[index];
            }
            set
            {
                if (index < 0 || index >= row.Length)
                {
                    return;
                }
                row[index] = value;
            }
        }

        public object this[string colname]
        {
            get { return this[IndexOf(colname)]; }
            set { this[IndexOf(colname)] = value; }
        }

        /// <summary>
        /// 获取列的序号,不存在时返回-1
        /// </summary>
        public int IndexOf(string colname)
        {
            for (int i = 0; i < header.Length; i++)
            {
                // Matching ignores case under the current culture; if header names repeat, the
                // first one wins.
                if (header[i].Equals(colname, StringComparison.CurrentCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public int Count
        {
            get { return row.Length; }
        }

        /// <summary>
        /// 将行数据填充到对象
        /// </summary>
        /// <param name="o"></param>
        public void Fill(object o)
        {
            Type type = o.GetType();
            Activator.CreateInstance(type);

            for (int i = 0; i < row.Length; i++)
            {
                PropertyInfo prop = type.GetProperty(header[i], BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
                object value = this[i];
                object result = value;

                // A null value is never written, either to a property or to a BaseObject.
                if (prop != null && value != null)
                {
                    if (prop.PropertyType == typeof(DateTime))
                    {
                        result = TypeParse.ToDateTime(value);
                    }
                    else if (prop.PropertyType == typeof(int))
                    {
                        result = TypeParse.ToInt(value);
                    }
                    else if (prop.PropertyType == typeof(Guid))
                    {
                        // The Guid is parsed from the value's string form; text that is not a Guid
                        // makes the Guid constructor throw.
                        result = new Guid(value.ToString());
                    }
                    else if (prop.PropertyType == typeof(double))
                    {
                        result = TypeParse.ToDouble(value, 0d);
                    }
                    else if (prop.PropertyType == typeof(decimal))
                    {
                        result = TypeParse.ToDecimal(value, 0m);
                    }
                    else if (prop.PropertyType == typeof(float))
                    {
                        result = TypeParse.ToFloat(value, 0f);
                    }
                    else
                    {
                        // Any other property type goes through Convert.ChangeType, which throws
                        // when the value cannot be converted.
                        result = Convert.ChangeType(value, prop.PropertyType);
                    }
                    prop.SetValue(o, result, null);
                }
                else
                {
                    // Reached when no property matches the column; a BaseObject then gets the
                    // value as a string under the column name, and any other object ignores the
                    // column.
                    BaseObject baseObject = o as BaseObject;
                    if (baseObject != null && value != null)
                    {
                        baseObject[header[i]] = value.ToString();
                    }
                }
            }
        }
    }
}
