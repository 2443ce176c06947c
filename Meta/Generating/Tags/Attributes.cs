/*
 * Parses tag markup into a case-insensitive name/value collection. The constructor reads
 * name=value pairs, in double, single or no quotes, from the start-tag text. AppendInner adds
 * <name>value</name> child elements from the inner text and keeps the whole inner text as the
 * default attribute. Add overwrites, so a later child element replaces a same-named attribute.
 * GetString and GetGuid return empty values instead of throwing, and the int and bool getters pass
 * defaults on to TypeParse.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 标签属性: 开始标签中的 name="value"(名称不分大小写), 内部文本中的 &lt;name&gt;value&lt;/name&gt;
    /// 子元素, 以及作为默认属性的整段内部文本
    /// </summary>
    public class Attributes : NameValueCollection
    {
        /// <summary>
        /// 内部文本中的子元素 &lt;name&gt;value&lt;/name&gt;; 带前缀的标签(meta:Case)不算
        /// </summary>
        public static readonly Regex subRegex = new Regex(@"<(?<name>[\w-]+)>(?<value>.*?)</\k<name>>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Names may contain dots, colons and hyphens, as in meta:id='3' or data-x=4. An unquoted
        /// value ends at whitespace, a quote or &gt;.
        /// </summary>
        private static readonly Regex attRegex = new Regex(@"(?<name>[\w.:-]+)\s*=\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\s""'>]+))",
            RegexOptions.Singleline);

        private string defaultAttribute;

        public Attributes(string expression)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            // Null or empty text yields an empty collection with no default attribute.
            if (string.IsNullOrEmpty(expression)) return;
            for (Match m = attRegex.Match(expression); m.Success; m = m.NextMatch())
            {
                Add(m.Groups["name"].Value, m.Groups["value"].Value);
            }
        }

        public Attributes(string expression, string inner)
            : this(expression)
        {
            AppendInner(inner);
        }

        /// <summary>
        /// 同名属性被替换
        /// </summary>
        public override void Add(string name, string value)
        {
            // The indexer setter replaces the stored values, whereas the base Add would append
            // them, so a repeated name would read back as 'a,b'.
            this[name] = value;
        }

        /// <summary>
        /// 读入内部文本: 子元素成为属性, 整段文本成为默认属性
        /// </summary>
        public void AppendInner(string inner)
        {
            // Null inner text leaves the default attribute null, unlike empty text, which sets it
            // to empty.
            if (inner == null) return;
            defaultAttribute = inner;
            for (Match m = subRegex.Match(inner); m.Success; m = m.NextMatch())
            {
                // Child elements override start-tag attributes of the same name, and the last of
                // several same-named children wins.
                Add(m.Groups["name"].Value, m.Groups["value"].Value);
            }
        }

        public string GetDefaultAttribute
        {
            get { return defaultAttribute; }
        }

        public string GetString(string name)
        {
            string value = this[name];
            return value == null ? "" : value;
        }

        /// <summary>
        /// 缺少或不是整数时为 -1
        /// </summary>
        public int GetInt(string name)
        {
            return GetInt(name, -1);
        }

        public int GetInt(string name, int defaultValue)
        {
            return TypeParse.ToInt(this[name], defaultValue);
        }

        public bool GetBool(string name)
        {
            return TypeParse.ToBoolean(this[name], false);
        }

        public Guid GetGuid(string name)
        {
            try
            {
                // new Guid throws on null or malformed text, and both cases become Guid.Empty.
                return new Guid(this[name]);
            }
            catch
            {
                return Guid.Empty;
            }
        }
    }
}
