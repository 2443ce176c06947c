/*
 * Renders a vote's results as a table: CreateChildControls reads the vote named by the voteid
 * query value and adds one row per option with its text, a bar image sized to its share followed
 * by its count, and the rounded percentage. The image and the sizes are ViewState-backed
 * properties that return their defaults until set.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.Votes
{
    [
       ToolboxData("<{0}:VoteView runat=server></{0}:VoteView>")
       ]
    public class VoteView : WebControl
    {
        /// <summary>
        /// Makes the control's outer tag a table, so the rows added in CreateChildControls render
        /// directly inside it.
        /// </summary>
        protected override HtmlTextWriterTag  TagKey 
        {
            get { return HtmlTextWriterTag.Table;}
        }
        public string ImageUrl
        {
            get
            {
                object o = ViewState["ImageUrl"];
                if (o != null) return (string)o;
                return "";
            }
            set
            {
                ViewState["ImageUrl"] = value;
            }

        }
        public int ImageHeight
        {
            get
            {
                object o = ViewState["ImageHeight"];
                if (o != null) return (int)o;
                return 6;
            }
            set
            {
                ViewState["ImageHeight"] = value;
            }
        }
        /// <summary>
        /// Bar pixels per percentage point; with the default 1 a 40% option gets a 40 px bar.
        /// </summary>
        public int UnitLength
        {
            get
            {
                object o = ViewState["UnitLength"];
                if (o != null) return (int)o;
                return 1;
            }
            set
            {
                ViewState["UnitLength"] = value;
            }
        }
        public int TitleWidth
        {
            get
            {
                object o = ViewState["TitleWidth"];
                if (o != null) return (int)o;
                return 160;
            }
            set
            {
                ViewState["TitleWidth"] = value;
            }
        }
        public int PercentWidth
        {
            get
            {
                object o = ViewState["PercentWidth"];
                if (o != null) return (int)o;
                return 60;
            }
            set
            {
                ViewState["PercentWidth"] = value;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            this.Attributes.Add("cellpadding", "0px");
            this.Attributes.Add("cellspacing", "0px");
            base.AddAttributesToRender(writer);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            int voteid = Meta.MContext.Current.GetIntFromQueryString("voteid");

            Vote v = VoteAccess.GetVote(voteid);

            if (v != null)
            {
                int totalvote = v.TotalVote;
                // Guards the division below: with no ballots the divisor becomes 1 instead of 0.
                if (totalvote==0)
                {
                    totalvote = 1;
                }
                // Contents and Results are read at the same index, so Results needs at least as
                // many entries as Contents.
                for (int i = 0; i < v.Contents.Length; i++)
                {
                    //创建行
                    TableRow rowcontent = new TableRow();
                    //选项 标题
                    TableCell cellt = new TableCell();
                    cellt.Text = v.Contents[i];
                    cellt.Width = this.TitleWidth;
                    rowcontent.Cells.Add(cellt);
                    //创建单元格
                    cellt = new TableCell();
                    //增加图片
                    Image image = new Image();
                    image.ImageUrl = this.ImageUrl;
                    decimal vot =Convert.ToDecimal( v.Results[i]);
                    // For example 3 of 12 ballots gives per = 3 / 12 * 100 = 25, shown as "25%"
                    // with a 25 px bar at the default unit length.
                    decimal per = vot / Convert.ToDecimal( totalvote) * 100;
                    // Math.Round on a decimal rounds halves to even, so 12.5 becomes "12" and 13.5
                    // becomes "14".
                    string percent = Math.Round(per).ToString();
                    if (percent.Length > 5)
                    {
                        percent = percent.Substring(0, 5);
                    }
                    percent +="%";
                    // The cast truncates the unrounded product: 12.5% at unit length 2 gives 25
                    // px, 33.3% at 1 gives 33 px.
                    image.Width =(int)(this.UnitLength * per);
                    image.Height=this.ImageHeight;
                    image.Style.Add(HtmlTextWriterStyle.MarginRight, "3px");
                    cellt.Controls.Add(image);
                    Literal ltPercent = new Literal();
                    // The number after the bar is the raw vote count; the percentage goes to the
                    // third cell.
                    ltPercent.Text = v.Results[i].ToString();
                    cellt.Controls.Add(ltPercent);
                    rowcontent.Cells.Add(cellt);
                    
                    cellt = new TableCell();
                    cellt.Width = PercentWidth;
                    cellt.Text = percent;
                    cellt.HorizontalAlign = HorizontalAlign.Right;
                    rowcontent.Cells.Add(cellt);
                    this.Controls.Add(rowcontent);
                }
            }
        }
    }
}
