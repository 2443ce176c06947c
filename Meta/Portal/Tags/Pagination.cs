/*
 * Renders a row of page links wrapped in BeginTag and EndTag: first and previous, then a sliding
 * window of numbered pages, then next and last. Page count, total count and the current page come
 * from the owning Template. The URL format, window size and highlight color come from the tag's
 * own attributes, and each is read once and cached. PageUrlFormat holds a {0} slot for the page
 * number, and links to the first page pass an empty string there instead of 1.
 */
using System;

using Meta.Portal.Channels;
using Meta.Web;
using Meta;


namespace Meta.Portal.Tags
{
    public class Pagination : Tag
    {
        private string pageUrlFormat;
        private string selectedNumberColor;
        /// <summary>
        /// -1 marks a count that has not been read yet.
        /// </summary>
        private int _pageCount = -1;
        private int pageButtonCount = -1;
        private int totalCount = -1;


        public Pagination(string expression)
            : base(expression)
        {
        }

        public Pagination(string att, string par)
            : base(att, par)
        {
        }

        /// <summary>
        /// 总页数。
        /// </summary>
        public int PageCount
        {
            get
            {
                if (_pageCount == -1)
                {
                    string pages = this.Template.Attributes["pagecount"];
                    // A missing pagecount means a single page.
                    _pageCount = string.IsNullOrEmpty(pages) ? 1 : int.Parse(pages);
                }
                return _pageCount;
            }
            set
            {
                _pageCount = value;
            }
        }

        /// <summary>
        /// 当前页。
        /// </summary>
        public int PageIndex
        {
            get
            {
                return this.Template.PageIndex;
            }
        }

        /// <summary>
        /// 格式如http://localhost/default{0}.aspx
        /// </summary>
        public string PageUrlFormat
        {
            get
            {
                if (pageUrlFormat == null)
                {
                    string url = _attributes["pageUrlFormat"];
                    string defaultPath = "";
                    try
                    {
                        // The default format is the channel from the template's channelid: its
                        // path plus its page, with each '.' turned into '{0}.'. For example,
                        // 'news/index.aspx' becomes 'news/index{0}.aspx'. Any failure leaves the
                        // default empty.
                        int channelid = this.Template.Attributes.GetInt("channelid");
                        Channel channel = ChannelManager.GetChannel(channelid);
                        defaultPath = ChannelManager.ChannelPath(channel) + "/" + channel.ChannelPage;
                        defaultPath = defaultPath.Replace(".", "{0}.");
                    }
                    catch 
                    { }

                    pageUrlFormat = string.IsNullOrEmpty(url) ? defaultPath : url;
                    // A relative format is prefixed with the site host path when
                    // PageHelper.AbsoluteUrl is on.
                    if (!Utils.IsAbsoluteUrl(pageUrlFormat)
                         && Channels.PageHelper.AbsoluteUrl)
                    {
                        pageUrlFormat = MContext.Current.HostPath + pageUrlFormat;
                    }
                }

                return pageUrlFormat;
            }
            set
            {
                pageUrlFormat = value;
            }
        }



        /// <summary>
        /// 按钮个数，如果小于总页数，就用这个值作为中间的按钮个数，否则就用总页数作为按钮个数。
        /// </summary>
        public int PageButtonCount
        {
            get
            {
                if (pageButtonCount == -1)
                {
                    string pagebuttonCount = _attributes["pageButtonCount"];
                    // Defaults to 10 buttons when the attribute is missing.
                    pageButtonCount = string.IsNullOrEmpty(pagebuttonCount) ? 10 : int.Parse(pagebuttonCount);
                }
                return pageButtonCount;
            }
            set
            {
                pageButtonCount = value;
            }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalCount
        {
            get
            {
                if (totalCount == -1)
                {

                    string total = this.Template.Attributes["totalCount"];

                    // A missing totalCount reads as 1.
                    totalCount = string.IsNullOrEmpty(total) ? 1 : int.Parse(total);
                }
                return totalCount;
            }
            set
            {
                totalCount = value;
            }
        }

        ///当前页数字颜色、
        public string SelectedNumberColor
        {
            get
            {
                if (selectedNumberColor == null)
                {
                    string color = _attributes["selectedNumberColor"];
                    selectedNumberColor = string.IsNullOrEmpty(color) ? "#ff0000" : color;
                }
                return selectedNumberColor;
            }
            set
            {
                selectedNumberColor = value;
            }
        }



        string htmlText = ""; 
        public override string ToHtmlText()
        {
            // A zero or negative page count renders nothing at all, not even BeginTag.
            if (PageCount < 1) return "";
            
            #region 页码部分。
           
            htmlText += BeginTag;

            int start = 1;
            int end = PageCount > PageButtonCount ? PageButtonCount + 1 : PageCount + 1;
            // end is exclusive. With 20 pages and 10 buttons, half is 6. At page 8, end = 14 and
            // start = 4, giving pages 4 to 13. At page 18, end is capped at 21 and start = 11,
            // giving 11 to 20. At page 6 or lower the window stays 1 to 10.
            int half = PageButtonCount / 2 + 1;
            if (PageIndex > half)
            {
                end = PageIndex + half;
                if (end <= PageButtonCount)
                {
                    end = PageButtonCount + 1;
                }
                if (PageCount < end)
                {
                    end = PageCount + 1;
                }
                start = end - PageButtonCount;
                // start is clamped to 1 when there are fewer pages than buttons.
                start = start < 1 ? 1 : start;
            }
            // {0} and {2} take the opening anchors for first and previous, and {1} the closing
            // tag. On page 1 all three are empty, so the labels render as plain spans.
            string button = @"{0}<span>首页</span>{1}{2}<span>上一页</span>{1}";
            if (PageIndex > 1)
            {
                // Previous from page 2 passes an empty string, matching the page-1 URL.
                htmlText += string.Format(button, "<a href='" + string.Format(PageUrlFormat, "") + "'>", "</a>", "<a href='" + string.Format(PageUrlFormat, PageIndex - 1 == 1 ? "" : (PageIndex - 1).ToString()) + "'>");
            }
            else
            {
                htmlText += string.Format(button, "", "", "");
            }
            for (int i = start; i < end; i++)
            {
                if (i == PageIndex)
                {
                    // The current page links to '#' and is shown in SelectedNumberColor.
                    this.htmlText += "<a href='#'><font color='" + SelectedNumberColor + "'>" + i.ToString() + "</font></a>";
                }
                else if (i == 1)
                {
                    this.htmlText += "<a href='" + string.Format(PageUrlFormat, "") + "'>" + i.ToString() + "</a>";
                }
                else
                {
                    this.htmlText += "<a href='" + string.Format(PageUrlFormat, i) + "'>" + i.ToString() + "</a>";
                }
            }
            button = @"{0}<span>下一页</span>{1}{2}<span>末页</span>{1}";
            // Next and last are links only before the last page; otherwise they are plain spans.
            if (PageIndex < PageCount)
            {
                htmlText += string.Format(button, "<a href='" + string.Format(PageUrlFormat, PageIndex + 1) + "'>", "</a>", "<a href='" + string.Format(PageUrlFormat, PageCount) + "'>");
            }
            else
            {
                htmlText += string.Format(button, "", "", "");
            }
            htmlText += EndTag;  
            #endregion

            return htmlText;
        }

        protected override int GetIndex
        {
            get
            {
                int i = this.Attributes.GetInt("index");
                // A missing or negative index gives 999 here, where the base Tag gives 0.
                if (i <= -1) return 999;
                return i;
            }
        }
       
    }
}
