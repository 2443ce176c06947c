/*
 * Admin control that lists score types from the Scoreset configuration in a GridView. It offers
 * create, edit, ratio and delete actions; delete removes an entry by name and saves the config.
 * AttachChildControls finds the template's controls, wires their handlers, binds the grid on first
 * load and adds a site map node. Every bind rebuilds all columns in code before setting the data
 * source, so the columns come from InitGridView, not from adminscore.ascx.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

using Meta.Contents;
using Meta.Controls;
using Meta.Passport;

namespace Meta.Web.UI
{
    /// <summary>
    /// 积分管理
    /// </summary>
    [MView("adminscore.ascx")]
    public class AdminScore : BaseTemplateControl
    {
        #region Fields

        /// <summary>
        /// These three are looked up by ID in AttachChildControls, not declared in the template's
        /// code-behind.
        /// </summary>
        private GridView gridView;

        private Button btCreate;

        //积分比例设置
        private Button rate;

        #endregion

        public AdminScore()
        {
            FileUrl = UIUtils.ResolveControlUrl("adminscore.ascx");
        }

        protected override void AttachChildControls()
        {
            // The Global/Business access check comes before any control lookup or binding.
            Permissions.AccessCheck(ConstIds.Global, OID.Business);

            gridView = this.FindControl("gridView") as GridView;
            btCreate = this.FindControl("create") as Button;
            rate = this.FindControl("rate") as Button;

            // gridView is used without a null check, so the template must contain a GridView with
            // ID gridView. The create and rate buttons are optional and wired only when found.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);

            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);

            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            if (rate != null) rate.Click += new EventHandler(rate_Click);

            // The grid binds only on first load. On postbacks it comes from ViewState until a row
            // command rebinds it.
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }

            SiteMap.AddNode(GetLang("score", "setting"));
        }

        void rate_Click(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.GetUrl("adminscoreratio"));
        }

        /// <summary>
        /// The delete button's command name makes GridView also raise RowDeleting, and GridView
        /// throws if that event has no handler. This empty one only prevents that; the removal
        /// itself happens in gridView_RowCommand.
        /// </summary>
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {

        }

        #region Event Handlers
        void btCreate_Click(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.GetUrl("scoreeditor"));
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField, CommandArgument is the row index. The index picks the row's data
            // key, which is its name.
            int index = int.Parse(e.CommandArgument.ToString());

            string name = gridView.DataKeys[index].Value.ToString();

            switch (e.CommandName)
            {
                // Removes the first item whose Name matches case-insensitively, so "Gold" deletes
                // "gold". The break leaves the foreach before the changed collection is iterated
                // again. The config is saved even when nothing matched.
                case "delete":
                    var config = Scoreset.GetConfig();
                    foreach (var item in config.Items)
                    {
                        if (item.Name.ToLower() == name.ToLower())
                        {
                            config.Items.Remove(item);
                            break;
                        }
                    }
                    ConfigManager.SaveConfig(config);
                    break;
            }

            // Rebinds after every command, so the grid shows the saved config.
            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get the hover class swap; header and footer rows are left alone.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
            }
        }
        #endregion

        #region GridView Setup
        protected void GridDataBind()
        {
            InitGridView();

            gridView.DataSource = Scoreset.GetConfig().Items;

            gridView.DataBind();
        }

        /// <summary>
        /// Clearing Columns first keeps repeated binds from piling up duplicate columns. The order
        /// is name, unit, initial, exchange, rate, an edit link and a delete link.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;

            gridView.Columns.Clear();

            // The name key is what gridView_RowCommand reads back, so it must match Name on the
            // items for delete to work.
            gridView.DataKeyNames = new string[] { "name" };

            BoundField field = new BoundField();
            field.HtmlEncode = false;
            field.DataField = "name";
            field.HeaderText = GetLang("name");

            gridView.Columns.Add(field);

            //计量单位
            field = new BoundField();
            field.HeaderText = GetLang("unit");
            field.DataField = "Unit";
            field.ItemStyle.Width = 60;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            //初始分数
            field = new BoundField();
            field.HeaderText = GetLang("base", "score");
            field.DataField = "Initial";
            field.ItemStyle.Width = 60;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            //兑换
            field = new BoundField();
            field.HeaderText = "兑换";
            field.DataField = "exchange";
            field.ItemStyle.Width = 60;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            //比例
            field = new BoundField();
            field.HeaderText = GetLang("rate");
            field.DataField = "Rate";
            field.ItemStyle.Width = 60;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            HyperLinkField field3 = new HyperLinkField();
            field3.DataNavigateUrlFields = new string[] { "name" };
            // The edit link opens scoreeditor with the score's name as n, e.g. ?n=gold.
            field3.DataNavigateUrlFormatString = Urls.GetUrl("scoreeditor") + "?n={0}";
            field3.Text = GetLang("alter");
            field3.ItemStyle.Width = 30;
            field3.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field3);

            ButtonField field2 = new ButtonField();
            field2.Text = GetLang("delete");
            // GridView matches the Delete command name case-insensitively, which is why lowercase
            // "delete" still raises RowDeleting.
            field2.CommandName = "delete";
            field2.ButtonType = ButtonType.Link;
            field2.ItemStyle.Width = 30;
            field2.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field2);
        }
        #endregion
    }
}
