/*
 * Lists the signed-in user's score records in a paged grid, filtered by score action and
 * optionally by a date range. The filters travel in the query string. search_Click turns the
 * selected type and dates into t, sd and ed and redirects to the same path, and GridDataBind reads
 * them back on the next request before calling Scores.GetScoreRecords. Columns are rebuilt on
 * every bind, and row binding replaces the action name in the third column with a localized label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC.Controls
{
	public class ScoreList : BaseTemplateControl
	{
		private GridView gridView;
		private Pagination toPage;
		private Button search;
        CheckBox getdate;
        DropDownList stype;
        DropDownCalendar begindate, enddate;

		public ScoreList()
		{
            this.FileUrl = "skins/ucenter/scoreList.ascx";
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Set in OnInit, which runs before AttachChildControls is reached.
            this.Page.Session["___location"] = "积分";
        }

		protected override void AttachChildControls()
		{
			this.gridView = this.FindControl("gridView") as GridView;
			this.toPage = this.FindControl("toPage") as Pagination;
			this.search = this.FindControl("search") as Button;
            this.stype = this.FindControl("stype") as DropDownList;
            this.begindate = this.FindControl("begindate") as DropDownCalendar;
            this.enddate = this.FindControl("enddate") as DropDownCalendar;
            this.getdate = this.FindControl("getdate") as CheckBox;


			this.toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
			this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
			// The search button is optional in the skin; without it the grid still binds with
			// whatever filters the query string holds.
			if(this.search!=null)
			{
				this.search.Click += new EventHandler(search_Click);
			}
            
			GridDataBind();
		}

		private void search_Click(object sender,EventArgs e)
		{
            string purl = this.Page.Request.Url.AbsolutePath;
            // Example: a selected type value of 2 gives "?t=2"; with the date box checked,
            // "&sd=…&ed=…" is appended, with each date in the current culture's short date pattern
            // "d".
            string qstring = string.Format("?t={0}", stype.SelectedValue);
            if(this.getdate.Checked==true)
            {
                qstring = string.Format("{0}&sd={1}&ed={2}", qstring, this.begindate.Value.ToString("d"), this.enddate.Value.ToString("d"));
            }

            // The redirect turns the postback into a plain request, so the filter lives only in
            // the URL that GridDataBind reads.
            this.Page.Response.Redirect(purl + qstring);
        }

		private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
				e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cells[2] is the ScoreAction column, the third one added in InitGridView, so
                // reordering the columns there breaks this mapping. The bound text is the enum
                // member's name, which is why it is compared with each member's ToString(). Any
                // name not listed gets the fallback label.
                string type = e.Row.Cells[2].Text;
                if (type == ScoreAction.Trade.ToString())
                {
                    e.Row.Cells[2].Text = "交易";
                }
                else if (type == ScoreAction.Comment.ToString())
                {
                    e.Row.Cells[2].Text = "评论";
                }
                else if (type == ScoreAction.Download.ToString())
                {
                    e.Row.Cells[2].Text = "下载";
                }
                else if (type == ScoreAction.Exchange.ToString())
                {
                    e.Row.Cells[2].Text = "兑换";
                }
                else if (type == ScoreAction.Publish.ToString())
                {
                    e.Row.Cells[2].Text = "发表";
                }
                else if (type == ScoreAction.Vote.ToString())
                {
                    e.Row.Cells[2].Text = "投票";
                }
                else
                {
                    e.Row.Cells[2].Text = "其他";
                }
			}
		}

		protected void GridDataBind()
		{
			InitGridView();
            Meta.Web.CurrentContext context = MContext.Current;
            // t is cast to ScoreAction without a range check, so whatever integer the URL carries
            // reaches GetScoreRecords.
            int t=context.GetIntFromQueryString("t");
            // A missing or unparsable sd or ed becomes DateTime.MinValue, and GetScoreRecords
            // receives that value as is.
            DateTime sDate = Utils.ToDateTime(this.Page.Request["sd"], DateTime.MinValue);
            DateTime eDate = Utils.ToDateTime(this.Page.Request["ed"], DateTime.MinValue);
            
			ObjectSet os = Scores.GetScoreRecords(context.User.UserId,(ScoreAction)t,sDate,eDate,this.toPage.PageIndex, this.toPage.PageSize);
			this.toPage.TotalData = os.TotalCount;
			this.gridView.DataSource = (List<object>)os.List;
			this.gridView.DataBind();                     
           
		}

		protected void InitGridView()
		{
			this.gridView.AutoGenerateColumns = false;
			this.gridView.Columns.Clear();
			// userid is the same for every row of this user's list, and nothing in this control
			// reads DataKeys.
			this.gridView.DataKeyNames=new string[]{"userid"};


            { //recordDate
                BoundField field = new BoundField();
                field.HeaderText = "时间";
                field.DataField = "recordDate";
                field.ItemStyle.Width = 150;
                field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                this.gridView.Columns.Add(field);
            }

            {//ScoreCardName
                BoundField field = new BoundField();
                field.HeaderText = "积分名称";
                field.DataField = "Name";
                field.ItemStyle.Width = 120;
                this.gridView.Columns.Add(field);
            }

            {//ScoreAction
                BoundField field = new BoundField();
                field.HeaderText = "积分类型";
                field.DataField = "ScoreAction";
                field.ItemStyle.Width = 80;
                this.gridView.Columns.Add(field);
            }

            {//ScoreValue
                BoundField field = new BoundField();
                field.HeaderText = "分值";
                field.DataField = "ScoreValue";
                field.ItemStyle.Width = 60;
                field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                this.gridView.Columns.Add(field);
            }

            {//Comment
                BoundField field = new BoundField();
                field.HeaderText = "说明";
                field.DataField = "Comment";
                this.gridView.Columns.Add(field);
            }
		}
	}
}
