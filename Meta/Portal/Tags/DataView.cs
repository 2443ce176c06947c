/*
 * Renders one object's formatted value. The object comes from an IObjectProvider, which is built
 * from the tag's attributes on first use unless one is assigned.
 * Meta.Formatting.TypeFormatting.Format then applies the tag's format string to it, and the result
 * is placed between the begin and end markup.
 */
using System;
using IObjectProvider = Meta.Generating.IObjectProvider;

namespace Meta.Portal.Tags
{
    /// <summary>
    /// 显示对象的属性值
    /// </summary>
    public class DataView : Tag
    {
        private IObjectProvider provider;
        private string format;

        public DataView(string expression) : base(expression)
        {
        }

        public DataView(string att, string par) : base(att, par)
        {
        }

        public IObjectProvider ObjectProvider
        {
            get
            {
                // Default provider is an ObjectInfo built from this tag's attributes, created on
                // first access and reused after that.
                if (provider == null)
                    provider = new ObjectInfo(_attributes);
                return provider;
            }
            set { provider = value; }
        }

        protected virtual object GetProvider()
        {
            return ObjectProvider.GetObject();
        }

        public string Format
        {
            get
            {
                // Looks for a Format attribute first, then the tag's default attribute, and falls
                // back to an empty string. A found value is kept in the field; a missing one is
                // looked up again on every read.
                if (this.format == null)
                    format = _attributes["Format"];
                if(format==null)
                    this.format = _attributes.GetDefaultAttribute;
                return format == null ? "" : format;
            }
            set { this.format = value; }
        }

        /// <summary>
        /// 渲染标签
        /// </summary>
        public override string ToHtmlText()
        {
            try
            {
                object info = GetProvider();
                // When no object is found, the raw format string is returned without the begin and
                // end markup.
                if (info == null) return Format;
                string html = BeginTag;
                html += Meta.Formatting.TypeFormatting.Format(info, Format);
                html += EndTag;
                return html;
            }
            catch(Exception ex)
            {
                // Any exception becomes an HTML comment holding its full text, so the rest of the
                // page still renders.
                return "<!--"+ex.ToString()+"-->";
            }
        }
    }
}
