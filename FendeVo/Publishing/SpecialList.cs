/*
 * Shows every special in a grid and pages it in memory through the Pagination control.
 * AttachChildControls wires the grid and button events, rebuilds the columns, then binds the
 * current page. Build and edit are row commands: the row index becomes a SpecialId through the
 * grid's data keys, so the grid must be bound before a command is read. Delete goes through
 * RowDeleting and rebinds afterwards. RowDataBound reads cells by position, so its indexes depend
 * on the column order set in InitGridView.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;


namespace FendeVo.Publishing
{
    /// <summary>
    /// Lists special topic pages with build, edit and delete commands, paged in memory.
    /// </summary>
    public class SpecialList : BaseTemplateControl
    {
        private GridView gridView;
        /// <summary>
        /// Supplies PageSize and a PageIndex counted from 1, and receives the total item count from
        /// GridDataBind.
        /// </summary>
        private Pagination toPage;
        private Button btCreate;

        public SpecialList()
            : base()
        {
            FileUrl = "skins/speciallist.ascx";
        }

        protected override void AttachChildControls()
        {
            // Listing needs read access; create, build and delete each check write access
            // themselves.
            Validator.Check(PermissionAccess.Read, ConsolePermissions.SpecialAdmin);
            gridView = FindControl("gridView") as GridView;
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            toPage = FindControl("toPage") as Pagination;
            btCreate = FindControl("btCreate") as Button;
            btCreate.Click += new EventHandler(btCreate_Click);
            // InitGridView clears and re-adds every column, so it runs before the bind; binding
            // first would leave the grid without its columns and skip the cell rewrites in
            // RowDataBound.
            InitGridView();
            GridDataBind();
            SiteMap.AddNode(ResourceManager.GetString("title_managespecials"), Urls.GetUrl("speciallist"));
        }

        /// <summary>
        /// Left empty on purpose: GridView throws when the "edit" command's RowEditing event has no
        /// handler. The actual edit redirect happens in RowCommand.
        /// </summary>
        void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
        }

        /// <summary>
        /// Opens the editor without a specialId, which is SpecialEditor's create path.
        /// </summary>
        void btCreate_Click(object sender, EventArgs e)
        {
            Validator.Check(PermissionAccess.Write, ConsolePermissions.SpecialAdmin);
            string url = Urls.GetUrl("specialeditor");
            Context.Response.Redirect(url);
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // The row index counts from the top of the current page only. DataKeys holds keys for
            // the bound page slice alone, so the index maps straight to that page's SpecialId.
            int index = int.Parse(e.CommandArgument.ToString());
            int code = int.Parse(gridView.DataKeys[index].Value.ToString());
            // The "href" command from the name column matches neither branch and does nothing.
            // "delete" also arrives here and is handled by RowDeleting.
            if (e.CommandName == "build")
            {
                // Anything thrown inside this block ends on the error page instead of the dialog.
                try
                {
                    Validator.Check(PermissionAccess.Write, ConsolePermissions.SpecialAdmin);
                    // If GetSpecial returns null, the call to Build throws a
                    // NullReferenceException, and the catch below turns it into an error-page
                    // redirect.
                    SpecialManager.GetSpecial(code).Build();
                    Messages.ShowDialog(MContext.GetString("buildsuccess"));
                }
                catch (Exception exp)
                {
                    Messages.RedirectErrorPage(exp.Message);
                }
            }
            else if (e.CommandName == "edit")
            {
                string url = Urls.GetUrl("specialeditor");
                // A specialId of zero or more opens SpecialEditor in edit mode.
                Context.Response.Redirect(url + "?specialId=" + code);
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 1 is bound to channelid; its number is swapped for the channel name.
                string cid = e.Row.Cells[1].Text;
                Channel ch;
                //获取栏目名称
                try
                {
                    // A cell that is not a number, or a null channel from GetChannel, both throw
                    // here, and the catch shows "unknown" instead.
                    int chid = int.Parse(cid);
                    ch = ChannelManager.GetChannel(chid);
                    cid = ch.ChannelName;
                }
                catch
                {
                    cid = MContext.GetString("unknown");
                }
                e.Row.Cells[1].Text = cid;
                // Index 5 is the delete column (name, channel, description, build, edit, delete);
                // keep it in step with InitGridView.
                LinkButton link = e.Row.Cells[5].Controls[0] as LinkButton;
                // No text check is made here, so the delete link in every data row gets the
                // confirm prompt.
                link.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                Validator.Check(PermissionAccess.Write, ConsolePermissions.SpecialAdmin);
                int code = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                SpecialManager.SpecialOperate(SpecialManager.GetSpecial(code), Operate.Delete);
            }
            catch (Exception exp)
            {
                Messages.RedirectErrorPage(exp);
            }
            // Rebinds even after a failure, so the grid shows the current set.
            GridDataBind();
        }

        protected void GridDataBind()
        {
            // All specials are loaded and the page is cut out here, with PageIndex counted from 1.
            List<Special> allSpecial = SpecialManager.GetSpecials(-1, DisplayStyle.All);
            // Set to the full count, not the page length, so the pager can work out how many pages
            // there are.
            toPage.TotalData = allSpecial.Count;
            // With PageSize 10, PageIndex 3 and 25 items, start = 20.
            int start = toPage.PageSize * (toPage.PageIndex - 1);
            // In the same case 30 > 25, so length = 25 - 20 = 5; a full page gives PageSize.
            int length = toPage.PageSize * toPage.PageIndex > allSpecial.Count ? allSpecial.Count - start : toPage.PageSize;
            Special[] ss = new Special[length];
            allSpecial.CopyTo(start, ss, 0, length);
            gridView.DataSource = ss;
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // RowCommand and RowDeleting both read the record id from this key.
            gridView.DataKeyNames = new string[] { "SpecialId" };

            // The name column is a link whose text comes from SpecialName. Its "href" command has
            // no branch in RowCommand.
            ButtonField bfield = new ButtonField();
            bfield.ButtonType = ButtonType.Link;
            bfield.CommandName = "href";
            bfield.HeaderText = MContext.GetString("cpt_name");
            bfield.DataTextField = "SpecialName";
            bfield.ItemStyle.Width = 100;
            gridView.Columns.Add(bfield);

            BoundField field = new BoundField();
            field.HeaderText = MContext.GetString("cpt_channel");
            // This cell shows the raw channel id; RowDataBound replaces it with the channel name
            // or "unknown".
            field.DataField = "channelid";
            field.ItemStyle.Width = 80;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            field = new BoundField();
            field.HeaderText = MContext.GetString("cpt_description");
            field.DataField = "Description";
            gridView.Columns.Add(field);

            bfield = new ButtonField();
            bfield.ButtonType = ButtonType.Link;
            bfield.CommandName = "build";
            bfield.Text = MContext.GetString("cmd_build");
            bfield.ItemStyle.Width = 30;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            bfield = new ButtonField();
            bfield.ButtonType = ButtonType.Link;
            bfield.CommandName = "edit";
            bfield.Text = MContext.GetString("cmd_edit");
            bfield.ItemStyle.Width = 30;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            bfield = new ButtonField();
            bfield.ButtonType = ButtonType.Link;
            bfield.CommandName = "delete";
            bfield.Text = MContext.GetString("cmd_delete");
            bfield.ItemStyle.Width = 30;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);
        }
    }
}
