/*
 * Lists the payment entries from PaymentConfig in a GridView and lets an administrator delete one.
 * AttachChildControls checks access, wires the grid's row events and binds the grid on the first
 * request. GridDataBind rebuilds the columns through InitGridView and then binds the current
 * items. A delete link posts back to gridView_RowCommand, which finds the row's id through
 * DataKeys, removes the matching item, saves the config and rebinds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Contents;

namespace Meta.Web.UI
{
    /// <summary>
    /// 支付控件
    /// </summary>
    public class AdminPay : BaseTemplateControl
    {
        /// <summary>
        /// Resolved by ID in AttachChildControls; the handlers and both binding methods assume it
        /// was found there.
        /// </summary>
        private GridView gridView;
        /// <summary>
        /// 构造方法
        /// </summary>
        public AdminPay()
        {
            FileUrl = UIUtils.ResolveControlUrl("adminpay.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9002, 2);

            gridView = FindControl("gridView") as GridView;
            

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            // The empty RowDeleting handler must stay attached: a ButtonField whose command name
            // is delete (compared without case) makes GridView raise RowDeleting, and GridView
            // throws if that event is unhandled while no data source control is set.
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            // Binds only on the first request; after a postback command, gridView_RowCommand
            // rebinds the grid.
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }

            SiteMap.AddNode(GetLang("payment"));
        }
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
        }
        private void btCreate_Click(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.GetUrl("payeditor"));
        }
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField, CommandArgument holds the clicked row's index, which picks that
            // row's id from DataKeys.
            int n = int.Parse(e.CommandArgument.ToString());
            string code = gridView.DataKeys[n].Value.ToString();
            switch (e.CommandName)
            {
                case "delete":
                    PaymentConfig pc = PaymentConfig.GetConfig();
                    // Removes only the first item whose ID equals the key ignoring case; leaving
                    // the loop right after Remove stops the foreach from going on over a
                    // collection that has just changed.
                    foreach (Payment item in pc.Items)
                    {
                        if (item.ID.ToLower() == code.ToLower())
                        {
                            pc.Items.Remove(item);
                            break;
                        }
                    }
                    // Saves even when no item matched, writing the config back unchanged.
                    ConfigManager.SaveConfig(pc);
                    break;
            }
            // Rebinds after every command so the grid shows the saved list.
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
            }
        }

        /// <summary>
        /// GridView数据绑定
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = PaymentConfig.GetConfig().Items;
            gridView.DataBind();
        }

        /// <summary>
        /// 初始化GridView
        /// </summary>
        protected void InitGridView()
        {
            // Columns are cleared and rebuilt on every bind, so repeated calls add no duplicate
            // columns; DataKeyNames must name id because gridView_RowCommand reads the key from
            // it.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "id" };

            BoundField bf = new BoundField();
            bf.HtmlEncode = false;
            bf.DataField = "name";
            bf.ItemStyle.Width = 120;
            bf.HeaderText = GetLang("name");
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("type");
            bf.DataField = "type";
            bf.ItemStyle.Width = 260;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("description");
            bf.DataField = "comment";
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);

            HyperLinkField hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "id" };
            // {0} becomes the row's id, so the alter link carries that id as n.
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("Payeditor") + "?n={0}";
            hlf.Text = GetLang("alter");
            hlf.ItemStyle.Width = 30;
            hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hlf);

            hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "id" };
            // The "configeditor" URL ends in "name={0}", so the "id" field names the payment.
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("configeditor") + "&t=pay&ret=adminpay";
            hlf.Text =GetLang("config");
            hlf.ItemStyle.Width = 30;
            hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hlf);

            // The command name delete ties this link both to the switch case in
            // gridView_RowCommand and to the RowDeleting event that needs the empty handler.
            ButtonField buf = new ButtonField();
            buf.Text = GetLang("delete");
            buf.CommandName = "delete";
            buf.ButtonType = ButtonType.Link;
            buf.ItemStyle.Width = 30;
            buf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(buf);
        }
    }
}
