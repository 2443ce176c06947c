/*
 * Shows orders in a paged grid that is filtered by order state and a date range, all read from the
 * query string. AttachChildControls checks read permission, finds the controls in the skin, wires
 * their events and, on the first request only, builds the columns and binds the data. Changing the
 * state or clicking search does not rebind in place; it redirects to a new URL carrying the
 * filter, and that request binds again through GridDataBind. RowDataBound rewrites cells by
 * position, so the column order set in InitGridView must match those indexes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Products;

namespace FendeVo.Controls
{
    /// <summary>
    /// 订单管理
    /// </summary>
    public class OrderList: BaseTemplateControl
    {
        private GridView gridView;
        private Pagination toPage;
        private OrderStateDropDownList stateList;
        private string code;
        private DropDownCalendar startDate;
        private DropDownCalendar endDate;
        private Button search;

        public OrderList()
        {
            // The skin file is loaded as the template, and each child control is looked up by its
            // ID inside it.
            this.FileUrl = "skins/orderlist.ascx";
        }

        protected override void AttachChildControls()
        {
            // The order read permission is checked before any control is wired or any data is
            // loaded.
            Meta.Passport.Permissions.AccessCheck(Products.Order.PermissionID, Meta.Web.Security.PermissionAccess.Read);
            gridView = this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Pagination;
            stateList = this.FindControl("stateList") as OrderStateDropDownList;

            search = this.FindControl("search") as Button;
            if (search != null)
            {
                search.Click += new EventHandler(search_Click);
            }

            // The pager's page size comes from the "pagesize" configuration setting.
            toPage.PageSize = Meta.Web.Configuration.GeneralConfig.GetIntFromSettings("pagesize");

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            int nState = MContext.Current.GetIntFromQueryString("state");
            // This is set on every request, so the dropdown always shows the state in the current
            // URL.
            stateList.SelectedValue = nState.ToString();
            // AutoPostBack makes a selection post back at once, which raises the handler that
            // redirects.
            stateList.AutoPostBack = true;
            stateList.SelectedIndexChanged += new EventHandler(stateList_SelectedIndexChanged);


            // Columns and data are built only on a GET. On a postback the handlers redirect to a
            // new GET, and that request does the binding.
            if (!this.Page.IsPostBack)
            {
                this.InitGridView();
                this.GridDataBind();
            }

            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_manageorders"));
        }

      

        void search_Click(object sender, EventArgs e)
        {
            startDate = this.FindControl("startDate") as DropDownCalendar;
            endDate = this.FindControl("endDate") as DropDownCalendar;

            // Dates are written with the "d" short date pattern as sd and ed, which GridDataBind
            // parses back. The state and code go through the manageorders URL format.
            this.Page.Response.Redirect(Urls.FormatUrl("manageorders", stateList.SelectedValue, code) + "&sd=" + startDate.Value.ToString("d") + "&ed=" + endDate.Value.ToString("d"));
        }

        void stateList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the state and code are carried over, so any sd/ed date range is dropped from
            // the new URL.
            MContext.Current.Redirect(
                Urls.FormatUrl("manageorders", stateList.SelectedValue, code));
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                try
                {
                    // Column 0 holds orderId and is padded to ten digits, so 42 becomes
                    // "0000000042". Text that is not numeric stays as it is.
                    e.Row.Cells[0].Text = int.Parse(e.Row.Cells[0].Text).ToString("0000000000");
                }
                catch { }

                try
                {
                    // Column 7 holds the state value, which is used as a resource key to get
                    // display text. If that fails, the raw value stays.
                    e.Row.Cells[7].Text = MContext.GetString(e.Row.Cells[7].Text);
                }
                catch { }

                try
                {
                    // Column 8 holds userId and is replaced with the user name. Any exception,
                    // from parsing or from using the lookup result, leaves the id shown.
                    e.Row.Cells[8].Text = Meta.Passport.Users.GetUser(int.Parse(e.Row.Cells[8].Text)).UserName;
                }
                catch { }
            }
        }


        protected void GridDataBind()
        {
            int state = MContext.Current.GetIntFromQueryString("state");
            // A missing or unparsable sd or ed becomes DateTime.MinValue.
            DateTime sd = Meta.Web.Utils.ToDateTime(this.Page.Request["sd"], DateTime.MinValue);
            DateTime ed = Meta.Web.Utils.ToDateTime(this.Page.Request["ed"], DateTime.MinValue);
            // The page index and page size come from the pager, so only one page of orders is
            // fetched.
            Meta.Web.Common.ObjectSet bos = Orders.GetOrders((Products.OrderState)state, -1, sd, ed, toPage.PageIndex, toPage.PageSize);
            // The total count lets the pager work out how many pages there are.
            toPage.TotalData = bos.TotalCount;
           
            // bos.List must really be a List<object>; any other type throws InvalidCastException
            // here.
            gridView.DataSource = (List<object>)bos.List;
            gridView.DataBind();


        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // The columns are cleared so that the ones defined below are the only ones, and their
            // positions match the indexes used in RowDataBound.
            gridView.Columns.Clear();

            gridView.DataKeyNames = new string[] { "orderId" };
            BoundField c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_id"); ;
            c.ItemStyle.Width = 80;
            c.DataField = "orderId";
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_code");
            c.ItemStyle.Width = 100;
            c.DataField = "number";
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_productcode");
            c.DataField = "productcode";
            c.ItemStyle.Width = 100;
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_name");
            c.DataField = "productname";
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_price");
            c.DataField = "price";
            c.ItemStyle.Width = 60;
            c.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_quantity");
            c.DataField = "quantity";
            c.ItemStyle.Width = 60;
            c.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_dateline");
            c.DataField = "createdate";
            c.ItemStyle.Width = 160;
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_state");
            c.DataField = "state";
            c.ItemStyle.Width = 100;
            gridView.Columns.Add(c);

            c = new BoundField();
            c.HeaderText = MContext.GetString("cpt_user");
            c.DataField = "userId";
            c.ItemStyle.Width = 100;
            gridView.Columns.Add(c);

            HyperLinkField vDelete = new HyperLinkField();
            vDelete.DataNavigateUrlFields = new string[] { "orderId" ,};
            // The orderview URL is the format string, and each row's orderId fills its
            // placeholder.
            vDelete.DataNavigateUrlFormatString = Urls.GetUrl("orderview");
            vDelete.ItemStyle.Width = 60;
            vDelete.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            vDelete.Text = MContext.GetString("cmd_view");
            gridView.Columns.Add(vDelete);
        }
    }
}
