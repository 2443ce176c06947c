/*
 * Parses a query string into a name-value collection in which each name holds one value, and
 * writes it back URL-encoded. Add is hidden so that a repeated name replaces the earlier value
 * instead of adding a second one.
 */
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Meta
{
    /// <summary>
    /// 地址参数: 由查询字符串解析, 可再写回查询字符串
    /// </summary>
    public class UrlParams : NameValueCollection
    {
        public UrlParams()
        {
        }

        public UrlParams(string query)
        {
            // A null or empty query gives an empty collection.
            if (string.IsNullOrEmpty(query)) return;
            if (query.StartsWith("?")) query = query.Substring(1);
            foreach (string pair in query.Split('&'))
            {
                // Empty segments from "&&" or a trailing "&" are skipped, and a pair without "="
                // gets an empty value. The split is at the first "=", so "a=b=c" gives a the value
                // "b=c".
                if (pair.Length == 0) continue;
                int i = pair.IndexOf('=');
                if (i < 0)
                    Add(HttpUtility.UrlDecode(pair), "");
                else
                    Add(HttpUtility.UrlDecode(pair.Substring(0, i)), HttpUtility.UrlDecode(pair.Substring(i + 1)));
            }
        }

        /// <summary>
        /// 设定参数, 同名参数被替换
        /// </summary>
        public new void Add(string name, string value)
        {
            // Replacing rather than appending means "?x=1&x=2" keeps x=2. A call through a
            // NameValueCollection reference still reaches the base Add, because this method hides
            // it rather than overriding it.
            base[name] = value;
        }

        public string QueryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Keys come out in first-insertion order and are encoded with
                // HttpUtility.UrlEncode, so "a b" is written as "a+b".
                foreach (string key in this)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(HttpUtility.UrlEncode(key)).Append('=').Append(HttpUtility.UrlEncode(this[key]));
                }
                return sb.ToString();
            }
        }

        public override string ToString()
        {
            return QueryString;
        }
    }
}
