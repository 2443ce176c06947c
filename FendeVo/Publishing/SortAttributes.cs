/*
 * Manages the enumeration items of the type named by the "code" query value, one level at a time,
 * beneath the item given in "parent" (-1 for the top level). It finds the grid, text boxes and
 * buttons in the skin and wires the grid's edit, update, cancel and delete events along with the
 * create and up buttons. The columns are built and bound only on the first request. Each change
 * handler writes through Enumerations.EnumItemAccess and then calls GridDataBind, which loads
 * either the children of parentId or the top-level items of typeCode.
 */
using System;
using System.Text;
using Meta.Web;
using Meta;

using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    public class SortAttributes : BaseTemplateControl
    {
        /// <summary>
        /// These fields are filled in AttachChildControls, and every handler depends on them.
        /// </summary>
        GridView gridView;
        TextBox txtCode;
        TextBox txtName;
        Button btCreate;
        Button btUp;
        int parentId;
        string typeCode;

        public SortAttributes()
        {
            FileUrl = "skins/sortattributes.ascx";
        }

        protected override void AttachChildControls()
        {
            typeCode = Meta.MContext.Current.QueryString["code"];
            Validator.Check(PermissionAccess.Modify, ConsolePermissions.ChannelAdmin);

            // -1 stands for the top level, both here and in GridDataBind and btUp_Click.
            parentId = MContext.Current.GetIntFromQueryString("parent");
            // Without a type code there is nothing to list, so the user is sent to the
            // data-not-found error page.
            if (string.IsNullOrEmpty(typeCode))
            {
                Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
            }

            txtCode = FindControl("txtCode") as TextBox;
            txtName = FindControl("txtName") as TextBox;
            gridView = FindControl("gridView") as GridView;
            btCreate = FindControl("create") as Button;
            btUp = FindControl("btUp") as Button;

            // Moving up does not run page validation, so empty create fields cannot block it.
            btUp.CausesValidation = false;
            btUp.Click += new EventHandler(btUp_Click);
            // At the top level there is no level above, so the up button is hidden.
            if (parentId == -1)
            {
                btUp.Visible = false;
            }

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);
            // The create button may be missing from the skin, whereas the other controls are used
            // without a null check.
            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }

            // Columns are built and bound only on the first request; on postbacks the handlers
            // rebind after each change.
            if (!Page.IsPostBack)
            {
                InitGridView();
                GridDataBind();
            }

            if (!string.IsNullOrEmpty(typeCode))
            {
                SiteMap.AddNode(Meta.Web.ResourceManager.GetString(typeCode));
                SiteMap.AddNode(Meta.Web.ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
                SiteMap.TextFormat(Meta.Web.ResourceManager.GetString(typeCode));
            }
        }
        void btUp_Click(object sender, EventArgs e)
        {
            // Goes to the parent's own parent: viewing parent 12 whose Parent is 4 leads to
            // "&parent=4", and a Parent of -1 leads to the top-level URL with no parent value.
            EnumItem parentItem = Enumerations.GetEnumItem(parentId);
            if (parentItem.Parent == -1)
            {
                Context.Response.Redirect(Urls.FormatUrl("sortattributes", typeCode));
                return;
            }
            Context.Response.Redirect(Urls.FormatUrl("sortattributes", typeCode) + "&parent=" + parentItem.Parent);
        }
        void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                // Codes must be unique: if an item with this code already exists, the user is sent
                // to the duplicate-data error page.
                EnumItem item = Enumerations.GetEnumItem(txtCode.Text);
                if (item != null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_Duplicate).Message);
                }
                item = new EnumItem();
                item.Code = txtCode.Text;
                item.Text = txtName.Text;
                item.EnumType = typeCode;
                // The new item is placed at the level currently shown.
                item.Parent = parentId;

                Enumerations.EnumItemAccess(item, ObjectAction.Create);
                // The boxes are cleared only after a successful create. Any exception leaves them
                // filled and the grid unbound, with no message shown.
                txtName.Text = "";
                txtCode.Text = "";
                GridDataBind();
            }
            catch
            {
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows get no hover script and no delete confirmation.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                TextBox txtName;
                // In edit mode the code column (cell 0) turns into a text box. Disabling it keeps
                // the key fixed, because update and delete find items by their code.
                if (e.Row.DataItemIndex == gridView.EditIndex)
                {
                    txtName = e.Row.Cells[0].Controls[0] as TextBox;
                    txtName.Enabled = false;
                }

                // Cell 4 is the command column and Controls[2] is its second link. The text check
                // attaches the confirmation only when that link is the delete link, and not, for
                // example, the cancel link of a row in edit mode.
                LinkButton lbtnDelete = e.Row.Cells[4].Controls[2] as LinkButton;
                if (lbtnDelete != null && lbtnDelete.Text == MContext.GetString("cmd_delete"))
                {
                    lbtnDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // DataKeys hold the "code" field set in InitGridView.
                string code = gridView.DataKeys[e.RowIndex].Value.ToString();
                // Deleting needs only the code, so a bare item carrying just that key is passed.
                EnumItem item = new EnumItem();
                item.Code = code;

                Enumerations.EnumItemAccess(item, ObjectAction.Delete);
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }
            GridDataBind();
        }
        void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            {
                string code = gridView.DataKeys[e.RowIndex].Value.ToString();
                EnumItem item = Enumerations.GetEnumItem(code);
                // Cell 1 is the name column; in edit mode its first control is the editing text
                // box.
                string text = ((TextBox)gridView.Rows[e.RowIndex].Cells[1].Controls[0]).Text;

                item.Text = text;

                Enumerations.EnumItemAccess(item, ObjectAction.Update);
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }
            // The row returns to read mode, and the rebind shows the saved text.
            gridView.EditIndex = -1;
            GridDataBind();
        }
        void gridView_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gridView.EditIndex = -1;
            GridDataBind();

        }
        void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
            gridView.EditIndex = e.NewEditIndex;
            GridDataBind();
        }

        /// <summary>
        /// Picks the data source by level: children of parentId when a parent is set, otherwise the
        /// top-level items of typeCode.
        /// </summary>
        protected void GridDataBind()
        {
            if (parentId != -1)
            {
                gridView.DataSource = Enumerations.GetEnumChilds(parentId);
            }
            else
            {
                gridView.DataSource = Enumerations.GetEnums(typeCode);
            }
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // The "code" key is what the delete and update handlers read back from DataKeys.
            gridView.DataKeyNames = new string[] { "code" };


            BoundField cb = new BoundField();
            cb.DataField = "code";
            cb.HeaderText = MContext.GetString("cpt_code");
            cb.ItemStyle.Width = 160;
            gridView.Columns.Add(cb);

            cb = new BoundField();
            cb.DataField = "name";
            cb.HeaderText = MContext.GetString("cpt_name");
            gridView.Columns.Add(cb);


            HyperLinkField hyc = new HyperLinkField();
            hyc.Text = MContext.GetString("cmd_childs");
            hyc.DataNavigateUrlFields = new string[] { "id" };
            // Links each row to its children by filling {0} with the row's id; for example, id 7
            // appends "&parent=7", which reopens this control one level down.
            hyc.DataNavigateUrlFormatString = Urls.FormatUrl("sortattributes", typeCode) + "&parent={0}";
            hyc.ItemStyle.Width = 30;
            hyc.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hyc);

            hyc = new HyperLinkField();
            hyc.Text = MContext.GetString("attributes");
            hyc.DataNavigateUrlFields = new string[] { "id" };
            // Links to the attributes page for the current type code.
            hyc.DataNavigateUrlFormatString = Urls.GetUrl("attributes") + "&code=" + typeCode;
            hyc.ItemStyle.Width = 60;
            hyc.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hyc);

            CommandField cf = new CommandField();
            cf.ItemStyle.Width = 60;
            cf.ButtonType = ButtonType.Link;
            cf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            cf.CancelText = MContext.GetString("cmd_cancel");
            cf.DeleteText = MContext.GetString("cmd_delete");
            cf.EditText = MContext.GetString("cmd_edit");
            cf.UpdateText = MContext.GetString("cmd_ok");
            // Grid commands use their own validation group, so editing, updating or deleting does
            // not trigger validators in other groups.
            cf.ValidationGroup = "none";

            cf.ShowCancelButton = true;
            cf.ShowDeleteButton = true;
            cf.ShowEditButton = true;
            gridView.Columns.Add(cf);
        }

    }
}
