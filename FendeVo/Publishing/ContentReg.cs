/*
 * Manages the content types registered in ContentConfiguration.Current. The grid lists its Items,
 * each row can be switched between enabled and disabled or deleted, and a create button leads to
 * the regmodule page. Every change edits the shared configuration object in place and calls Save,
 * and then the grid is rebuilt and rebound from Items. AttachChildControls checks the ChannelAdmin
 * permission and binds on every request, so row events resolve ids through the DataKeys of the
 * current list.
 */
using System;

using Meta.Portal;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Web.Common;
using System.Reflection;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
using Meta.Portal.Channels;
using RalviLor;
using Meta.UI.User;
using Meta.Web.Security;
using Meta.Passport;
using System.IO.Compression;

namespace FendeVo.Publishing
{
        /// <summary>
    /// 内容注册
    /// </summary>
    public class ContentReg : BaseTemplateControl
    {
        private GridView gridView;
        private Button btCreate;
        public ContentReg()
        {
            this.FileUrl = "skins/ContentReg.ascx";
        }
        protected override void AttachChildControls()
        {

            Validator.Check(PermissionAccess.Admin, ConsolePermissions.ChannelAdmin);
            gridView = this.FindControl("gridView") as GridView;
            btCreate = this.FindControl("btCreate") as Button;
            // The "delete" command name makes GridView raise RowDeleting, where the removal
            // happens; for that command, RowCommand only rebinds.
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            btCreate.Click += new EventHandler(btCreate_Click);
            this.GridDataBind();
            SiteMap.AddNode(MContext.GetString("title_" + PageHeader.CurrentPageTitle)); 
        }

        /// <summary>
        /// The "edit" ButtonField command also raises GridView.RowEditing, and GridView throws if
        /// that event has no handler. The handler is therefore needed even though it is empty; the
        /// enable toggle itself is done in gridView_RowCommand.
        /// </summary>
        void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {

        }
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 4 holds the enable flag as rendered text ("True" or "False"). It is
                // replaced with the current state, 禁用 (disabled) or 启用 (enabled), and the toggle
                // button in cell 5 gets the opposite action. For example, a disabled type shows 禁用
                // with a 启用 button.
                string status = e.Row.Cells[4].Text;
                LinkButton btn = e.Row.Cells[5].Controls[0] as LinkButton;
                if (status.ToLower() == "false")
                {
                    e.Row.Cells[4].Text = "禁用";
                    btn.Text = "启用";
                }
                else
                {
                    e.Row.Cells[4].Text = "启用";
                    btn.Text = "禁用";
                }
                btn = e.Row.Cells[6].Controls[0] as LinkButton;
                // Adds a browser confirm to the delete button; a false return from onclick stops
                // the postback.
                if (btn.Text == MContext.GetString("cmd_delete"))
                    btn.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
            }
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            string url = Urls.FormatUrl("regmodule", 0);
            Context.Response.Redirect(url);
        }
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // CommandArgument is the row index, and DataKeys turn it into the content type's id.
            int index = int.Parse(e.CommandArgument.ToString());
            int regId = int.Parse(gridView.DataKeys[index].Value.ToString());
            if (e.CommandName == "edit")
            {
                FendeVo.Configuration.ContentType module = FendeVo.Configuration.ContentConfiguration.Current.Get(regId);

                // Flips Enable on the shared configuration entry. Save then persists the whole
                // configuration, not just this entry.
                if (module.Enable)
                {
                    module.Enable = false;
                }
                else
                {
                    module.Enable = true;
                }
                FendeVo.Configuration.ContentConfiguration.Current.Save();
            }
            GridDataBind();

        }
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // Finds the configured item by id, removes it from Items and saves. A failure goes
                // to the error page with the exception, and GridDataBind follows the try block.
                int infomodelId = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                FendeVo.Configuration.ContentType module = FendeVo.Configuration.ContentConfiguration.Current.Get(infomodelId);
                FendeVo.Configuration.ContentConfiguration.Current.Items.Remove(module);
                FendeVo.Configuration.ContentConfiguration.Current.Save();
            }
            catch (Exception ex) { Messages.RedirectErrorPage(ex); }
            GridDataBind();
        }
        protected void GridDataBind()
        {
            this.InitGridView();
            gridView.DataSource = FendeVo.Configuration.ContentConfiguration.Current.Items;
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            // gridView_RowDataBound relies on this column order: cell 4 is enable, cell 5 is the
            // toggle button and cell 6 is delete.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // DataKeys hold each item's id for both RowCommand and RowDeleting.
            gridView.DataKeyNames = new string[] { "id"};

            BoundField bndField = new BoundField();
            bndField.HeaderText = MContext.GetString("cpt_ID");
            bndField.DataField = "id";
            bndField.ItemStyle.Width = 60;
            gridView.Columns.Add(bndField);
            bndField = new BoundField();
            bndField.HeaderText = MContext.GetString("cpt_code");
            bndField.DataField = "code";
            bndField.ItemStyle.Width = 120;
            gridView.Columns.Add(bndField);
            bndField = new BoundField();
            bndField.HeaderText = MContext.GetString("cpt_name");
            bndField.DataField = "name";
            bndField.ItemStyle.Width = 160;
            gridView.Columns.Add(bndField);
            bndField = new BoundField();
            bndField.HeaderText = "Assembly";
            bndField.DataField = "Assembly";
            gridView.Columns.Add(bndField);
            bndField = new BoundField();
            bndField.HeaderText = MContext.GetString("cpt_state");
            bndField.DataField = "enable";          
            gridView.Columns.Add(bndField);
            ButtonField btn = new ButtonField();
            btn.ButtonType = ButtonType.Link;
            btn.CommandName = "edit";
            btn.Text = MContext.GetString("cmd_edit");
            btn.ItemStyle.Width = 30;
            btn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btn);
            btn = new ButtonField();
            btn.ButtonType = ButtonType.Link;
            btn.CommandName = "delete";
            btn.Text = MContext.GetString("cmd_delete");
            btn.ItemStyle.Width = 30;
            btn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btn);
         }
    }
}
