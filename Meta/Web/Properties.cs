/*
 * Parses a "name:value;name:value" string into name-value pairs and writes them back in the same
 * form, in the order they were added.
 */
using System.Collections.Specialized;

namespace Meta.Web
{
    /// <summary>
    /// 旧版的属性串 "名称:值;名称:值" (如订单的商品选项 "color:red;size:L"), 按加入的顺序读写
    /// </summary>
    public class Properties : NameValueCollection
    {
        public Properties() { }

        public Properties(string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            foreach (string item in value.Split(';'))
            {
                int i = item.IndexOf(':');
                // The split is at the first colon only, so "a:b:c" gives the name "a" and the
                // value "b:c". Items with no colon, or that start with one, are dropped.
                if (i > 0) Add(item.Substring(0, i), item.Substring(i + 1));
            }
        }

        public string ValueString
        {
            get
            {
                string[] items = new string[Count];
                for (int i = 0; i < Count; i++) items[i] = GetKey(i) + ":" + Get(i);
                return string.Join(";", items);
            }
        }
    }
}
