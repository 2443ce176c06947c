/*
 * Manages user groups, which are stored as enumeration items of type "sys_usergroup", in a
 * GridView where groups can be created, renamed and deleted. AttachChildControls finds the
 * template's controls and wires the button and grid events on every request. It builds the columns
 * and binds data only on the first request; later postbacks rely on view state until a handler
 * calls GridDataBind. Each handler changes data through Enumerations.EnumItemAccess and then calls
 * GridDataBind, which rebuilds the columns before binding so the grid matches the current edit
 * state.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class GroupList : BaseTemplateControl
    {
        /// <summary>
        /// These are found by ID in AttachChildControls. btCreate may be absent, but the template
        /// must contain a GridView with ID gridView, because it is used directly.
        /// </summary>
        System.Web.UI.WebControls.GridView gridView;
        System.Web.UI.WebControls.TextBox txtCode;
        System.Web.UI.WebControls.TextBox txtName;
        System.Web.UI.WebControls.Button btCreate;

        public GroupList()
        {
            FileUrl = "skins/ucenter/grouplist.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();
            gridView = FindControl("gridView") as System.Web.UI.WebControls.GridView;
            txtCode = FindControl("txtCode") as System.Web.UI.WebControls.TextBox;
            txtName = FindControl("txtName") as System.Web.UI.WebControls.TextBox;
            // The button's ID in the template is "create". If it is missing, the page still lists
            // and edits groups but cannot add them.
            btCreate = FindControl("create") as System.Web.UI.WebControls.Button;
            if (btCreate != null)
                btCreate.Click += new EventHandler(btCreate_Click);

                     
            // Handlers are attached on every request, postbacks included, because event wiring is
            // not kept in view state. Without this, edit, delete and update clicks on a postback
            // would reach no handler.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);
            // Only the first request builds and binds the grid. On a postback the rows come back
            // from view state, and the handlers rebind after they change data.
            if (!Page.IsPostBack)
            {
                InitGridView();
                GridDataBind();
            }
            SiteMap.AddNode(MContext.GetString("title_managegroups"));
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                // If an item already exists under the typed code, the user goes to the
                // duplicate-data error page instead of a second item being created with the same
                // code.
                EnumItem o = Enumerations.GetEnumItem(txtCode.Text);
                if (o != null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_Duplicate).Message);
                }
                o = new EnumItem();
                o.Code = txtCode.Text;
                o.Text = txtName.Text;
                // The type must match the one GridDataBind lists, or the new group would be stored
                // but never shown in this grid.
                o.EnumType = "sys_usergroup";
                o.Parent = -1;
                Enumerations.EnumItemAccess(o, ObjectAction.Create);
                // Clearing the fields and rebinding happen only after a successful create. If
                // anything above throws, the catch below leaves the form as typed and the grid
                // unchanged.
                txtName.Text = "";
                txtCode.Text = "";
                GridDataBind();
            }
            catch
            { }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // In the row being edited, the first cell's textbox (the code column) is disabled
                // so only the name can change. The code is also the data key that update and
                // delete rely on.
                if (e.Row.DataItemIndex == gridView.EditIndex)
                {
                    System.Web.UI.WebControls.TextBox txtName = e.Row.Cells[0].Controls[0] as System.Web.UI.WebControls.TextBox;
                    txtName.Enabled = false;
                }
                // Cell 3 is the command column: code, name, roles link, then commands. Controls[2]
                // holds a different link depending on which commands the row shows, so the text
                // check keeps the confirmation on the delete link only.
                LinkButton lkd = e.Row.Cells[3].Controls[2] as LinkButton;
                if (lkd != null && lkd.Text == MContext.GetString("cmd_delete"))
                {
                    // When confirm returns false, the click is cancelled, so a row is deleted only
                    // after the user agrees.
                    lkd.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The data key is the group's code because DataKeyNames is "code", so delete needs
                // only a bare EnumItem carrying that code.
                string code = gridView.DataKeys[e.RowIndex].Value.ToString();
                EnumItem o = new EnumItem();
                o.Code = code;
                Enumerations.EnumItemAccess(o, ObjectAction.Delete);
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
                // The stored item is reloaded by code and only its Text is replaced, so its other
                // fields keep their stored values.
                string code = gridView.DataKeys[e.RowIndex].Value.ToString();
                EnumItem o = Enumerations.GetEnumItem(code);
                // Cell 1 is the name column's edit textbox; cell 0 holds the disabled code box.
                string name = ((TextBox)gridView.Rows[e.RowIndex].Cells[1].Controls[0]).Text;
                o.Text = name;
                Enumerations.EnumItemAccess(o, ObjectAction.Update);
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }
            // Leaving edit mode before rebinding renders the row read-only again. This happens
            // whether or not the update succeeded.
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
            // Edit mode takes effect only on a bind, so the row switches to textboxes because
            // GridDataBind runs right after EditIndex is set.
            gridView.EditIndex = e.NewEditIndex;
            GridDataBind();
        }

        protected void GridDataBind()
        {
            // InitGridView clears the columns before adding them, so repeated calls to
            // GridDataBind never duplicate them.
            InitGridView();

            gridView.DataSource = Enumerations.GetEnums("sys_usergroup");
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // RowDeleting and RowUpdating read this "code" key to find the item.
            gridView.DataKeyNames = new string[] { "code" };

            BoundField col;
            HyperLinkField hyperField;
            CommandField cmdField;
            //编码
            col = new BoundField();
            col.HeaderText = MContext.GetString("cpt_code");
            col.DataField = "code";
            col.ItemStyle.Width = 100;
            gridView.Columns.Add(col);

            //名称
            col = new BoundField();
            col.HeaderText = MContext.GetString("cpt_name");
            col.DataField = "text";
            gridView.Columns.Add(col);

            //角色            
            hyperField = new HyperLinkField();

            // The item's Id fills the {0} placeholder of the grouproles URL format, giving each
            // row a link to that group's roles.
            hyperField.DataNavigateUrlFields = new string[] { "Id" };
            hyperField.DataNavigateUrlFormatString = Urls.GetUrl("grouproles");
            hyperField.Text = MContext.GetString("cpt_role");
            hyperField.ItemStyle.Width = 60;
            gridView.Columns.Add(hyperField);

            //操作
            cmdField = new CommandField();
            cmdField.ItemStyle.Width = 120;
            cmdField.ButtonType = ButtonType.Link;
            cmdField.ItemStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            cmdField.CancelText = MContext.GetString("cmd_cancel");
            cmdField.DeleteText = MContext.GetString("cmd_delete");
            cmdField.EditText = MContext.GetString("cmd_edit");
            cmdField.UpdateText = MContext.GetString("cmd_ok");
            // A validation group that no other control uses keeps the command links from
            // triggering validators elsewhere on the page, such as any on the create form.
            cmdField.ValidationGroup = "none";
            cmdField.ShowCancelButton = true;
            cmdField.ShowDeleteButton = true;
            cmdField.ShowEditButton = true;
            gridView.Columns.Add(cmdField);
        }
    }
}
