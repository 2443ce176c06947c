/*
 * Manages the items of one enum type, named by the "code" request value, at the level below the
 * item given by query "parent". AttachChildControls checks access, loads the type into etype,
 * finds the template controls, wires the grid and button events, builds the columns and binds.
 * Create, update and delete write the item through DataHelper, drop the cache entry keyed "enum-"
 * plus the type code and rebind. The up button moves one level toward the top, and every handler
 * relies on typeCode, parentId and etype set in AttachChildControls.
 */
namespace Meta.Web.UI
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using Meta.Controls;
    using Meta.Data;
    using Meta.Passport;
    using System.Web.UI.WebControls;

    public class EnumList : BaseTemplateControl
    {
        /// <summary>
        /// Found by ID in EnumList.ascx on each request.
        /// </summary>
        private GridView gridView;
        private TextBox txtCode;
        private Button btCreate;
        private Button btUp;

        public EnumList()
        {
            this.FileUrl = UIUtils.ResolveControlUrl(@"EnumList.ascx");
        }

        private string typeCode;
        private int parentId;
        private EnumType etype;

        private void btUp_Click(object sender, EventArgs e)
        {
            EnumItem item = Dictionarys.GetDDItem(this.parentId);
            // ParentId -1 marks a top-level item, so the list is opened without a parent value;
            // otherwise it opens at the parent's own parent, one level up.
            if (item.ParentId == -1)
            {
                this.Context.Response.Redirect(Urls.FormatUrl("enumlist", this.typeCode));
            }
            else
            {
                this.Context.Response.Redirect(Urls.FormatUrl("enumlist", this.typeCode) + "&parent=" + item.ParentId);
            }
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9002, 3);

            this.typeCode = Context.Request["code"];
            // Throughout this class a parent of -1 stands for the top level.
            this.parentId = MContext.GetIntFromQueryString("parent");

            if (string.IsNullOrEmpty(this.typeCode))
            {
                PageHelper.RedirectErrorPage(GetLang(@"invalid paramter"));
            }
            this.etype = Dictionarys.GetDDType(this.typeCode);
            if (this.etype == null)
            {
                PageHelper.RedirectErrorPage(GetLang(@"data not exist"));
            }

            this.txtCode = this.FindControl("txtCode") as TextBox;
            this.btUp = this.FindControl("btUp") as Button;
            this.gridView = this.FindControl("gridView") as GridView;
            this.btCreate = this.FindControl("create") as Button;

            this.btUp.Click += new EventHandler(this.btUp_Click);
            this.btUp.CausesValidation = false;
            // At the top level there is nothing above, so the up button is hidden.
            if (this.parentId == -1)
            {
                this.btUp.Visible = false;
            }

            // Handlers are attached on every request because the template controls are found anew
            // each time.
            this.gridView.RowDataBound += new GridViewRowEventHandler(this.gridView_RowDataBound);
            this.gridView.RowDeleting += new GridViewDeleteEventHandler(this.gridView_RowDeleting);
            this.gridView.RowEditing += new GridViewEditEventHandler(this.gridView_RowEditing);
            this.gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(this.gridView_RowCancelingEdit);
            this.gridView.RowUpdating += new GridViewUpdateEventHandler(this.gridView_RowUpdating);

            // The create button may be absent from the template.
            if (this.btCreate != null)
            {
                this.btCreate.Click += new EventHandler(this.btCreate_Click);
            }

            this.InitGridView();

            this.GridDataBind();

            SiteMap.AddNode(GetLang(@"Data", @" manage"), Urls.GetUrl(@"enumtype"));
            SiteMap.AddNode(etype.Name);
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                EnumItem item = new EnumItem();
                item.Code = txtCode.Text;
                item.EnumType = this.typeCode;
                item.ParentId = this.parentId;
                // The new item goes under the current type and parent; afterwards the box is
                // cleared, the cache entry dropped and the grid rebound.
                DataHelper.Execute(item, ActionType.Insert);

                txtCode.Text = "";

                MCache.Remove("enum-" + item.EnumType);

                this.GridDataBind();
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // In the row being edited the ID cell's text box is disabled, so only the name can
                // change.
                if (e.Row.DataItemIndex == this.gridView.EditIndex)
                {
                    TextBox tb = e.Row.Cells[0].Controls[0] as TextBox;
                    tb.Enabled = false;
                }

                // Columns are ID, name, the child link only when HasChild, then the command
                // column, so the commands sit at index 3 or 2.
                int ck = 3;
                if (!this.etype.HasChild)
                {
                    ck = 2;
                }

                // Controls[2] is the second link of the command column; in edit mode that is the
                // cancel link, so the text comparison keeps the confirm on the delete link only.
                LinkButton lbtn = (e.Row.Cells[ck].Controls[2]) as LinkButton;
                if (lbtn != null)
                {
                    if (lbtn.Text == GetLang(@"delete"))
                    {
                        lbtn.Attributes.Add(@"onclick", @"return confirm('" + GetLang(@"are you sure you want to delete") + @"');");
                    }
                }
                if ((e.Row.RowState & DataControlRowState.Edit) != 0)
                {
                    TextBox tb = e.Row.Cells[1].Controls[0] as TextBox;
                    tb.Width = 300;
                }
            }
        }

        private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The key comes from DataKeyNames "id" set in InitGridView.
                int dataId = int.Parse(this.gridView.DataKeys[e.RowIndex].Value.ToString());
                EnumItem item = Dictionarys.GetDDItem(dataId);
                DataHelper.Execute(item, ActionType.Delete);
                MCache.Remove("enum-" + item.EnumType);
                this.GridDataBind();
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
        }

        private void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            {
                int dataId = int.Parse(this.gridView.DataKeys[e.RowIndex].Value.ToString());
                EnumItem item = Dictionarys.GetDDItem(dataId);

                // The new name is read from the text box in the second cell of the edited row.
                string code = ((TextBox)(gridView.Rows[e.RowIndex].Cells[1].Controls[0])).Text;
                item.Code = code;
                DataHelper.Execute(item, ActionType.Alter);
                MCache.Remove("enum-" + item.EnumType);
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
            // Edit mode is left and the grid rebound after the update attempt.
            this.gridView.EditIndex = -1;
            this.GridDataBind();
        }

        private void gridView_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            this.gridView.EditIndex = -1;
            this.GridDataBind();
        }

        private void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
            this.gridView.EditIndex = e.NewEditIndex;
            this.GridDataBind();
        }

        protected void GridDataBind()
        {
            // The top level lists every item of the type; otherwise only the children of the
            // current parent.
            if (this.parentId != -1)
            {
                gridView.DataSource = Dictionarys.GetChilds(this.typeCode, this.parentId);
            }
            else
            {
                gridView.DataSource = Dictionarys.GetDDEnums(this.typeCode);
            }
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            this.gridView.DataKeyNames = new string[] { "id" };

            BoundField id = new BoundField();
            id.DataField = "id";
            id.HeaderText = "ID";
            id.ItemStyle.Width = 30;
            id.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(id);

            BoundField txt = new BoundField();
            txt.DataField = "code";
            txt.HeaderText = GetLang(@"Name");
            gridView.Columns.Add(txt);

            if (this.etype.HasChild)
            {
                HyperLinkField hlink = new HyperLinkField();
                hlink.Text = GetLang(@"child");
                hlink.DataNavigateUrlFields = new string[] { "id" };
                // Each row links to this page one level down: row id 12 gives the list URL plus
                // "&parent=12".
                hlink.DataNavigateUrlFormatString = Urls.FormatUrl("enumlist", this.typeCode) + @"&parent={0}";
                hlink.ItemStyle.Width = 30;
                hlink.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                gridView.Columns.Add(hlink);
            }


            CommandField ctrl = new CommandField();
            ctrl.ItemStyle.Width = 60;
            ctrl.ButtonType = ButtonType.Link;
            ctrl.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            ctrl.CancelText = GetLang(@"cancel");
            ctrl.DeleteText = GetLang(@"delete");
            ctrl.EditText = GetLang(@"alter");
            ctrl.UpdateText = GetLang(@"ok");

            // The command links belong to a validation group named "none", apart from the page's
            // default group.
            ctrl.ValidationGroup = "none";

            ctrl.ShowCancelButton = true;
            ctrl.ShowDeleteButton = true;
            ctrl.ShowEditButton = true;
            gridView.Columns.Add(ctrl);
        }

    }
}
