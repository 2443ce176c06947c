/*
 * Admin page control that lists the modules in ModuleConfiguration.Current.Items in a grid and
 * lets an administrator switch each one on or off, or remove it. On every load,
 * AttachChildControls checks the console permission, wires the button and grid events, and
 * rebuilds and binds the grid. Each grid event changes the shared configuration, saves it, and
 * binds again so the rows show the change. The columns are created in code by InitGridView, so the
 * row handlers depend on their cell positions and command names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using FendeVo.Configuration;

namespace FendeVo.Publishing
{
    public class ModuleReg : BaseTemplateControl
    {
        private GridView gridView;
        private Button btCreate;

        public ModuleReg()
        {
            this.FileUrl = "skins/ModuleReg.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.SystemConsole);

            gridView = this.FindControl("gridView") as GridView;

            btCreate = this.FindControl("btCreate") as Button;

            btCreate.Click += new EventHandler(btCreate_Click);

            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);

            // Binding runs on every request, postbacks included, so the grid and its data keys
            // exist before the row events fire.
            GridDataBind();

            SiteMap.AddNode(MContext.GetString("title_" + PageHeader.CurrentPageTitle));    
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            string url = Meta.Urls.FormatUrl("regmodule", 1);
            this.Context.Response.Redirect(url);
        }

        /// <summary>
        /// A ButtonField with command name "edit" makes the GridView raise RowEditing, and the
        /// GridView throws if that event has no handler. The real work for that command is done in
        /// gridView_RowCommand.
        /// </summary>
        void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {

            // For a ButtonField, CommandArgument holds the row index, which selects the row's
            // "code" data key. A "delete" command also passes through here and only rebinds before
            // gridView_RowDeleting runs.
            int index = int.Parse(e.CommandArgument.ToString());

            string key = gridView.DataKeys[index].Value.ToString();
            // The "edit" command flips the module's Enable flag instead of opening an editor, and
            // Save persists the whole configuration.
            if (e.CommandName == "edit")
            {
                Module m = ModuleConfiguration.Current.Items[key];
                if (m.Enable == true)
                {
                    m.Enable = false;
                }
                else
                {
                    m.Enable = true;
                }

                ModuleConfiguration.Current.Save();
            }

            GridDataBind();
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The row's "code" key locates the module. Removal and saving sit inside the try,
                // so any failure sends the user to the error page.
                string key = gridView.DataKeys[e.RowIndex].Value.ToString();

                Module m = ModuleConfiguration.Current.Items[key];

                ModuleConfiguration.Current.Items.Remove(m);

                ModuleConfiguration.Current.Save();


            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }
            GridDataBind();
        }

        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = ModuleConfiguration.Current.Items;
            gridView.DataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cell 3 holds the text of the bound enable value, for example "False", because
                // cells 0 to 2 are code, name and the untitled column. Cell 4 is the toggle link,
                // labelled with the action opposite to the current state.
                string enable = e.Row.Cells[3].Text;
                LinkButton lb = e.Row.Cells[4].Controls[0] as LinkButton;

                if (enable.ToLower() == "false")
                {
                    e.Row.Cells[3].Text = MContext.GetString("cpt_forbid");
                    lb.Text = MContext.GetString("cpt_using");
                }
                else
                {
                    e.Row.Cells[3].Text = MContext.GetString("cpt_using");
                    lb.Text = MContext.GetString("cpt_forbid");
                }
                
                lb = e.Row.Cells[5].Controls[0] as LinkButton;
                // The confirm prompt is attached only when the link's text matches the localized
                // delete caption.
                if (lb.Text == MContext.GetString("cmd_delete"))
                {
                    lb.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }

            }
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            // "code" is the key that the command and delete handlers read back through DataKeys.
            gridView.DataKeyNames = new string[] {"code" };

            BoundField bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_code");
            bf.DataField = "code";
            bf.ItemStyle.Width=120;
            gridView.Columns.Add(bf);

           
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_name");
            bf.DataField = "GetCultureName";
            bf.ItemStyle.Width = 160;
            gridView.Columns.Add(bf);

            // This column has no header or data field, but it takes index 2, which places the
            // state column and the two button columns at the indices 3 to 5 that
            // gridView_RowDataBound uses.
            bf = new BoundField();
            gridView.Columns.Add(bf);


            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_state");
            bf.DataField = "enable";
            bf.ItemStyle.Width =50;
            gridView.Columns.Add(bf);

            ButtonField btnField = new ButtonField();

            btnField.ButtonType = ButtonType.Link;
            btnField.CommandName = "edit";
            btnField.Text = MContext.GetString("cmd_edit");
            btnField.ItemStyle.Width = 30;
            btnField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btnField);


            btnField = new ButtonField();
            btnField.ButtonType = ButtonType.Link;
            btnField.CommandName = "delete";
            btnField.Text = MContext.GetString("cmd_delete");
            btnField.ItemStyle.Width = 30;
            btnField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btnField);
        }
    }
}
