/*
 * Renders a numbered pager: a previous link, a sliding window of page-number links and a next
 * link, wrapped in the tag's begin and end markup. Page count, total count and the URL pattern
 * come from the template's attributes; window size and highlight colour come from the tag's own
 * attributes. Each value is read once and kept in a field, with -1 or null meaning not yet read.
 * Page 1 always links to the pattern filled with an empty string, and every other page puts its
 * number before the URL's dot.
 */
using System;

namespace Meta.Portal.Tags
{
    public class BodyPagination : Tag
    {
        private string htmlText = "";
        private string pageUrlFormat;
        private string selectedNumberColor;
        /// <summary>
        /// A value of -1 means not yet read. A missing pagecount attribute yields 1, and with one
        /// page ToHtmlText renders nothing.
        /// </summary>
        private int _pageCount = -1;

        private int pageButtonCount = -1;

        private int totalCount = -1;

        public BodyPagination(string expression)
            : base(expression)
        {
        }

        public BodyPagination(string att, string par)
            : base(att, par)
        {
        }

        public int PageCount
        {
            get
            {
                if (_pageCount == -1)
                {
                    string pageCount = Template.Attributes["pagecount"];
                    // int.Parse throws on a non-numeric attribute value, so a malformed pagecount
                    // stops rendering.
                    _pageCount = string.IsNullOrEmpty(pageCount) ? 1 : int.Parse(pageCount);
                }
                return _pageCount;
            }
            set { _pageCount = value; }
        }

        public int PageIndex
        {
            get { return Template.PageIndex; }
        }

        public string PageUrlFormat
        {
            get
            {
                if (pageUrlFormat == null)
                {
                    pageUrlFormat = Template.Attributes["__pageurl"];
                    if (!string.IsNullOrEmpty(pageUrlFormat))
                    {
                        #region

                        try
                        {
                            // Each dot becomes {0}. so that the page number lands before it:
                            // page.aspx becomes page{0}.aspx, page 3 links to page3.aspx and page
                            // 1 to page.aspx. A URL with several dots gets {0} before each one.
                            pageUrlFormat = pageUrlFormat.Replace(".", "{0}.");
                        }
                        catch
                        {
                        }

                        #endregion
                    }
                    // When PageHelper.AbsoluteUrl is on, a relative pattern is prefixed with the
                    // current host path.
                    if (!Meta.Web.Utils.IsAbsoluteUrl(pageUrlFormat) && Meta.Portal.Channels.PageHelper.AbsoluteUrl)
                        pageUrlFormat = Meta.MContext.Current.HostPath + pageUrlFormat;
                }
                return pageUrlFormat;
            }
            set { pageUrlFormat = value; }
        }

        public int PageButtonCount
        {
            get
            {
                if (pageButtonCount == -1)
                {
                    string pc = this._attributes["pageButtonCount"];
                    // Window width defaults to 10 buttons when the tag gives no pageButtonCount.
                    pageButtonCount = !string.IsNullOrEmpty(pc) ? int.Parse(pc) : 10;
                }
                return pageButtonCount;
            }
            set { pageButtonCount = value; }
        }

        public int TotalCount
        {
            get
            {
                if (totalCount == -1)
                {
                    string total = Template.Attributes["totalCount"];
                    totalCount = string.IsNullOrEmpty(total) ? 1 : int.Parse(total);
                }
                return totalCount;
            }
            set { totalCount = value; }
        }

        public string SelectedNumberColor
        {
            get
            {
                if (selectedNumberColor == null)
                {
                    string color = _attributes["selectedNumberColor"];
                    // Current-page highlight defaults to #ff0000 when no selectedNumberColor is
                    // given.
                    selectedNumberColor = string.IsNullOrEmpty(color) ? "#ff0000" : color;
                }
                return selectedNumberColor;
            }
            set { selectedNumberColor = value; }
        }

        public override string ToHtmlText()
        {
            // Fewer than two pages renders nothing at all, not even the begin and end markup.
            if (PageCount < 2)
                return "";
            htmlText += BeginTag;

            int beginbutton = 1;
            // Buttons run over the half-open range from beginbutton up to but not including
            // endbutton. With 10 buttons and 25 pages, page 3 shows 1 to 10. Since m is 6, later
            // pages are centred: page 12 gives endbutton 18 and buttons 8 to 17.
            int endbutton = (PageCount > PageButtonCount) ? PageButtonCount + 1 : PageCount + 1;
            int m = PageButtonCount/2 + 1;
            if (PageIndex > m)
            {
                endbutton = PageIndex + m;
                if (endbutton <= PageButtonCount)
                {
                    endbutton = PageButtonCount + 1;
                }
                // Near the end the window is clamped to the last page and shifted back: page 24 of
                // 25 gives endbutton 26 and buttons 16 to 25.
                if (PageCount < endbutton)
                {
                    endbutton = PageCount + 1;
                }
                beginbutton = endbutton - PageButtonCount;
                // Clamped to 1 so the window never starts below the first page.
                beginbutton = beginbutton < 1 ? 1 : beginbutton;
            }

            // {0} and {1} wrap the previous-page label in a link; on the first page both are
            // empty, so the label shows as plain text.
            string pageTag = "{0}<span>上一页</span>{1}";
            if (PageIndex > 1)
            {
                // Stepping back to page 1 substitutes an empty string so the link matches the
                // page-1 URL used in the number list.
                htmlText += string.Format(pageTag,
                                          "<a href='" +
                                          string.Format(PageUrlFormat, (PageIndex - 1 == 1 ? "" : (PageIndex - 1).ToString()))
                                          + "'>", "</a>");
            }
            else
                htmlText += string.Format(pageTag, "", "");

            for (int i = beginbutton; i < endbutton; i++)
            {
                if (i == PageIndex)
                {
                    // The current page links to # and is coloured with SelectedNumberColor rather
                    // than pointing at its own URL.
                    htmlText += "<a href='#'><font color='" + SelectedNumberColor + "'>" + i.ToString() + "</font></a>";
                }
                else if (i == 1)
                    htmlText += "<a href='" + string.Format(PageUrlFormat, "") + "'>" + i.ToString() + "</a>";
                else
                    htmlText += "<a href='" + string.Format(PageUrlFormat, i) + "'>" + i.ToString() + "</a>";
            }

            pageTag = "{0}<span>下一页</span>{1}";
            // On the last page the next label is written without a link.
            if (PageIndex < PageCount)
            {
                htmlText += string.Format(pageTag, "<a href='" + string.Format(PageUrlFormat, (PageIndex + 1)) + "'>", "</a>");
            }
            else
                htmlText += string.Format(pageTag, "", "");

            htmlText += EndTag;
            return htmlText;
        }

        protected override int GetIndex
        {
            get
            {
                int index = this.Attributes.GetInt("index");
                // An index of -1 or below becomes 999.
                return index <= -1 ? 999 : index;
            }
        }
    }
}
