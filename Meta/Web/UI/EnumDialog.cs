/*
 * Edits the items of one dictionary enumeration type in a dialog: query value 'code' selects the
 * type and 'parent' the item whose children are listed, with -1 standing for the top level.
 * AttachChildControls checks access, resolves the type, wires the buttons and grid events, then
 * rebuilds the columns and binds on every request. Add, update and delete go through
 * DataHelper.Execute and then drop the 'enum-' cache entry for the type so later reads see the
 * change; the Up button walks one level back toward the top.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
	public class EnumDialog : BaseTemplateControl
	{
		#region 覆盖模板控件开始
        private GridView gridView;
        private TextBox txtCode; 
		
		private Button btCreate;
		private Button btUp;
        private Button close;

        /// <summary>
        /// typeCode and parentId come from the query string and stay fixed for the request; etype
        /// decides whether a child link column exists.
        /// </summary>
        private string typeCode;
        private int parentId;
        private EnumType etype;
		
		public EnumDialog()
		{
			this.FileUrl = UIUtils.ResolveControlUrl("EnumDialog.ascx"); 
		}
		protected override void AttachChildControls()
		{
            Permissions.AccessCheck(9002, 3);

            this.typeCode = this.Context.Request["code"];
            this.parentId = MContext.GetIntFromQueryString("parent");

            // A missing code or unknown type sends the request to the error page before any
            // control is looked up.
            if (string.IsNullOrEmpty(typeCode))
            {
                PageHelper.RedirectErrorPage(this.GetLang("invalid paramter"));
            }
            this.etype = Meta.Data.Dictionarys.GetDDType(typeCode);
            if (etype == null)
            {
                PageHelper.RedirectErrorPage(this.GetLang("data not exist"));
            }

            this.close = this.FindControl("close") as Button;
            this.close.Click += new EventHandler(close_Click);

            this.txtCode = this.FindControl("txtCode") as TextBox;
            this.btUp = this.FindControl("btUp") as Button;
            this.btUp.Click += new EventHandler(this.btUp_Click);
            // Up skips page validation so it still works while the add form is empty or invalid.
            this.btUp.CausesValidation = false;

            this.gridView = this.FindControl("gridView") as GridView;
            this.btCreate = this.FindControl("create") as Button;
            if (this.btCreate != null)
            {
                this.btCreate.Click += new EventHandler(this.btCreate_Click);
            }

            // At the top level there is nothing to go up to.
            if (this.parentId == -1)
            {
                this.btUp.Visible = false;
            }

			this.gridView.RowDataBound += new GridViewRowEventHandler(this.gridView_RowDataBound);
			this.gridView.RowDeleting += new GridViewDeleteEventHandler(this.gridView_RowDeleting);
			this.gridView.RowEditing += new GridViewEditEventHandler(this.gridView_RowEditing);
			this.gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(this.gridView_RowCancelingEdit);
			this.gridView.RowUpdating += new GridViewUpdateEventHandler(this.gridView_RowUpdating);

            // Columns are built in code and depend on etype, so they are rebuilt before binding on
            // every request.
            this.InitGridView();
            this.GridDataBind();
		}

        /// <summary>
        /// Calls bodyreload on the parent window through a script written into the response.
        /// </summary>
        void close_Click(object sender, EventArgs e)
        {
            this.Page.Response.Write("<script>window.parent.bodyreload();</script>");
        }
        /// <summary>
        /// Loads the current parent item and redirects to the list one level up: its own parent, or
        /// the top-level list when that parent is -1. E.g. viewing children of item 7 whose
        /// ParentId is 3 leads to the list with parent=3.
        /// </summary>
        void btUp_Click(object sender, EventArgs e)
        {
            EnumItem ei = Dictionarys.GetDDItem(this.parentId);
            if (ei.ParentId == -1)
            {
                this.Context.Response.Redirect(Urls.FormatUrl("enumlist",this.typeCode));
            }
            else
            {
                this.Context.Response.Redirect(Urls.FormatUrl("enumlist", this.typeCode) + "&parent=" + ei.ParentId);
            }
        }
		/// <summary>
		/// Creates an item under the current parent with the typed code, then drops the type's
		/// cache entry so the new item shows in later reads.
		/// </summary>
		private void btCreate_Click(object sender, EventArgs e)
		{
            try
            {
                EnumItem ei = new EnumItem();
                ei.Code = this.txtCode.Text;
                ei.EnumType = this.typeCode;
                ei.ParentId = parentId;

                DataHelper.Execute(ei, ActionType.Add);
                this.txtCode.Text = "";
                MCache.Remove("enum-" + ei.EnumType);
                this.GridDataBind();
            }
            catch (Exception ex)
            {
            }
            
      	}
		#region DataBind/Command
		
		private void gridView_RowDataBound(Object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
				e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

				// In the row being edited the ID field renders as a text box; disabling it leaves
				// only the name editable.
				if (e.Row.DataItemIndex == this.gridView.EditIndex)
				{
					TextBox txt = e.Row.Cells[0].Controls[0] as TextBox;
					txt.Enabled = false;
				}

                // With child items an extra link column sits before the command column, moving it
                // from index 2 to 3.
                int ix = etype.HasChild ? 3 : 2;
                // The command cell holds link, separator, link: in view mode Controls[2] is
                // Delete, in edit mode it is Cancel, whose text fails the check below so no prompt
                // is attached.
                LinkButton lb = e.Row.Cells[ix].Controls[2] as LinkButton;
                if (lb != null)
                {
                    if (lb.Text == this.GetLang("delete"))
                    {
                        lb.Attributes.Add("onclick", "return confirm('" + this.GetLang("are you sure you want to delete") + "?');");
                    }
                }

				// Widens the name editor in the edited row.
				if ((e.Row.RowState & DataControlRowState.Edit) != 0)
				{
					TextBox txt = e.Row.Cells[1].Controls[0] as TextBox;
					txt.Width = Unit.Pixel(300);
				}
			}
		}
		/// <summary>
		/// The row key is the item id; the item is reloaded, deleted, and its type's cache entry
		/// dropped.
		/// </summary>
		private void gridView_RowDeleting(Object sender, GridViewDeleteEventArgs e)
		{
            try
            {
                int nodeid = int.Parse(this.gridView.DataKeys[e.RowIndex].Value.ToString());
                EnumItem ei = Meta.Data.Dictionarys.GetDDItem(nodeid);
                DataHelper.Execute(ei, ActionType.Delete);
                MCache.Remove("enum-" + ei.EnumType);
                this.GridDataBind();
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
		}
		/// <summary>
		/// Writes the edited name back to the stored item and saves it. Edit mode is left and the
		/// grid rebound even when the update fails.
		/// </summary>
		private void gridView_RowUpdating(Object sender, GridViewUpdateEventArgs e)
		{
            try
            {
                int nodeid = int.Parse(this.gridView.DataKeys[e.RowIndex].Value.ToString());
                EnumItem ei = Meta.Data.Dictionarys.GetDDItem(nodeid);
                // Cell 1 is the code column; in edit mode its first control is the text box.
                string name = ((TextBox)this.gridView.Rows[e.RowIndex].Cells[1].Controls[0]).Text;

                ei.Code = name;
                DataHelper.Execute(ei, ActionType.Update);
                MCache.Remove("enum-" + ei.EnumType);

            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
            this.gridView.EditIndex = -1;
            this.GridDataBind();
		}
        /// <summary>
        /// EditIndex -1 leaves edit mode; the rebind shows plain rows again.
        /// </summary>
        private void gridView_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
		{
			this.gridView.EditIndex = -1;
            this.GridDataBind();
		}
        private void gridView_RowEditing(Object sender, GridViewEditEventArgs e)
		{
			// The rebind makes the chosen row render its editors.
			this.gridView.EditIndex = e.NewEditIndex;
            this.GridDataBind();
		}

        /// <summary>
        /// Lists the children of parentId, or the top-level enumeration when parentId is -1.
        /// </summary>
        protected void GridDataBind()
        {
            if (this.parentId != -1)
            {
                this.gridView.DataSource = Meta.Data.Dictionarys.GetChilds(this.typeCode,this.parentId);
            }
            else
            {
                this.gridView.DataSource = Meta.Data.Dictionarys.GetDDEnums(this.typeCode);
            }
            this.gridView.DataBind();
        }

		protected void InitGridView()
		{
			this.gridView.AutoGenerateColumns = false;
			this.gridView.Columns.Clear();

			// Rows are keyed by id for delete and update.
			this.gridView.DataKeyNames = new string[]{"id"};

			BoundField dropar = new BoundField();
			dropar.DataField = "id";
			dropar.HeaderText = "ID";
			dropar.ItemStyle.Width = 30;
			dropar.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			this.gridView.Columns.Add(dropar);

			dropar = new BoundField();
			dropar.DataField = "code";
            dropar.HeaderText = GetLang("name");
			this.gridView.Columns.Add(dropar);

            if (etype.HasChild)
            {
                HyperLinkField hlf = new HyperLinkField();
                hlf.Text = this.GetLang("child");
                // Each row's id becomes the parent value of the child list link.
                hlf.DataNavigateUrlFields = new string[] { "id" };
                hlf.DataNavigateUrlFormatString = Urls.FormatUrl("enumlist", this.typeCode) + "&parent={0}";
                hlf.ItemStyle.Width = 30;
                hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                this.gridView.Columns.Add(hlf);
            }

			CommandField cmdField = new CommandField();
			cmdField.ItemStyle.Width = 60;
			cmdField.ButtonType = ButtonType.Link;
			cmdField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			cmdField.CancelText = GetLang("cancel");
			cmdField.DeleteText = GetLang("delete");
			cmdField.EditText = GetLang("alter");
			cmdField.UpdateText = GetLang("ok"); 
			// A separate validation group keeps the page's other validators from blocking edit,
			// update and delete.
			cmdField.ValidationGroup = "none";
			cmdField.ShowCancelButton = true;
			cmdField.ShowDeleteButton = true;
			cmdField.ShowEditButton = true;
			this.gridView.Columns.Add(cmdField);
		}

		#endregion
		
    	
		#endregion 覆盖模板控件结束
	}
}
