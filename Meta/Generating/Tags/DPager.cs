/*
 * Renders page-number navigation for a page count and current page supplied by the caller.
 * RenderContents picks a window of at most pageButtonCount numbers around the current page. It
 * fills a CurrentPage with first, last, previous and next URLs and one PageItem per number, then
 * formats them through the Describe, BeginTag, Pages and EndTag templates. The page properties
 * must be set before rendering; with one page or fewer, only htmlbegin and htmlend are written.
 */
using Meta.Formatting;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 回调内容的分页: 与 Pager 的格式相同(Describe、BeginTag、Pages、EndTag), 页数与页码由调用者给出,
    /// 页地址为 string.Format(PageUrlFormat, 页码)
    /// </summary>
    public class DPager : Tag
    {
        /// <summary>
        /// Must contain {0} where the page number goes, for example 'list.aspx?p={0}'.
        /// </summary>
        private string pageUrlFormat = "{0}";
        private int pageIndex = 1;
        private int pageCount = 1;
        private int totalCount;

        public DPager(string att, string par) : base(att, par) { }

        public string PageUrlFormat
        {
            get { return pageUrlFormat; }
            set { pageUrlFormat = value; }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; }
        }

        private string Url(int page)
        {
            return string.Format(pageUrlFormat, page);
        }

        public override string RenderContents()
        {
            string html = this.Attributes["htmlbegin"];
            if (pageCount > 1)
            {
                int buttons = Attributes.GetInt("pageButtonCount", 10);
                // Example: 10 buttons, page 8 of 12: first is 8-5=3, and 3+10 exceeds 12, so first
                // becomes 12-10+1=3 and last is 12. For page 2 of 50, first is -3, clamped to 1,
                // and last is 10.
                int first = pageIndex - buttons / 2;
                // The end clamp runs before the start clamp, so with fewer pages than buttons the
                // window still starts at page 1.
                if (first + buttons > pageCount) first = pageCount - buttons + 1;
                if (first < 1) first = 1;
                int last = System.Math.Min(first + buttons - 1, pageCount);
                string color = Attributes["selectedNumberColor"];
                CurrentPage page = new CurrentPage();
                page.PageCount = pageCount;
                page.CurrentIndex = pageIndex;
                page.Total = totalCount;
                for (int i = first; i <= last; i++)
                {
                    PageItem item = new PageItem();
                    // The current number is wrapped in a coloured font tag, red unless
                    // selectedNumberColor is set, and its link does nothing.
                    item.PageIndex = i == pageIndex ? "<font color='" + (string.IsNullOrEmpty(color) ? "#ff0000" : color) + "'>" + i + "</font>" : i.ToString();
                    item.PageUrl = i == pageIndex ? "javascript:void(0);" : Url(i);
                    page.Pages.Add(item);
                }
                page.Firstpage = Url(1);
                page.Lastpage = Url(pageCount);
                // Previous and next are clamped to the first and last page.
                page.Prepage = Url(pageIndex > 1 ? pageIndex - 1 : 1);
                page.Nextpage = Url(pageIndex < pageCount ? pageIndex + 1 : pageCount);
                html += TypeFormatting.Format(page, Attributes["Describe"]);
                // BeginTag is formatted only when a page comes before the current one, and EndTag
                // only when one comes after.
                if (pageIndex > 1) html += TypeFormatting.Format(page, BeginTag);
                foreach (PageItem item in page.Pages)
                {
                    html += TypeFormatting.Format(item, Attributes["Pages"]);
                }
                if (pageIndex < pageCount) html += TypeFormatting.Format(page, EndTag);
            }
            // Missing htmlbegin or htmlend attributes concatenate as empty text.
            return html + this.Attributes["htmlend"];
        }
    }
}
