namespace FendeVo.Controls
{
    using System.Drawing;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Paging : WebControl
    {
        private int _pageCount;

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
            if (this.PageCount > 1)
            {
                int num = 1;
                int num2 = (this.PageCount > this.PageButtonCount) ? (this.PageButtonCount + 1) : (this.PageCount + 1);
                int num3 = (this.PageButtonCount / 2) + 1;
                if (this.PageIndex > num3)
                {
                    num2 = this.PageIndex + num3;
                    if (num2 <= this.PageButtonCount)
                    {
                        num2 = this.PageButtonCount + 1;
                    }
                    if (this.PageCount < num2)
                    {
                        num2 = this.PageCount + 1;
                    }
                    num = num2 - this.PageButtonCount;
                    num = (num < 1) ? 1 : num;
                }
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
                for (int i = num; i < num2; i++)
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

        private System.Web.UI.Control GetImage(string url, int toPage)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            HtmlImage child = new HtmlImage();
            child.Src = this.ResolveUrl(url);
            if ((toPage > 0) && (toPage <= this.PageCount))
            {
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

        private int GetPageIndex()
        {
            if (this.DesignMode)
            {
                return 2;
            }
            object obj2 = this.ViewState["PageIndex"];
            int num = (obj2 == null) ? 1 : ((int) obj2);
            try
            {
                string str = this.Context.Request["p"];
                num = (str == null) || (str == string.Empty) ? num : int.Parse(str);
            }
            catch
            {
                num = 1;
            }
            return num;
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
                object obj2 = this.ViewState["FirstPageText"];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["LastPageText "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["NextPageText "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["PreviousPageText "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["FirstPageImageUrl "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["LastPageImageUrl  "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["NextPageImageUrl  "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["PreviousPageImageUrl  "];
                if (obj2 != null)
                {
                    return (string) obj2;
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
                object obj2 = this.ViewState["PageButtonCount "];
                if (obj2 != null)
                {
                    return (int) obj2;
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
                object obj2 = this.ViewState["PageSize"];
                int num = (obj2 == null) ? 10 : ((int) obj2);
                if (num >= 1)
                {
                    return num;
                }
                return 10;
            }
            set
            {
                this.ViewState["PageSize"] = value;
                this._pageCount = ((this.TotalData - 1) / this.PageSize) + 1;
            }
        }

        public System.Drawing.Color SelectedNumberColor
        {
            get
            {
                object obj2 = this.ViewState["SelectedNumberColor"];
                if (obj2 != null)
                {
                    return (System.Drawing.Color) obj2;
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
                object obj2 = this.ViewState["TotalData"];
                if (obj2 != null)
                {
                    return (int) obj2;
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
                object obj2 = this.ViewState["UrlScriptFormat"];
                if (obj2 != null)
                {
                    return (string) obj2;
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
