/*
 * Renders a pager inside a div that shows the total count and, when there are at least two pages,
 * first, previous, numbered, next and last entries. The current page is read from the "page" query
 * value each time it is needed, while PageSize and TotalData are kept in view state. A list
 * control must set TotalData before rendering for the counts to be right. Enabled entries link to
 * the current raw address with "page" changed, and disabled ones render as plain spans.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 分页条: 当前页由地址参数 "page" 给出 (从 1 起), 列表控件读 PageIndex/PageSize 取数据后
    /// 设 TotalData; 输出首页, 上一页, 页码, 下一页, 尾页链接, 链接保留当前地址的其它参数
    /// </summary>
    public class Pagination : WebControl
    {
        private const string PageKey = "page";

        public int PageSize
        {
            get
            {
                object o = ViewState["PageSize"];
                // An unset page size defaults to 20.
                return o == null ? 20 : (int)o;
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }

        /// <summary>
        /// 当前页, 从 1 起
        /// </summary>
        public int PageIndex
        {
            get
            {
                int index = TypeParse.ToInt(Page.Request.QueryString[PageKey], 1);
                // Values below 1, such as "0" or "-3", become page 1.
                return index < 1 ? 1 : index;
            }
        }

        /// <summary>
        /// 数据总条数
        /// </summary>
        public int TotalData
        {
            get
            {
                object o = ViewState["TotalData"];
                return o == null ? 0 : (int)o;
            }
            set
            {
                ViewState["TotalData"] = value;
            }
        }

        private int PageCount
        {
            // Ceiling division, e.g. TotalData 45 and PageSize 20 give (45 + 19) / 20 = 3 pages.
            // TotalData 0 gives 0 pages, and a page size of zero or less gives 1.
            get { return PageSize > 0 ? (TotalData + PageSize - 1) / PageSize : 1; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int count = PageCount;
            int index = PageIndex;
            writer.Write(ResourceLoader.GetString("Total") + " " + TotalData + " ");
            // With 0 or 1 page, only the total is written.
            if (count <= 1) return;
            RenderLink(writer, ResourceLoader.GetString("First"), 1, index > 1);
            RenderLink(writer, ResourceLoader.GetString("Previous"), index - 1, index > 1);
            // 最多显示当前页前后各 5 个页码
            int from = Math.Max(1, index - 5);
            int to = Math.Min(count, index + 5);
            // The window is clamped to the page range, e.g. page 3 of 20 shows 1 to 8 and page 18
            // shows 13 to 20.
            for (int i = from; i <= to; i++)
            {
                // The current page renders as a span, not a link.
                RenderLink(writer, i.ToString(), i, i != index);
            }
            RenderLink(writer, ResourceLoader.GetString("Next"), index + 1, index < count);
            RenderLink(writer, ResourceLoader.GetString("Last"), count, index < count);
        }

        private void RenderLink(HtmlTextWriter writer, string text, int page, bool enabled)
        {
            if (enabled)
            {
                // AddAttribute must come before RenderBeginTag so the href lands on this anchor.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, PageUrl(page));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
            }
            else
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
            }
            writer.Write(HttpUtility.HtmlEncode(text));
            writer.RenderEndTag();
            writer.Write(" ");
        }

        /// <summary>
        /// 浏览器所见的地址 (改写前) 换上页码
        /// </summary>
        private string PageUrl(int page)
        {
            // RawUrl is the address as requested, before any rewriting, so links match what the
            // browser shows.
            string url = Page.Request.RawUrl;
            int q = url.IndexOf('?');
            UrlParams ps = new UrlParams(q < 0 ? "" : url.Substring(q + 1));
            ps.Add(PageKey, page.ToString());
            // The path before '?' is kept and the rebuilt query is appended. An address with no
            // query gets '?' plus the page pair.
            return (q < 0 ? url : url.Substring(0, q)) + "?" + ps.QueryString;
        }
    }
}
