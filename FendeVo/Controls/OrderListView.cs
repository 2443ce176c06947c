/*
 * Order list for the signed-in user, built from a template that must contain a GridView
 * "gridView", a Literal "info" and a Pagination "toPage". When child controls are attached, the
 * grid's columns are rebuilt in code and the user's orders are fetched. The state and date-range
 * filters come from the request, and the pager's index and size choose the page. A row handler
 * then reformats the order-number and state cells, whose positions depend on the column order set
 * in InitGridView.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Portal;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;

using Meta.Portal.Channels;
using FendeVo.Products;
using Meta.Portal.Tags;
using Pagination = Meta.Controls.Pagination;

namespace FendeVo.Controls
{
    /// <summary>
    /// 订单列表视图
    /// </summary>
    public class OrderListView : BaseTemplateControl
    {
        private GridView gridView;
        private Pagination toPage;

        private Literal info;

        protected override void AttachChildControls()
        {
            if (!MContext.Current.IsAuthenticated)
                Messages.ShowDialog("你还没有登录!", true);

            // Each lookup yields null when the template lacks that id or type, and the later calls
            // on these fields would then throw.
            gridView = FindControl("gridView") as GridView;
            info = FindControl("info") as Literal;
            toPage = FindControl("toPage") as Pagination;

            // The handler is attached before GridDataBind so that the formatting applies to the
            // rows bound there.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            GridDataBind();
        }

        /// <summary>
        /// Format string for each row's view link, with {0} replaced by the order id. It is empty
        /// by default.
        /// </summary>
        public string ViewUrl
        {
            get
            {
                Object o = ViewState["ViewUrl"];
                if (o != null)
                    return (string)o;
                return "";
            }
            set
            {
                ViewState["ViewUrl"] = value;
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                //格式化订单
                try
                {
                    // Pads the order id to ten digits, so 42 becomes "0000000042". Text that does
                    // not parse as an int is left as it was.
                    e.Row.Cells[0].Text = int.Parse(e.Row.Cells[0].Text).ToString("0000000000");
                }
                catch { }

                //格式化状态 
                try
                {
                    // Cell 5 is the state column. Its raw text is used as a key for a localized
                    // string, and a failing lookup leaves the text unchanged.
                    e.Row.Cells[5].Text = MContext.GetString(e.Row.Cells[5].Text);
                }
                catch { }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();

            // The value of "s" is cast to OrderState as is, so its numbers must match that enum's
            // values.
            int oState = MContext.Current.GetIntFromQueryString("s");

            // Start and end dates come from "sd" and "ed", with DateTime.MinValue given as the
            // fallback.
            DateTime sd = Utils.ToDateTime(Page.Request["sd"], DateTime.MinValue);
            DateTime ed = Utils.ToDateTime(Page.Request["ed"], DateTime.MinValue);

            ObjectSet os = Orders.GetOrders((OrderState)oState, Meta.MContext.Current.User.UserId, sd, ed, toPage.PageIndex, toPage.PageSize);

            // The total covers the whole query, not just this page, so the pager can work out the
            // page count.
            toPage.TotalData = os.TotalCount;

            // When there are no orders, the grid stays unbound, the pager is hidden and a notice
            // is written into the literal.
            if (os.List.Count == 0)
            {
                info.Text = "<h3 style='margin:20px'>很抱歉，没有找到对应的订单</h3>";
                toPage.Visible = false;
                return;
            }


            gridView.DataSource = os.List;
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Cleared first so that calling this again does not add a second set of columns.
            gridView.Columns.Clear();
            // orderId becomes the data key of each row.
            gridView.DataKeyNames = new string[] { "orderId" };

            BoundField bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_code");
            bfield.ItemStyle.Width = new Unit(80);
            bfield.DataField = "orderId";
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_name");
            bfield.DataField = "productname";
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_price");
            bfield.DataField = "price";
            bfield.ItemStyle.Width = new Unit(60);
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_quantity");
            bfield.DataField = "quantity";
            bfield.ItemStyle.Width = new Unit(60);
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            // Order-date column; its header is fixed text rather than a MContext.GetString lookup
            // like the other headers.
            bfield = new BoundField();
            bfield.HeaderText = "下订日期";
            bfield.DataField = "createdate";
            bfield.ItemStyle.Width = new Unit(160);
            gridView.Columns.Add(bfield);

            // This is the sixth column (index 5), which gridView_RowDataBound localizes. Adding or
            // moving columns before it shifts that index, as it does for the order-number column
            // at index 0.
            bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_state");
            bfield.DataField = "state";
            bfield.ItemStyle.Width = new Unit(100);
            gridView.Columns.Add(bfield);

            HyperLinkField vfield = new HyperLinkField();
            vfield.DataNavigateUrlFields = new string[] { "orderId" };
            vfield.DataNavigateUrlFormatString = ViewUrl;
            vfield.ItemStyle.Width = new Unit(60);
            vfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            vfield.Text = MContext.GetString("cmd_view");
            gridView.Columns.Add(vfield);

        }
    }
}
