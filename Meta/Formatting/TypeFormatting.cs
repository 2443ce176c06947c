/*
 * Fills text templates from an object's values. The two-argument Format replaces each {Name,...}
 * field with the member's value, cut by the l parameter, with the n parameter used when the value
 * is empty; fields that GetValue cannot resolve stay as written. The three-argument Format passes
 * block markup named after a non-string reference member to the inner callback and recurses into
 * every other block. GetValue resolves a name in this order: component property, then a public
 * method called as Method_arg1_arg2, then a string indexer.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Meta.Formatting
{
    /// <summary>
    /// 以对象的值填写格式文本: {Name} 或 {Name,l='长度' n='无值时的文字'} 取属性、Name_参数 形式的方法
    /// 或字符串索引器的值; 不是对象成员的 {...} 原样保留
    /// </summary>
    public static class TypeFormatting
    {
        /// <summary>
        /// The first character must be a letter, underscore or CJK ideograph, so {0} or
        /// brace-delimited data is never taken as a field; the lazy body stops at the first closing
        /// brace.
        /// </summary>
        private static readonly Regex fieldRegex = new Regex(@"\{(?<value>[一-龥A-Za-z_][^{}]*?)\}", RegexOptions.Singleline);
        private static readonly Regex nameRegex = new Regex(@"^[一-龥A-Za-z_][一-龥\w]*$");
        /// <summary>
        /// The backreference requires the closing tag to repeat the opening name, and the lazy
        /// inner group ends at the first such closing tag.
        /// </summary>
        private static readonly Regex blockRegex = new Regex(@"<(?<name>[A-Za-z_]\w*)(?<att>\s[^>]*)?>(?<inner>.*?)</\k<name>>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static string Format(object o, string text)
        {
            // A null object or empty text returns the text unchanged.
            if (o == null || string.IsNullOrEmpty(text)) return text;
            return fieldRegex.Replace(text, delegate(Match m)
            {
                TypeFormatField field = new TypeFormatField(m.Groups["value"].Value);
                object value;
                if (!GetValue(o, field.Name, out value)) return m.Value;
                // Null and DBNull both count as no value.
                string s = value == null || value == DBNull.Value ? "" : value.ToString();
                int length = field.Parameters.GetInt("l", 0);
                // A missing or non-positive l leaves the value whole.
                if (length > 0) s = StringHelper.UnicodeSubString(s, length, "");
                // An empty result is replaced by the n parameter, which is itself empty when
                // absent.
                return s.Length == 0 ? field.GetString("n") : s;
            });
        }

        /// <summary>
        /// 子对象块 &lt;Name 属性&gt;格式&lt;/Name&gt;: Name 为对象的列表或对象成员时由 inner 生成;
        /// 其他标记原样保留, 只处理其中的内容
        /// </summary>
        public static string Format(object o, string text, FormatInnerString inner)
        {
            if (o == null || string.IsNullOrEmpty(text)) return text;
            return blockRegex.Replace(text, delegate(Match m)
            {
                string name = m.Groups["name"].Value;
                string innerText = m.Groups["inner"].Value;
                object value;
                // A name that only the string indexer answers (with null) is markup, not a member.
                if (GetValue(o, name, out value) && !(value is string) && !(value is ValueType)
                    && (value != null || TypeDescriptor.GetProperties(o).Find(name, true) != null))
                {
                    // A null member renders nothing. Otherwise the callback gets the member value,
                    // the trimmed attribute text and the block's inner format.
                    return value == null ? "" : inner(value, m.Groups["att"].Value.Trim(), innerText);
                }
                // Markup that is not a member is rebuilt with its original attributes, and its
                // inner text is scanned again for nested blocks of the same object.
                return "<" + name + m.Groups["att"].Value + ">" + Format(o, innerText, inner) + "</" + name + ">";
            });
        }

        private static bool GetValue(object o, string name, out object value)
        {
            value = null;
            // Names holding spaces or punctuation, such as 'a b', are rejected, so they stay
            // literal.
            if (!nameRegex.IsMatch(name)) return false;
            PropertyDescriptor property = TypeDescriptor.GetProperties(o).Find(name, true);
            if (property != null)
            {
                value = property.GetValue(o);
                return true;
            }
            Type type = o.GetType();
            // A name with text before an underscore may be a method call: Link_12_x calls Link
            // with the string arguments "12" and "x".
            int i = name.IndexOf('_');
            if (i > 0)
            {
                string method = name.Substring(0, i);
                foreach (MethodInfo mi in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Only the first public method whose name matches case-insensitively is tried.
                    // InvokeMember then chooses the overload, and any failure, binding failures
                    // included, marks the name unresolved instead of falling through to the
                    // indexer.
                    if (!string.Equals(mi.Name, method, StringComparison.OrdinalIgnoreCase)) continue;
                    object[] args = name.Substring(i + 1).Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k = 0; k < args.Length; k++) args[k] = args[k].ToString().Replace("-", "_");
                    try
                    {
                        value = type.InvokeMember(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.InvokeMethod, null, o, args);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            // Last resort is a public indexer that takes one string. A NameValueCollection, for
            // example, returns null for missing keys and so resolves every valid name; an
            // exception from the indexer counts as unresolved.
            PropertyInfo indexer = type.GetProperty("Item", new Type[] { typeof(string) });
            if (indexer == null) return false;
            try
            {
                value = indexer.GetValue(o, new object[] { name });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
