/*
 * Admin page that lists Intent records in a grid, filtered by the flag value taken from the "s"
 * query string. A link switches between the full list and the unhandled-only view. OnLoad checks
 * read access, hooks the row handler, sets up that link and then calls GridDataBind. GridDataBind
 * rebuilds the columns through InitGridView and fetches one page through
 * Interactions.GetDataByOwnerId, using the Pagination control's index and size. The row handler
 * then fills the status column from each Intent's Flag.
 */
using System;
using System.Data;
using System.Web; 
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Contents;
using Meta.Passport;
using Meta.Member;
using Meta.Web.UI;
using Meta.Member.Controls;
using System.Collections.Specialized;

namespace Meta.Member
{
    public class AdminIntentList : FormPage
    {
        protected HyperLink viewto;

        protected GridView gridView;
        protected Pagination toPage;
 
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Permissions.AccessCheck(2001, (int)ActionType.Read);

            // Subscribed before GridDataBind runs so the handler sees every row bound in this
            // request; binding first would leave the status cells blank.
            gridView.RowDataBound += gridView_RowDataBound;
            
            int state = MContext.GetIntFromQueryString("s");

            // A negative s means the full list is shown, so the link offers a jump to the
            // unhandled records (flag 0) with their count, or is hidden when there are none.
            if (state < 0)
            {
                NameValueCollection property = new NameValueCollection();
                property.Add("flag", "0");

                // Page 1 with a size of 10000 is requested only to read TotalCount; the returned
                // rows are not used.
                ObjectSet result = Interactions.GetDataByOwnerId(Intent.EntityCode,-1, property, 1, 10000);
           
                if (result.TotalCount > 0)
                {
                    viewto.Text = result.TotalCount + "个订单未处理";
                    viewto.NavigateUrl = Request.Path + "?s=0";
                }
                else
                {
                    viewto.Text = "";
                    viewto.Visible = false;
                }
            }
            else
            {
                // With a filter active, the link goes back to the bare path, which drops the s
                // parameter.
                viewto.Text = "全部订单";
                viewto.NavigateUrl = Request.Path;
            }  

            GridDataBind();

            Meta.Web.UI.SiteMap.AddNode("会员中心");
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                Intent model = e.Row.DataItem as Intent;
                // Cell 3 is the fourth column built by InitGridView, the status column that has no
                // DataField; a Flag of 1 shows as handled and any other value as unhandled.
                e.Row.Cells[3].Text = model.Flag == 1 ? "已处理" : "未处理";
            } 
        }

        /// <summary>
        /// An s of 0 or more becomes the flag filter, otherwise all records are fetched; the total
        /// is handed to the pager so it can work out its page links.
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();

            int state = MContext.GetIntFromQueryString("s");
            ObjectSet result = null;
            if (state > -1)
            {
                NameValueCollection property = new NameValueCollection();
                property.Add("flag", state.ToString()); 

                result = Interactions.GetDataByOwnerId(Intent.EntityCode,-1, property, toPage.PageIndex, toPage.PageSize);
          
            }
            else
            {
                result = Interactions.GetDataByOwnerId(Intent.EntityCode,-1, toPage.PageIndex, toPage.PageSize);
         
            }
            toPage.TotalData = result.TotalCount;

            this.gridView.DataSource = result.List;
            gridView.DataBind();
        }

        /// <summary>
        /// Clears and rebuilds the columns on every call, so repeated binds don't stack duplicate
        /// columns; the order here fixes the cell indexes the row handler relies on.
        /// </summary>
        protected void InitGridView()
        {
            this.gridView.AutoGenerateColumns = false;
            this.gridView.Columns.Clear();

            this.gridView.DataKeyNames = new string[] { "userid" };

            BoundField column;
            column = new BoundField();
            column.ItemStyle.Width = 200;
            column.HeaderText = "名称";
            column.DataField = "subject";
            this.gridView.Columns.Add(column);

            column = new BoundField();
            column.ItemStyle.Width = 120;
            column.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            column.HeaderText = "时间";
            column.DataField = "createdate";
            this.gridView.Columns.Add(column);

            column = new BoundField();
            column.HeaderText = "备注";
            column.DataField = "remark";
            this.gridView.Columns.Add(column);

            column = new BoundField();
            column.HeaderText = "状态";
            this.gridView.Columns.Add(column);
            column.ItemStyle.Width = 60;

            HyperLinkField link = new HyperLinkField();
            link.ItemStyle.Width = 30;
            link.Text = "查看";
            // The record's id fills {0}: an id of 42 gives adminiview.aspx?id=42.
            link.DataNavigateUrlFormatString = "adminiview.aspx?id={0}";
            link.DataNavigateUrlFields = new string[] { "id" };
            this.gridView.Columns.Add(link);
        }
    }
}
