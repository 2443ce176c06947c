/*
 * Resolves template variables written [@key] or [#key] inside text. A key may list alternatives
 * separated by | and parts joined by &, and the first alternative whose parts all have values
 * wins. Each part is looked up in the parser's own attributes, then in the owning template's
 * attributes when the parser is a tag, then through the TemplateContextHandler. ReplaceForPrefix
 * fills one prefix and leaves unresolved variables in place for a later pass; Replace then fills
 * both prefixes and blanks whatever remains.
 */
using System.Text.RegularExpressions;
using Meta.Generating.Tags;

namespace Meta.Generating
{
    /// <summary>
    /// 模板环境变量 [@name] / [#name]: name 可写成 a|b(取第一个有值的)或 a&amp;b(连接);
    /// 各项依次取自标签属性、模板属性和 TemplateContextHandler
    /// </summary>
    public static class Contexts
    {
        /// <summary>
        /// 替换指定前缀的变量; 没有值的变量留待以后替换
        /// </summary>
        public static string ReplaceForPrefix(string prefix, string text, Parser parser)
        {
            // The prefix is escaped so that it is matched literally inside the pattern.
            return Replace(text, parser, Regex.Escape(prefix), true);
        }

        /// <summary>
        /// 替换全部剩余的变量, 没有值的替换为空
        /// </summary>
        public static string Replace(string text, Parser parser)
        {
            return Replace(text, parser, "[@#]", false);
        }

        public static string GetValueByKey(Parser parser, string key)
        {
            if (string.IsNullOrEmpty(key)) return "";
            // Example: 'title|name&id' yields title if it has a value; otherwise name followed by
            // id, but only when both are non-empty; otherwise empty text.
            foreach (string alternative in key.Split('|'))
            {
                string value = "";
                foreach (string part in alternative.Split('&'))
                {
                    string v = Lookup(part, parser);
                    if (string.IsNullOrEmpty(v))
                    {
                        value = "";
                        break;
                    }
                    value += v;
                }
                if (value.Length > 0) return value;
            }
            return "";
        }

        private static string Replace(string text, Parser parser, string prefix, bool keepEmpty)
        {
            if (string.IsNullOrEmpty(text) || parser == null) return text;
            // The def group excludes brackets, so one variable cannot contain another.
            return Regex.Replace(text, @"\[" + prefix + @"(?<def>[^\[\]]+?)\]", delegate(Match m)
            {
                string value = GetValueByKey(parser, m.Groups["def"].Value);
                return keepEmpty && value.Length == 0 ? m.Value : value;
            });
        }

        private static string Lookup(string key, Parser parser)
        {
            if (key.Length == 0) return "";
            string value = parser.Attributes[key];
            Tag tag = parser as Tag;
            // A tag falls back to its template's attributes. Any other parser falls back to its
            // own attributes, so the second lookup repeats the first.
            Attributes context = tag != null ? tag.Template.Attributes : parser.Attributes;
            if (value == null) value = context[key];
            TemplateContextHandler handler = TemplateContextHandler.Instance();
            // The handler is asked when the value is empty as well as when it is missing, and it
            // receives the fallback attributes.
            if (string.IsNullOrEmpty(value) && handler != null) value = handler.GetContextItem(key, context);
            return value;
        }
    }
}
