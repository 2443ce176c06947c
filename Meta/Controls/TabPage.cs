/*
 * Tab page control that keeps its title and link URL in view state and holds its in-page links as
 * child controls appended by Insert.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 选项卡页: 标题, 标题链接, 页内的链接 (Insert 依次加入)
    /// </summary>
    public class TabPage : Control
    {
        public string Title
        {
            get
            {
                object o = ViewState["Title"];
                // A missing entry reads as an empty string, never null.
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["Title"] = value; }
        }

        public string NavigateUrl
        {
            get
            {
                object o = ViewState["NavigateUrl"];
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["NavigateUrl"] = value; }
        }

        public void Insert(string text, string url)
        {
            Insert(text, url, "");
        }

        /// <summary>
        /// 加入一个链接, 与前一个链接之间以 separator 隔开
        /// </summary>
        public void Insert(string text, string url, string separator)
        {
            // No separator precedes the first link, and the two-argument Insert adds none; for
            // example, calling Insert(a, u, " | ") twice gives the children link, literal, link.
            if (Controls.Count > 0 && !string.IsNullOrEmpty(separator))
            {
                Controls.Add(new LiteralControl(separator));
            }
            HyperLink link = new HyperLink();
            link.Text = text;
            link.NavigateUrl = url;
            Controls.Add(link);
        }
    }
}
