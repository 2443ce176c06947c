/*
 * Shows the extension fields of the data table in a GridView and lets an administrator add a new
 * field or change the length of an existing one. AttachChildControls checks the permission, finds
 * the template's controls, wires the grid and button events, builds the columns and binds the
 * data. Adding, editing, cancelling and updating each either call DataExtend.CreateOrUpdateDbField
 * or change the grid's EditIndex. Each then calls GridDataBind, so the grid is rebuilt from the
 * provider's current field list and the row in edit mode always follows EditIndex.
 */
using System;

using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Data;

namespace Meta.Web.UI
{
    public class AdminDbFields : BaseTemplateControl
    {        
        private GridView gridView;
        private TextBox txtName;
        private TextBox txtLength;
        private Button btCreate;

        public AdminDbFields()
        {
            // The markup for this control is the dbfields.ascx template, resolved through UIUtils.
            this.FileUrl = UIUtils.ResolveControlUrl("dbfields.ascx");
        }
        protected override void AttachChildControls()
        {
            // The access check runs before any control is looked up or bound; the numbers are
            // passed as they stand.
            Passport.Permissions.AccessCheck(9002, 3);
            this.txtName = this.FindControl("txtName") as TextBox;
            this.txtLength = this.FindControl("txtLength") as TextBox;
            this.gridView = this.FindControl("gridView") as GridView;
            this.btCreate = this.FindControl("create") as Button;

            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            this.gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            this.gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            this.gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);
            // The create button may be missing from the template, so its handler is wired only
            // when it is found.
            if (this.btCreate != null)
            {
                this.btCreate.Click += new EventHandler(btCreate_Click);
            }
            // Columns must exist before the first bind because InitGridView turns
            // AutoGenerateColumns off.
            this.InitGridView();
            this.GridDataBind();
            SiteMap.AddNode("管理扩展字段", Urls.GetUrl("dbfields"));

        }

        void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                DbFieldInfo f = new DbFieldInfo();
                f.FieldName = this.txtName.Text;
                // 50 is the fallback value passed to TypeParse.ToInt for the length text.
                f.Length = TypeParse.ToInt(this.txtLength.Text,50);
                DataExtend.CreateOrUpdateDbField(f, ActionType.Add);
                this.GridDataBind();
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
                // In the row being edited, the name TextBox that the BoundField renders is
                // disabled, so only Length can change and the name still identifies which field to
                // update.
                if (e.Row.DataItemIndex == this.gridView.EditIndex)
                {
                    TextBox filename = e.Row.Cells[0].Controls[0] as TextBox;
                    filename.Enabled = false;
                }

            } 
        }
        
        private void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            { 
                // Cells 0 and 1 hold the edit TextBoxes for the name and length columns, in the
                // order InitGridView adds them.
                string f_name = ((TextBox)this.gridView.Rows[e.RowIndex].Cells[0].Controls[0]).Text;
                string f_length = ((TextBox)this.gridView.Rows[e.RowIndex].Cells[1].Controls[0]).Text;
                DbFieldInfo f = new DbFieldInfo();
                f.FieldName = f_name;
                f.Length = TypeParse.ToInt(f_length,50);
                DataExtend.CreateOrUpdateDbField(f, ActionType.Update);
                this.GridDataBind();
            }
            catch(Exception ex)
            {
                 PageHelper.RedirectErrorPage(ex);
            }
            // After an update the row leaves edit mode and the grid is bound again; on success
            // this is the second bind, since the try block has already bound once.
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
            // NewEditIndex is the row whose edit link was clicked; rebinding renders that row with
            // TextBoxes.
            this.gridView.EditIndex = e.NewEditIndex;
            this.GridDataBind();            
        }

        protected void GridDataBind()
        {
            // The first three provider fields are always left out, e.g. 8 returned fields give
            // dataFields of 5 entries, fields[3] to fields[7].
            DbFieldInfo[] fields =DataHelper.DataProvider.GetTableFields();
            DbFieldInfo[] dataFields = new DbFieldInfo[fields.Length - 3];
            for (int i = 0; i < dataFields.Length; i++)
            {
                dataFields[i] = fields[i+3];
            }
            this.gridView.DataSource = dataFields;
            this.gridView.DataBind();
        }
        protected void InitGridView()
        {
            this.gridView.AutoGenerateColumns = false; 
            // Clearing first keeps the columns from being added twice when this runs again on a
            // later request.
            this.gridView.Columns.Clear();
            BoundField field = new BoundField();
            field.DataField = "FieldName";
            field.HeaderText = this.GetLang("Name");
            this.gridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "Length";
            field.ItemStyle.Width = 60;
            field.HeaderText = "长度";
            this.gridView.Columns.Add(field);

            // This column supplies the edit, update and cancel links that raise RowEditing,
            // RowUpdating and RowCancelingEdit.
            CommandField commandField = new CommandField();
            commandField.ItemStyle.Width = 60;
            commandField.ButtonType = ButtonType.Link;            
            commandField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            commandField.CancelText = this.GetLang("cancel");
            commandField.EditText = this.GetLang("alter");
            commandField.UpdateText = this.GetLang("ok");
            // With their own validation group, these links only trigger validators in the "none"
            // group, so validators on the create form don't block them.
            commandField.ValidationGroup = "none";
            commandField.ShowCancelButton = true;            
            commandField.ShowEditButton = true;
            this.gridView.Columns.Add(commandField);
        }
    }
}
