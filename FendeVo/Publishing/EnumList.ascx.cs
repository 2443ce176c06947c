/*
 * Manages the items of one enumeration type, named by the "code" query value, as an editable grid,
 * one level of the item tree at a time. AttachChildControls checks read access and reads the type
 * code and the "parent" id. It then finds the skin's controls, wires their events, rebuilds the
 * grid columns and binds the grid. A parent id of -1 is treated as the top level: the grid lists
 * GetEnums(typeCode) and the Up button is hidden. Otherwise the grid lists the children of that
 * parent. Each grid handler changes the item store or the edit index and then calls GridDataBind,
 * so the grid always shows the current level.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using Meta.Portal;

namespace FendeVo.Publishing
{
    /// <summary>
    /// Template control whose markup comes from the skin set in the constructor; the code relies on
    /// that skin holding controls with the IDs txtCode, txtName, btUp, gridView and create.
    /// </summary>
    public class EnumList : Meta.Web.Controls.BaseTemplateControl
    {
        public EnumList()
        {
            FileUrl = "skins/EnumList.ascx";
        }

        /// <summary>
        /// Kept in ViewState and true unless set; when false, InitGridView still adds the link
        /// column but leaves it without text or URL.
        /// </summary>
        public bool HasChilds
        {
            get {
                object state = ViewState["HasChilds"];
                if (state != null) return (bool)state;
                return true;
            }
            set { ViewState["HasChilds"] = value; }
        }

        /// <summary>
        /// The permission check runs before any query value is read. The handlers are attached
        /// before InitGridView and GridDataBind, so the columns are rebuilt and the data rebound
        /// every time this method runs.
        /// </summary>
        protected override void AttachChildControls()
        {
            Validator.Check(Meta.Web.Security.PermissionAccess.Read, ConsolePermissions.SystemConsole);
            typeCode = Context.Request["code"];
            parentId = Meta.Web.MContext.Current.GetIntFromQueryString("parent");

            // Without a type code, neither GetEnums nor the child links have anything to work on,
            // so the request goes to the error page.
            if (string.IsNullOrEmpty(typeCode))
            {
                Messages.RedirectErrorPage(new MetaException(ExceptionType.PageNotFound).Message);
            }
            this.txtCode = this.FindControl("txtCode") as TextBox;
            this.txtName = this.FindControl("txtName") as TextBox;
            btUp = this.FindControl("btUp") as Button;

            this.gridView = this.FindControl("gridView") as GridView;
            this.btCreate = this.FindControl("create") as Button;


            btUp.Click += new EventHandler(btUp_Click);
            // Up only navigates, so page validators must not block it.
            btUp.CausesValidation = false;
            if (parentId == -1)
                btUp.Visible = false;

            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            this.gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            this.gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            this.gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            this.gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);

            // The create button is optional in the skin; btUp and gridView are used without a null
            // check.
            if (btCreate != null)
            {
                this.btCreate.Click += new EventHandler(btCreate_Click);
            }

            InitGridView();
            GridDataBind();
            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        /// <summary>
        /// Moves one level up by loading the current parent item and redirecting to its own parent.
        /// If that is -1, the "parent" parameter is dropped and the list returns to the top level.
        /// For example, with parent=7 and item 7 having Parent 3, this redirects with
        /// "&amp;parent=3".
        /// </summary>
        private void btUp_Click(object sender, EventArgs e)
        {
            EnumItem eItem = Enumerations.GetEnumItem(parentId);
            if (eItem.Parent == -1)
            {
                this.Context.Response.Redirect(Meta.Web.Configuration.Urls.FormatUrl("enumlist", typeCode));
                return;
            }
            this.Context.Response.Redirect(Meta.Web.Configuration.Urls.FormatUrl("enumlist", typeCode) + "&parent=" + eItem.Parent);
        }

        /// <summary>
        /// Creates an item under the current level from the two text boxes. The code must not
        /// already exist: the lookup is by code alone, not by type or parent.
        /// </summary>
        private void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                EnumItem eItem = Enumerations.GetEnumItem(txtCode.Text);

                if (eItem != null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.ItemExists).Message);
                }
                eItem = new EnumItem();
                eItem.Code = txtCode.Text;
                eItem.Text = txtName.Text;
                eItem.EnumType = typeCode;
                // The new item takes the current parentId, so items added at the top level get -1.
                eItem.Parent = parentId;

                Enumerations.EnumItemAccess(eItem, ObjectAction.Create);

                // Clearing the boxes after a successful create keeps a second click from reposting
                // the same code.
                this.txtName.Text = "";
                this.txtCode.Text = "";

                GridDataBind();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort, such as the one raised when a redirect ends the response, is
                // rethrown so the general handler below does not treat it as an error.
                throw;
            }
            catch (Exception exp)
            {
                Messages.RedirectErrorPage(exp);
            }
        }

        /// <summary>
        /// Cell indices follow the column order built in InitGridView: 0 id, 1 code, 2 text, 3
        /// child link, 4 commands.
        /// </summary>
        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");


                // In the row being edited, the id and code cells render as text boxes; disabling
                // them leaves only the name editable, which matches RowUpdating reading only cell
                // 2.
                if (e.Row.DataItemIndex == this.gridView.EditIndex)
                {
                    TextBox txt = e.Row.Cells[0].Controls[0] as TextBox;
                    txt.Enabled = false;
                    txt = e.Row.Cells[1].Controls[0] as TextBox;
                    txt.Enabled = false;
                }
                // In a normal row the command cell holds Edit, a separator and Delete, so index 2
                // is the delete link. In edit mode that slot holds another link, and the text
                // comparison keeps the confirm dialog off it.
                LinkButton btnDelete = e.Row.Cells[4].Controls[2] as LinkButton;
                if (btnDelete != null && btnDelete.Text == MContext.GetString("cmd_delete"))
                {
                    btnDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }
                if ((e.Row.RowState & DataControlRowState.Edit) != 0)
                {
                    TextBox txt = e.Row.Cells[2].Controls[0] as TextBox;
                    txt.Width = 300;
                }
            }
        }

        /// <summary>
        /// The key is the item code, because DataKeyNames is "code". Items flagged System are not
        /// deleted; instead a message formatted with the code is shown. The grid is rebound before
        /// that message is shown.
        /// </summary>
        private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            string error = "";
            string key;
            try
            {
                key = this.gridView.DataKeys[e.RowIndex].Value.ToString();
                EnumItem eItem = Enumerations.GetEnumItem(key);
                if (!eItem.System)
                {
                    Enumerations.EnumItemAccess(eItem, ObjectAction.Delete);
                }
                else
                {
                    error = string.Format(MContext.GetString("system_reserved"), key);
                }
            }
            catch (Exception exp)
            {
                Messages.RedirectErrorPage(exp);
            }
            GridDataBind();
            if (error.Length > 0)
                Messages.ShowDialog(error);
        }

        /// <summary>
        /// Only the item's Text is updated, taken from the name cell's edit box. Clearing EditIndex
        /// before rebinding returns the row to display mode, and this happens even after a failure.
        /// </summary>
        private void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            {
                string pkey = this.gridView.DataKeys[e.RowIndex].Value.ToString();
                EnumItem eItem = Enumerations.GetEnumItem(pkey);
                string ckey = ((TextBox)this.gridView.Rows[e.RowIndex].Cells[2].Controls[0]).Text;
                eItem.Text = ckey;
                Enumerations.EnumItemAccess(eItem, ObjectAction.Update);
            }
            catch (Exception exp)
            {
                Messages.RedirectErrorPage(exp);
            }
            this.gridView.EditIndex = -1;
            GridDataBind();
        }

        /// <summary>
        /// An EditIndex of -1 means no row is in edit mode.
        /// </summary>
        private void gridView_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            this.gridView.EditIndex = -1;
            GridDataBind();
        }

        private void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
            this.gridView.EditIndex = e.NewEditIndex;
            GridDataBind();
        }

        #region method

        /// <summary>
        /// Chooses the data source from parentId: the children of that item, or, at -1, the
        /// top-level items of the type.
        /// </summary>
        protected void GridDataBind()
        {
            if (parentId != -1)
            {
                this.gridView.DataSource = Enumerations.GetEnumChilds(parentId);
            }
            else
            {
                this.gridView.DataSource = Enumerations.GetEnums(typeCode);
            }
            this.gridView.DataBind();
        }

        /// <summary>
        /// Clearing the columns first keeps repeated calls from stacking duplicate columns. The
        /// field order fixes the cell indices that RowDataBound and RowUpdating rely on.
        /// </summary>
        protected void InitGridView()
        {

            this.gridView.AutoGenerateColumns = false;
            this.gridView.Columns.Clear();
            // The code, not the numeric id, is the grid key that RowDeleting and RowUpdating pass
            // to GetEnumItem.
            this.gridView.DataKeyNames = new string[] { "code" };


            BoundField boundField = new BoundField();
            boundField.DataField = "id";
            boundField.HeaderText = MContext.GetString("cpt_id");
            boundField.ItemStyle.Width = 30;
            boundField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(boundField);

            boundField = new BoundField();
            boundField.DataField = "code";
            boundField.HeaderText = MContext.GetString("cpt_code");
            boundField.ItemStyle.Width = 160;
            this.gridView.Columns.Add(boundField);

            boundField = new BoundField();
            boundField.HtmlEncode = true;
            boundField.DataField = "text";
            boundField.HeaderText = MContext.GetString("cpt_name");
            this.gridView.Columns.Add(boundField);

            HyperLinkField hyperLinkField = new HyperLinkField();
            if (HasChilds)
            {
                hyperLinkField.Text = MContext.GetString("cmd_childs");
                hyperLinkField.DataNavigateUrlFields = new string[] { "id" };
                // The row's id fills {0}; for example, id 12 links to the same list with
                // "&parent=12", which AttachChildControls reads back as parentId.
                hyperLinkField.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.FormatUrl("enumlist", typeCode) + "&parent={0}";

            }
            hyperLinkField.ItemStyle.Width = 30;
            hyperLinkField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(hyperLinkField);


            CommandField cmdField = new CommandField();
            cmdField.ItemStyle.Width = 60;
            cmdField.ButtonType = ButtonType.Link;
            cmdField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            cmdField.CancelText = MContext.GetString("cmd_cancel");
            cmdField.DeleteText = MContext.GetString("cmd_delete");
            cmdField.EditText = MContext.GetString("cmd_edit");
            cmdField.UpdateText = MContext.GetString("cmd_ok");
            // A group no page validator is assumed to use, so Edit, Update and Delete are not
            // blocked by validators on the create form.
            cmdField.ValidationGroup = "none";
            cmdField.ShowCancelButton = true;
            cmdField.ShowDeleteButton = true;
            cmdField.ShowEditButton = true;
            this.gridView.Columns.Add(cmdField);
        }

        private GridView gridView;
        private TextBox txtCode;
        private TextBox txtName;
        private Button btCreate;
        private Button btUp;
        private string typeCode;
        private int parentId;

        #endregion
    }
}
