/*
 * Builds a pager as child controls, laid out as first/previous links, a sliding window of numbered
 * links, then next/last links. Each control is a label or image whose onclick runs UrlScriptFormat
 * with the target page number. PageCount is derived from TotalData and PageSize. PageIndex comes
 * from the "p" request value or from view state. Most settings live in view state, so they survive
 * postbacks. The controls are rebuilt in CreateChildControls, and Render forces that to happen
 * before output.
 */
namespace FendeVo.Controls
{
    using System.Drawing;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Paging : WebControl
    {
        private int _pageCount;

        /// <summary>
        /// The child list and its view state are cleared before rebuilding, so repeated creation
        /// never duplicates page links.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            this.ClearChildViewState();
            this.CreateControlHierarchy();
            this.TrackViewState();
            this.ChildControlsCreated = true;
        }

        protected virtual void CreateControlHierarchy()
        {
            // A single page shows no pager at all. This includes TotalData 0, since PageCount
            // comes out as 1.
            if (this.PageCount > 1)
            {
                int firstPage = 1;
                // The exclusive upper bound of the numbered window; with 30 pages and 10 buttons
                // it starts at 11, covering 1 to 10.
                int endPage = (this.PageCount > this.PageButtonCount) ? (this.PageButtonCount + 1) : (this.PageCount + 1);
                int halfButtons = (this.PageButtonCount / 2) + 1;
                // Once the current page passes the middle, the window slides to keep it roughly
                // centred. Example: 10 buttons, 30 pages, PageIndex 12. Half is 6, endPage becomes
                // 18, and firstPage 8, so pages 8 to 17 are shown.
                if (this.PageIndex > halfButtons)
                {
                    endPage = this.PageIndex + halfButtons;
                    if (endPage <= this.PageButtonCount)
                    {
                        endPage = this.PageButtonCount + 1;
                    }
                    // Near the end the window is clamped to the last page. For PageIndex 28,
                    // endPage 34 becomes 31 and firstPage 21, so pages 21 to 30 are shown.
                    if (this.PageCount < endPage)
                    {
                        endPage = this.PageCount + 1;
                    }
                    firstPage = endPage - this.PageButtonCount;
                    // Guards against a start below page 1 when PageCount is smaller than
                    // PageButtonCount.
                    firstPage = (firstPage < 1) ? 1 : firstPage;
                }
                // First and previous controls appear only when there is an earlier page. Each one
                // is added only if its image URL or text is non-empty, so both an image and a text
                // link can appear.
                if (this.PageIndex > 1)
                {
                    if (!string.IsNullOrEmpty(this.FirstPageImageUrl))
                    {
                        this.Controls.Add(this.GetImage(this.FirstPageImageUrl, 1));
                    }
                    if (!string.IsNullOrEmpty(this.FirstPageText))
                    {
                        this.Controls.Add(this.GetLabel(this.FirstPageText, 1));
                    }
                    if (!string.IsNullOrEmpty(this.PreviousPageImageUrl))
                    {
                        this.Controls.Add(this.GetImage(this.PreviousPageImageUrl, this.PageIndex - 1));
                    }
                    if (!string.IsNullOrEmpty(this.PreviousPageText))
                    {
                        this.Controls.Add(this.GetLabel(this.PreviousPageText, this.PageIndex - 1));
                    }
                }
                // Each number label is coloured with SelectedNumberColor when it matches PageIndex
                // (see GetLabel).
                for (int i = firstPage; i < endPage; i++)
                {
                    this.Controls.Add(this.GetLabel(i.ToString(), i));
                }
                if (this.PageIndex < this.PageCount)
                {
                    if (!string.IsNullOrEmpty(this.NextPageImageUrl))
                    {
                        this.Controls.Add(this.GetImage(this.NextPageImageUrl, this.PageIndex + 1));
                    }
                    if (!string.IsNullOrEmpty(this.NextPageText))
                    {
                        this.Controls.Add(this.GetLabel(this.NextPageText, this.PageIndex + 1));
                    }
                    if (!string.IsNullOrEmpty(this.LastPageImageUrl))
                    {
                        this.Controls.Add(this.GetImage(this.LastPageImageUrl, this.PageCount));
                    }
                    if (!string.IsNullOrEmpty(this.LastPageText))
                    {
                        this.Controls.Add(this.GetLabel(this.LastPageText, this.PageCount));
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an empty URL, but every caller checks for emptiness before calling, so
        /// null is never added.
        /// </summary>
        private System.Web.UI.Control GetImage(string url, int toPage)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            HtmlImage child = new HtmlImage();
            child.Src = this.ResolveUrl(url);
            // Targets outside 1..PageCount get no click handler, but they are still rendered.
            if ((toPage > 0) && (toPage <= this.PageCount))
            {
                // UrlScriptFormat receives the page number at {0}. With the default empty format,
                // the onclick attribute is empty.
                child.Attributes.Add("onclick", string.Format(this.UrlScriptFormat, toPage));
            }
            child.Style.Add(HtmlTextWriterStyle.Cursor, "hand");
            return child;
        }

        private System.Web.UI.Control GetLabel(string text, int toPage)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            Label child = new Label();
            // Color.Empty disables highlighting; the default is red.
            if ((toPage == this.PageIndex) && (this.SelectedNumberColor != System.Drawing.Color.Empty))
            {
                child.ForeColor = this.SelectedNumberColor;
            }
            child.Text = text;
            if ((toPage > 0) && (toPage <= this.PageCount))
            {
                child.Attributes.Add("onclick", string.Format(this.UrlScriptFormat, toPage));
            }
            child.Style.Add(HtmlTextWriterStyle.Cursor, "hand");
            return child;
        }

        /// <summary>
        /// A non-empty "p" request value overrides any PageIndex stored in view state. A value that
        /// int.Parse rejects falls back to 1. The value is not clamped to PageCount.
        /// </summary>
        private int GetPageIndex()
        {
            if (this.DesignMode)
            {
                // A fixed page 2 lets the designer show both the previous and the next controls.
                return 2;
            }
            object saved = this.ViewState["PageIndex"];
            int pageIndex = (saved == null) ? 1 : ((int) saved);
            try
            {
                string requested = this.Context.Request["p"];
                pageIndex = (requested == null) || (requested == string.Empty) ? pageIndex : int.Parse(requested);
            }
            catch
            {
                pageIndex = 1;
            }
            return pageIndex;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.EnsureChildControls();
            base.Render(writer);
        }

        public string FirstPageText
        {
            get
            {
                object saved = this.ViewState["FirstPageText"];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "首页";
            }
            set
            {
                this.ViewState["FirstPageText"] = value;
            }
        }

        public string LastPageText
        {
            get
            {
                // The view state key here includes a trailing space, and the getter and setter
                // must use the identical string to reach the same entry.
                object saved = this.ViewState["LastPageText "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "末页";
            }
            set
            {
                this.ViewState["LastPageText "] = value;
            }
        }

        public string NextPageText
        {
            get
            {
                object saved = this.ViewState["NextPageText "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "下一页";
            }
            set
            {
                this.ViewState["NextPageText "] = value;
            }
        }

        public string PreviousPageText
        {
            get
            {
                object saved = this.ViewState["PreviousPageText "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "上一页";
            }
            set
            {
                this.ViewState["PreviousPageText "] = value;
            }
        }

        public string FirstPageImageUrl
        {
            get
            {
                object saved = this.ViewState["FirstPageImageUrl "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["FirstPageImageUrl "] = value;
            }
        }

        public string LastPageImageUrl
        {
            get
            {
                object saved = this.ViewState["LastPageImageUrl  "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["LastPageImageUrl  "] = value;
            }
        }

        public string NextPageImageUrl
        {
            get
            {
                object saved = this.ViewState["NextPageImageUrl  "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["NextPageImageUrl  "] = value;
            }
        }

        public string PreviousPageImageUrl
        {
            get
            {
                object saved = this.ViewState["PreviousPageImageUrl  "];
                if (saved != null)
                {
                    return (string) saved;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["PreviousPageImageUrl  "] = value;
            }
        }

        public virtual int PageButtonCount
        {
            get
            {
                object saved = this.ViewState["PageButtonCount "];
                if (saved != null)
                {
                    return (int) saved;
                }
                return 10;
            }
            set
            {
                this.ViewState["PageButtonCount "] = value;
            }
        }

        public virtual int PageCount
        {
            get
            {
                // Integer ceiling division: 25 items at 10 per page gives 24/10+1 = 3. Zero items
                // gives (-1)/10+1 = 1, because division truncates toward zero.
                return ((this.TotalData - 1) / this.PageSize) + 1;
            }
        }

        public virtual int PageIndex
        {
            get
            {
                return this.GetPageIndex();
            }
            set
            {
                this.ViewState["PageIndex"] = value;
            }
        }

        public virtual int PageSize
        {
            get
            {
                object saved = this.ViewState["PageSize"];
                // A stored size below 1 is ignored and 10 is used, so PageCount never divides by
                // zero.
                int pageSize = (saved == null) ? 10 : ((int) saved);
                if (pageSize >= 1)
                {
                    return pageSize;
                }
                return 10;
            }
            set
            {
                this.ViewState["PageSize"] = value;
                // The field is recomputed through the PageSize getter, so a stored size below 1
                // counts as 10.
                this._pageCount = ((this.TotalData - 1) / this.PageSize) + 1;
            }
        }

        public System.Drawing.Color SelectedNumberColor
        {
            get
            {
                object saved = this.ViewState["SelectedNumberColor"];
                if (saved != null)
                {
                    return (System.Drawing.Color) saved;
                }
                return System.Drawing.Color.Red;
            }
            set
            {
                this.ViewState["SelectedNumberColor"] = value;
            }
        }

        public virtual int TotalData
        {
            get
            {
                object saved = this.ViewState["TotalData"];
                if (saved != null)
                {
                    return (int) saved;
                }
                return 0;
            }
            set
            {
                this.ViewState["TotalData"] = value;
                this._pageCount = ((value - 1) / this.PageSize) + 1;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        public string UrlScriptFormat
        {
            get
            {
                object saved = this.ViewState["UrlScriptFormat"];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "";
            }
            set
            {
                this.ViewState["UrlScriptFormat"] = value;
            }
        }
    }
}
