/*
 * Renders the results of the vote named by the "id" query string as a table. Each option gets one
 * row with three cells: the option text, a bar image followed by the raw count, and a
 * right-aligned percentage. The bar width is the option's share of the total in percent multiplied
 * by UnitLength. Layout settings are kept in ViewState and fall back to fixed defaults when unset.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.UI;


namespace Meta.Plugin
{
    [ToolboxData("<{0}:VoteView runat=server></{0}:VoteView>")]
    public class VoteView : WebControl
    {
        #region 属性
        /// <summary>
        /// Rows are added straight to Controls, so the control itself has to render as the table
        /// element that holds them.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Table;
            }
        }

        public string ImageUrl
        {
            get
            {
                object value = this.ViewState["ImageUrl"];
                if (value != null)
                {
                    return (string)value;
                }
                return "";
            }
            set
            {
                this.ViewState["ImageUrl"] = value;
            }
        }

        public int ImageHeight
        {
            get
            {
                object value = this.ViewState["ImageHeight"];
                if (value != null)
                {
                    return (int)value;
                }
                return 6;
            }
            set
            {
                this.ViewState["ImageHeight"] = value;
            }
        }

        /// <summary>
        /// Pixels of bar width per percentage point. At the default of 1, an option with every vote
        /// gets a 100-pixel bar.
        /// </summary>
        public int UnitLength
        {
            get
            {
                object value = this.ViewState["UnitLength"];
                if (value != null)
                {
                    return (int)value;
                }
                return 1;
            }
            set
            {
                this.ViewState["UnitLength"] = value;
            }
        }

        public int TitleWidth
        {
            get
            {
                object value = this.ViewState["TitleWidth"];
                if (value != null)
                {
                    return (int)value;
                }
                return 160;
            }
            set
            {
                this.ViewState["TitleWidth"] = value;
            }
        }

        public int PercentWidth
        {
            get
            {
                object value = this.ViewState["PercentWidth"];
                if (value != null)
                {
                    return (int)value;
                }
                return 60;
            }
            set
            {
                this.ViewState["PercentWidth"] = value;
            }
        }
        #endregion

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // No padding or spacing around cells, so bars in adjacent rows line up exactly.
            Attributes.Add("cellpadding", "0px");
            Attributes.Add("cellspacing", "0px");
            base.AddAttributesToRender(writer);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            int id = MContext.GetIntFromQueryString("id");
            Vote vote = VoteAccess.GetVote(id);
            if (vote != null)
            {
                int total = vote.TotalVote;
                // A vote with no votes uses 1 as the divisor, so there is no division by zero and
                // every option shows 0%.
                if(total==0)
                    total=1;
                // Result is indexed by the same i as Option, so it needs at least as many entries
                // as Option.
                for (int i = 0; i < vote.Option.Length; i++)
                {
                    string content = vote.Option[i];
                    TableRow row = new TableRow();
                    TableCell cell = new TableCell();
                    cell.Text = content;
                    cell.Width = TitleWidth;
                    row.Cells.Add(cell);
                    cell = new TableCell();

                    Image img =new Image();
                    img.ImageUrl=ImageUrl;
                    
                    decimal t=Convert.ToDecimal(vote.Result[i]);
                    // Example: 3 votes out of 8 gives p = 3 / 8 * 100 = 37.5.
                    decimal p=t/Convert.ToDecimal(total)*100m;
                    
                    // Math.Round on a decimal rounds halves to even, so 37.5 becomes "38" and 36.5
                    // becomes "36".
                    string percent=Math.Round(p).ToString();

                    if(percent.Length>5)
                        percent=percent.Substring(0,5);
                    percent+="%";
                    
                    // The width uses the unrounded p and truncates when cast. With 37.5 and
                    // UnitLength 1 the bar is 37 pixels, while the label shows 38%.
                    img.Width = (int)(this.UnitLength * p);
                    img.Height = ImageHeight;
                    img.Style.Add(HtmlTextWriterStyle.MarginRight, "3px");
                    
                    cell.Controls.Add(img);
                    
                    Literal value = new Literal();
                    // The raw count of votes for the option follows the bar in the same cell.
                    value.Text = vote.Result[i].ToString();
                    cell.Controls.Add(value);

                    row.Cells.Add(cell);
                    cell = new TableCell();
                    cell.Width = this.PercentWidth;
                    cell.Text = percent;
                    cell.HorizontalAlign = HorizontalAlign.Right;
                    row.Cells.Add(cell);


                    this.Controls.Add(row);
                }
            }
        }
    }
}
