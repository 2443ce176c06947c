using System;
using System.Web;

namespace Meta.Portal.Tags
{
#if OLDER_COPY // PageItem and CurrentPage are built from DataList.cs and CurrentPage.cs
    public class PageItem
    {
        private string index;
        private string url;

        public string PageIndex
        {
            get { return index; }
            set { index = value; }
        }

        public string PageUrl
        {
            get
            {
                if (url == null)
                    return "#";
                return url;
            }
            set { url = value; }
        }
    }

    public class CurrentPage
    {
        private System.Collections.Generic.List<PageItem> items = new System.Collections.Generic.List<PageItem>();

        public int PageCount { get; set; }

        public int CurrentIndex { get; set; }

        public int Total { get; set; }

        public string Nextpage { get; set; }

        public string Prepage { get; set; }

        public string Firstpage { get; set; }

        public string Lastpage { get; set; }

        public System.Collections.Generic.List<PageItem> Pages
        {
            get { return items; }
            set { items = value; }
        }
    }

#endif
    public class Pager : Tag
    {
        private string pageUrlFormat;
        private string selectedNumberColor;
        private string format;
        private int _pageCount = -1;

        private int pageButtonCount = -1;

        private int totalCount = -1;

        public Pager(string expression) : base(expression)
        {
        }

        public Pager(string att, string par) : base(att, par)
        {
        }

        protected override int GetIndex
        {
            get
            {
                int index = this.Attributes.GetInt("index");
                return index <= -1 ? 999 : index;
            }
        }

        private int PageCount
        {
            get
            {
                if (_pageCount == -1)
                {
                    string pageCount = Template.Attributes["pagecount"];
                    _pageCount = string.IsNullOrEmpty(pageCount) ? 1 : int.Parse(pageCount);
                }
                return _pageCount;
            }
        }

        private int PageIndex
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
                            pageUrlFormat = pageUrlFormat.Replace(".", "{0}.");
                        }
                        catch
                        {
                        }

                        #endregion
                    }
                    else
                    {
                        string pageurl = this._attributes["pageUrlFormat"];
                        string channelpageurl = "";
                        try
                        {
                            int channelid = Template.Attributes.GetInt("channelid");
                            Meta.Portal.Channels.Channel channel = Meta.Portal.Channels.ChannelManager.GetChannel(channelid);
                            channelpageurl = Meta.Portal.Channels.ChannelManager.ChannelPath(channel) + "/" + channel.ChannelPage;
                            channelpageurl = channelpageurl.Replace(".", "{0}.");
                        }
                        catch
                        {
                        }
                        pageUrlFormat = string.IsNullOrEmpty(pageurl) ? channelpageurl : pageurl;
                    }

                    if (!Meta.Web.Utils.IsAbsoluteUrl(pageUrlFormat) && Meta.Portal.Channels.PageHelper.AbsoluteUrl)
                        pageUrlFormat = Meta.MContext.Current.HostPath + pageUrlFormat;
                }
                return pageUrlFormat;
            }
        }

        public int PageButtonCount
        {
            get
            {
                if (pageButtonCount == -1)
                {
                    string pc = this._attributes["pageButtonCount"];
                    pageButtonCount = !string.IsNullOrEmpty(pc) ? int.Parse(pc) : 10;
                }
                return pageButtonCount;
            }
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
        }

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
        }

        public string Pages
        {
            get
            {
                if (this.format == null)
                    format = _attributes["Pages"];
                return format == null ? "" : format;
            }
        }

        public override string ToHtmlText()
        {
            if (PageCount < 2)
                return "";

            int beginbutton = 1;
            int endbutton = (PageCount > PageButtonCount) ? PageButtonCount + 1 : PageCount + 1;
            int m = PageButtonCount/2 + 1;
            if (PageIndex > m)
            {
                endbutton = PageIndex + m;
                if (endbutton <= PageButtonCount)
                {
                    endbutton = PageButtonCount + 1;
                }
                if (PageCount < endbutton)
                {
                    endbutton = PageCount + 1;
                }
                beginbutton = endbutton - PageButtonCount;
                beginbutton = beginbutton < 1 ? 1 : beginbutton;
            }
            CurrentPage cur = new CurrentPage();
            cur.PageCount = PageCount;
            cur.CurrentIndex = PageIndex;
            cur.Total = TotalCount;
            for (int i = beginbutton; i < endbutton; i++)
            {
                PageItem item = new PageItem();
                if (i == PageIndex)
                {
                    item.PageIndex = "<font color='" + SelectedNumberColor + "'>" + i.ToString() + "</font>";
                    item.PageUrl = "#";
                }
                else
                {
                    item.PageIndex = i.ToString();
                    if (i == 1)
                        item.PageUrl = string.Format(PageUrlFormat, "");
                    else
                        item.PageUrl = string.Format(PageUrlFormat, i);
                }
                cur.Pages.Add(item);
            }
            if (PageIndex > 1)
            {
                cur.Firstpage = string.Format(PageUrlFormat, "");
            }
            if (PageIndex < PageCount)
            {
                cur.Lastpage = string.Format(PageUrlFormat, (PageCount));
            }
            if (PageIndex < PageCount)
            {
                cur.Nextpage = string.Format(PageUrlFormat, (PageIndex + 1));
            }
            else
                cur.Nextpage = cur.Lastpage;
            if (PageIndex > 1)
            {
                cur.Prepage = string.Format(PageUrlFormat, (PageIndex - 1 == 1 ? "" : (PageIndex - 1).ToString()));
            }
            else
                cur.Prepage = cur.Firstpage;
            string html = "";
            if (PageIndex > 1)
            {
                html = Meta.Formatting.TypeFormatting.Format(cur, BeginTag);
            }
            for (int i = 0; i < cur.Pages.Count; i++)
            {
                PageItem item = cur.Pages[i];
                string fs = Pages;
                html += Meta.Formatting.TypeFormatting.Format(item, fs);
            }
            if (PageIndex < PageCount)
            {
                html += Meta.Formatting.TypeFormatting.Format(cur, EndTag);
            }
            return html;
        }
    }
}
