/*
 * Renders head content for a request. HtmlTitle keeps the title in HttpContext.Items for the
 * current request only. HtmlHeader writes that title as a title element, followed by its collected
 * meta tags. SetTitle has to run before the header control renders, or the title is missing.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Meta.Web.Controls
{
    public enum AddMetaStyle
    {
        Keywords,
        Description
    }

    /// <summary>
    /// 旧版的页头控件: 输出 HtmlTitle.SetTitle 设的标题和 AddMeta 加的 meta 标签
    /// </summary>
    public class HtmlHeader : Control
    {
        List<KeyValuePair<string, string>> metas = new List<KeyValuePair<string, string>>();

        protected void AddMeta(AddMetaStyle style, string content)
        {
            // The key is the enum name in lower case, keywords or description, and becomes the
            // meta name attribute.
            metas.Add(new KeyValuePair<string, string>(style.ToString().ToLower(), content));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string title = HtmlTitle.Title;
            // No title element is written when none was set.
            if (title != null)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Title);
                writer.WriteEncodedText(title);
                writer.RenderEndTag();
            }
            foreach (KeyValuePair<string, string> meta in metas)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Name, meta.Key);
                writer.AddAttribute(HtmlTextWriterAttribute.Content, meta.Value);
                writer.RenderBeginTag(HtmlTextWriterTag.Meta);
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>
    /// 本次请求的页面标题, 由 HtmlHeader 输出
    /// </summary>
    public static class HtmlTitle
    {
        public static void SetTitle(string title)
        {
            HttpContext.Current.Items["HtmlTitle.Title"] = title;
        }

        internal static string Title { get { return HttpContext.Current.Items["HtmlTitle.Title"] as string; } }
    }
}
