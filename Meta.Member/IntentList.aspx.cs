/*
 * Lists the intents received by the current user in a paged grid that is built in code. When the s
 * query value is 0 or more, only rows with that flag are shown, and a link leads back to the full
 * list. When s is negative, all rows are shown, and if unprocessed rows exist a link gives their
 * count and points to ?s=0. RowDataBound fills the status column and adds the hover styling.
 */
using System;
using Meta.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI.WebControls;

using Meta.Member;

using Meta.Passport;

namespace Meta.Member
{
    public class IntentList : FormPage
    {
        protected HyperLink viewto;
        protected GridView gridView;
        protected Pagination toPage;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            int s = MContext.GetIntFromQueryString("s");

            if (s < 0)
            {
                NameValueCollection condiation = new NameValueCollection();
                condiation.Add("flag", "0");
                // Only TotalCount is used here: page 1 with size 10000 serves to count the rows
                // with flag 0.
                Meta.Data.ObjectSet set = Interactions.GetDataByOwnerId(Intent.EntityCode, Users.CurrentUser.UserId, condiation, 1, 10000);
                if (set.TotalCount > 0)
                {
                    this.viewto.Text = set.TotalCount + "个订单未处理";
                    this.viewto.NavigateUrl = Request.Path + "?s=0";
                }
                else
                {
                    this.viewto.Text = "";
                }
            }
            else
            {
                this.viewto.Text = "全部订单";
                this.viewto.NavigateUrl = Request.Path;
            }
            this.GridDataBind();
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                Intent n = e.Row.DataItem as Intent;
                // Cell 3 is the status column, the fourth one added in InitGridView, which has no
                // DataField. Flag 1 reads as processed and any other value as unprocessed.
                e.Row.Cells[3].Text = n.Flag == 1 ? "已处理" : "未处理";
            }
        }

        protected void GridDataBind()
        {
            this.InitGridView();
            int s = MContext.GetIntFromQueryString("s");

            Meta.Data.ObjectSet set = null;
            // This mirrors the test in OnLoad: an s of 0 or more filters by that flag value, and a
            // negative s lists everything.
            if (s > -1)
            {
                NameValueCollection condiation = new NameValueCollection();
                condiation.Add("flag", s.ToString());
                set = Interactions.GetDataByOwnerId(Intent.EntityCode, Users.CurrentUser.UserId, condiation, toPage.PageIndex, toPage.PageSize);
            }
            else
            {
                set = Interactions.GetDataByOwnerId(Intent.EntityCode, Users.CurrentUser.UserId, toPage.PageIndex, toPage.PageSize);
            }

            // The pager gets the full match count, not just the number of rows on this page.
            toPage.TotalData = set.TotalCount;
            this.gridView.DataSource = set.List;
            this.gridView.DataBind();
        }

        protected void InitGridView()
        {
            // Columns are cleared and rebuilt on each bind, so they are not added twice on
            // postback.
            this.gridView.AutoGenerateColumns = false;
            this.gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "userid" };
            BoundField f = new BoundField();
            f.ItemStyle.Width = 200;
            f.HeaderText = "名称";
            f.DataField = "subject";
            gridView.Columns.Add(f);

            f = new BoundField();
            f.ItemStyle.Width = 120;
            f.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            f.HeaderText = "时间";
            f.DataField = "createdate";
            gridView.Columns.Add(f);

            f = new BoundField();
            f.HeaderText = "备注";
            f.DataField = "remark";
            gridView.Columns.Add(f);

            f = new BoundField();

            f.HeaderText = "状态";
            gridView.Columns.Add(f);
            f.ItemStyle.Width = 60;

            HyperLinkField h = new HyperLinkField();
            h.ItemStyle.Width = 30;
            h.Text = "查看";
            // Each row's id fills {0}, which links the row to its detail page.
            h.DataNavigateUrlFormatString= this.ResolveUrl("~/space-app-iview.aspx?id={0}");
            h.DataNavigateUrlFields = new string[] { "id" };
            gridView.Columns.Add(h);
        }
    }
}
