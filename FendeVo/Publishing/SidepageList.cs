/*
 * Manages side pages: it lists them in a grid whose columns are built in code, and lets a user
 * with write access to HTML administration edit, delete or build a single page, or build all of
 * them. AttachChildControls finds the skin's controls, wires the grid and button handlers, defines
 * the columns and binds the list. The row handlers take the page id from the grid's data keys,
 * which are set to pageId. Build and delete failures go to the error page, and a successful build
 * shows a dialog with the page name or the number of pages built.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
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
    public class SidepageList : BaseTemplateControl
    {
        private GridView gridView;
        private Button build;
        private Button back;

        public SidepageList()
            : base()
        {
            FileUrl = "skins/SidepageList.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Write, ConsolePermissions.HtmlAdmin);
            gridView = FindControl("gridView") as GridView;
            // GridView raises RowDeleting itself for the delete command name, so deletion goes
            // through this handler rather than through RowCommand.
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            build = FindControl("build") as Button;
            build.Click += new EventHandler(build_Click);
            back = FindControl("back") as Button;
            back.Click += new EventHandler(back_Click);
            // Columns are defined before binding so the rows are created with them.
            InitGridView();
            GridDataBind();
            SiteMap.AddNode(ResourceManager.GetString("title_builder"), Urls.GetUrl("build"));
            SiteMap.AddNode(ResourceManager.GetString("title_SidepageList"));
        }

        void back_Click(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.GetUrl("build"));
        }

        void build_Click(object sender, EventArgs e)
        {
            // Pages are built one after another; the first failure leaves the loop for the error
            // page, so any pages after it are not built.
            var rows = SidepageManager.GetSidepages();
            try
            {
                foreach (Sidepage page in rows)
                {
                    page.BuildPage();
                }
                // The count shown is the number of pages fetched, which equals the number built,
                // because any failure leaves before this line.
                Messages.ShowDialog(MContext.GetString("buildsuccess") + ":" + rows.Count);
            }
            catch (Exception exp)
            {
                Messages.RedirectErrorPage(exp.Message);
            }
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For a ButtonField the command argument is the row index, which selects the matching
            // data key; for example, a click in the third row gives 2, and DataKeys[2] holds that
            // row's pageId.
            int index = int.Parse(e.CommandArgument.ToString());
            int code = int.Parse(gridView.DataKeys[index].Value.ToString());
            // The delete command also passes through here but matches neither branch; it is
            // handled in RowDeleting.
            if (e.CommandName == "build")
            {
                Sidepage page = SidepageManager.GetSidepage(code);
                try
                {
                    page.BuildPage();
                    Messages.ShowDialog(MContext.GetString("buildsuccess") + ":" + page.Name);
                }
                catch (Exception exp)
                {
                    Messages.RedirectErrorPage(exp.Message);
                }
            }
            else if (e.CommandName == "edit")
            {
                Context.Response.Redirect(Urls.GetUrl("Sidepageeditor") + "?pageid=" + code);
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 4 is the delete column, after pageId, name, description and edit, so
                // reordering the columns in InitGridView changes this index.
                LinkButton link = e.Row.Cells[4].Controls[0] as LinkButton;
                // The text check limits the confirm prompt to the delete link.
                if (link.Text == MContext.GetString("cmd_delete"))
                {
                    link.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                int code = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                // The page is loaded again by its id and handed to the manager's delete operation.
                SidepageManager.Access(SidepageManager.GetSidepage(code), Operate.Delete);
            }
            catch (Exception exp)
            {
                Messages.RedirectErrorPage(exp);
            }
            // Rebinding refreshes the list so the deleted page no longer shows.
            GridDataBind();
        }

        protected void GridDataBind()
        {
            gridView.DataSource = SidepageManager.GetSidepages();
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // pageId is the data key read by the command and delete handlers.
            gridView.DataKeyNames = new string[] { "pageId" };

            BoundField bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_code");
            bfield.DataField = "pageId";
            bfield.ItemStyle.Width = 30;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_name");
            bfield.DataField = "name";
            bfield.ItemStyle.Width = 120;
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = MContext.GetString("cpt_description");
            bfield.DataField = "Description";
            gridView.Columns.Add(bfield);

            ButtonField field = new ButtonField();
            field.ButtonType = ButtonType.Link;
            field.CommandName = "edit";
            field.Text = MContext.GetString("cmd_edit");
            field.ItemStyle.Width = 50;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            field = new ButtonField();
            field.ButtonType = ButtonType.Link;
            field.CommandName = "delete";
            field.Text = MContext.GetString("cmd_delete");
            field.ItemStyle.Width = 50;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            field = new ButtonField();
            field.ButtonType = ButtonType.Link;
            field.CommandName = "build";
            field.Text = MContext.GetString("cmd_build");
            field.ItemStyle.Width = 50;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);
        }

    }
}
