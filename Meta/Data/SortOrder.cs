/*
 * Collects ORDER BY fragments as strings together with a flags value. AddField(name) reads a
 * suffix such as desc or rand from the lower-cased name and passes the result to AddField(name,
 * type), which turns it into the SQL text stored in Fields. HasFlags is true when there is any
 * field or any flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Meta.Data
{
    public class SortOrder
    {
        private SortOrderFlags flags;
        public SortOrderFlags OrderSortFlags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }

        private List<string> fields = new List<string>();
        /// <summary>
        /// 是否存在排序设置
        /// </summary>
        public bool HasFlags
        {
            get { return fields.Count > 0 || this.flags != SortOrderFlags.None; }
        }


        /// <summary>
        /// 获取排序字段
        /// </summary>
        public List<string> Fields
        {
            get { return this.fields; }
        }


        /// <summary>
        /// 添加排序字段
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public void AddField(string name, SortOrderType type)
        {
            // Only a trailing slash triggers this, but Replace then removes every slash, so "a/b/"
            // becomes "ab".
            if (name.EndsWith("/"))
            {
                name = name.Replace("/", "");
            }
            switch (type)
            {
                case SortOrderType.Ascending:
                    fields.Add(name);
                    break;
                case SortOrderType.Descending:
                    // The keyword is stored with the field, so "date" becomes "date desc ".
                    fields.Add(name + " desc ");
                    break;
                case SortOrderType.Rand:
                    fields.Add("newid()");
                    break;
                case SortOrderType.RandBy:
                    // Example: name "8" gives left(newid(),8), which orders by the first eight
                    // characters of a new GUID for each row.
                    fields.Add("left(newid()," + name + ")");
                    break;
                default:
                    fields.Add(name);
                    break;
            }
 
        }
        public void AddField(string name)
        {
            SortOrderType type = SortOrderType.Ascending;
            // Lower-casing comes first, so the suffix checks ignore case and the stored field name
            // is lower case.
            name = name.ToLower();
            if (name.EndsWith("desc"))
            {
                type = SortOrderType.Descending;
                // Example: "CreateDateDesc" becomes "createdate" with Descending, and no separator
                // is needed before the suffix.
                name = name.Substring(0, name.Length - 4);
            }
            else if (name.EndsWith("asce"))
            {
                type = SortOrderType.Ascending;
                name = name.Substring(0, name.Length - 4);
            }
            else if (name.Equals("rand"))
            {
                type = SortOrderType.Rand;
            }
            else if (name.EndsWith("rand") && char.IsDigit(name[name.Length - 5]))
            {
                type = SortOrderType.RandBy;
                name = name.Substring(0, name.Length - 4);
            }
            AddField(name, type);

        }

        public SortOrder()
        {
        }


        public SortOrder(SortOrderFlags soflags)
        {
            this.flags = soflags;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SortOrderFlags:");
            // Only values 0 to 5 are tested, and 0 always matches because x & 0 is 0. For example,
            // flags 3 print "0;1;2;3;".
            for (int i = 0; i < 6; i++)
            {
                if ((flags & (SortOrderFlags)i) == (SortOrderFlags)i)
                {
                    sb.Append(i + ";");
                }
            }
            sb.Append("Properties:");
            foreach (object s in Fields)
            {
                sb.Append(s + ";");
            }
            return sb.ToString();
        }
    }
}
