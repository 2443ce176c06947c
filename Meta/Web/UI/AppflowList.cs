/*
 * Shows the approval flows in a grid for administrators and lets them open or delete each one.
 * AttachChildControls checks access, wires the grid's events, builds the columns in code and binds
 * them to Approvals.GetAppflows. A delete posts back through RowDeleting, which removes the flow
 * and then binds the grid again. Column order is state that two methods share: RowDataBound finds
 * the delete link by cell index 4, so InitGridView and that handler must change together.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class AppflowList : BaseTemplateControl
    {
        /// <summary>
        /// Found in the template by the id "gridView" and set in AttachChildControls. Every other
        /// method uses it.
        /// </summary>
        private GridView gridView;

        public AppflowList()
        {
            FileUrl = UIUtils.ResolveControlUrl("appflowlist.ascx");
        }

        /// <summary>
        /// Access is checked first. The handlers and columns are set before GridDataBind so that
        /// every bound row gets the delete confirmation.
        /// </summary>
        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(PermissionKey.manager_approvalflow, 1);

            gridView = this.FindControl("gridView") as GridView;

            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            InitGridView();
            GridDataBind();

            SiteMap.AddNode("审核流程");
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 4 holds the Delete ButtonField, which is the fifth column added in
                // InitGridView. Its first control is the rendered link.
                LinkButton linkButton = (e.Row.Cells[4].Controls[0]) as LinkButton;
                DivDialog.RegistPostBackConfirm(linkButton, GetLang("Are you sure you want to delete") + "?");
            }
        }

        /// <summary>
        /// The built-in Delete command works on a grid bound through DataSource only because
        /// RowDeleting is handled here. The id comes from DataKeys, which are filled from the "id"
        /// field. Any failure is shown in a dialog, and the grid is rebound either way.
        /// </summary>
        private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                Approvals.UpdateAppflow(Approvals.GetAppflow(id), ActionType.Delete);
            }
            catch (Exception e1)
            {
                DivDialog.ShowDialog(e1.Message, "");
            }
            GridDataBind();
        }

        protected void GridDataBind()
        {
            gridView.DataSource = Approvals.GetAppflows();
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            // DataKeyNames must name the "id" field, because RowDeleting reads each row's key from
            // it.
            gridView.DataKeyNames = new string[] { "id" };

            BoundField field = new BoundField();
            field.HeaderText = "ID";
            field.DataField = "id";
            field.ItemStyle.Width = 30;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            field = new BoundField();
            field.HeaderText = GetLang("Name");
            field.DataField = "name";
            field.ItemStyle.Width = 120;
            gridView.Columns.Add(field);

            field = new BoundField();
            field.HeaderText = "流程";
            field.DataField = "FlowRole";           
            gridView.Columns.Add(field);

            HyperLinkField editField = new HyperLinkField();
            editField.Text = GetLang("Setting");
            editField.DataNavigateUrlFields = new string[] { "id" };
            // For a flow with id 7, the link is the appflowedit URL followed by "?id=7".
            editField.DataNavigateUrlFormatString = Urls.GetUrl("appflowedit") + "?id={0}";
            editField.ItemStyle.Width = 30;
            editField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(editField);

            ButtonField delField = new ButtonField();
            delField.ButtonType = ButtonType.Link;
            delField.CommandName = "Delete";
            delField.Text = GetLang("Delete");
            delField.ItemStyle.Width = 30;
            delField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(delField);
        }
    }
}
