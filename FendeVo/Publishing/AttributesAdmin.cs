/*
 * Lists, creates, edits and deletes the custom attribute records of one channel in a GridView
 * whose columns are built in code. The channel comes from the channelId query value.
 * AttachChildControls checks admin rights, finds the skin controls, wires the grid and button
 * events, builds the columns, binds the rows and adds breadcrumb nodes. Every change goes through
 * CustomAttributes.FieldAccess with a Create, Update or Delete action and is followed by
 * GridDataBind, which reloads the rows from CustomAttributes.GetFields(channelId). The handlers
 * address cells by position, so they depend on the column order set in InitGridView.
 */
using System;
using System.Text;

using System.IO;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal.Channels;
using FendeVo.Controls;

namespace FendeVo.Publishing
{
    public class AttributesAdmin : BaseTemplateControl
    {
        private GridView gridView;
        private TextBox txtName;
        private InputTypeList inputtypeList;
        private TextBox typeCode;
        private Button btCreate;
        /// <summary>
        /// Read on every request in AttachChildControls; the create, delete and bind paths all
        /// scope their work to this value.
        /// </summary>
        private int channelId;

        public AttributesAdmin()
        {
            FileUrl = "skins/attributes.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.ChannelAdmin);
            channelId = MContext.Current.GetIntFromQueryString("channelId");

            // A value of -1 is what the code treats as a missing or unreadable channelId, and it
            // sends the user to the error page.
            if (channelId == -1)
            {
                Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
            }

            txtName = this.FindControl("txtName") as TextBox;
            inputtypeList = this.FindControl("InputType") as InputTypeList;
            typeCode = this.FindControl("typeCode") as TextBox;
            gridView = this.FindControl("gridView") as GridView;
            btCreate = this.FindControl("create") as Button;

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);

            // The create button is optional in the skin, so its handler is attached only when the
            // control exists; the grid is used without such a check.
            if (btCreate != null)
            {
                btCreate.Click += new EventHandler(btCreate_Click);
            }
            // Columns must exist before binding because AutoGenerateColumns is turned off in
            // InitGridView.
            InitGridView();
            GridDataBind();

            Channel c = ChannelManager.GetChannel(channelId);

            // When the channel is not found, pId is -1, so the breadcrumb links to
            // channellist?parentid=-1.
            int pId = c == null ? -1 : c.ParentId;

            SiteMap.AddNode(ResourceManager.GetString("title_managechannels"),
                    Urls.GetUrl("channellist") + "?parentid=" + pId);

            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                AttributeItem field = new AttributeItem();
                // SortId is filled with channelId, the same value GridDataBind passes to GetFields
                // when it lists the rows.
                field.SortId = channelId;
                field.AttributeName = txtName.Text;
                field.AttributeField = "";
                field.InputType = inputtypeList.InputType;
                field.SelectType = typeCode.Text;
                CustomAttributes.FieldAccess(field, ObjectAction.Create);

                // The inputs are cleared only after FieldAccess returns, so text stays in the
                // boxes when creation throws.
                txtName.Text = "";
                typeCode.Text = "";

                GridDataBind();
            }
            catch
            {
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // In the row being edited, the InputType column's edit box is hidden and its text
                // is shown as plain text. Only the name and the value list can be changed, which
                // matches RowUpdating reading cells 0 and 2.
                if (e.Row.DataItemIndex == gridView.EditIndex)
                {
                    TextBox txtbox = (TextBox)e.Row.Cells[1].Controls[0];
                    txtbox.Visible = false;
                    e.Row.Cells[1].Text = txtbox.Text;
                }
                else
                {
                    // Rows not in edit mode show the stored InputType value passed through
                    // MContext.GetString.
                    string name = e.Row.Cells[1].Text;
                    e.Row.Cells[1].Text = MContext.GetString(name);
                }

                // In view mode a link-style CommandField holds Edit, a separator and Delete, so
                // index 2 is the delete link. In edit mode index 2 is Cancel, so the text is
                // compared before the confirm prompt is attached.
                LinkButton linkButton = e.Row.Cells[3].Controls[2] as LinkButton;
                if (linkButton != null)
                {
                    if (linkButton.Text == MContext.GetString("cmd_delete"))
                    {
                        // If the user declines the confirm box, it returns false and no delete
                        // postback is sent.
                        linkButton.Attributes.Add("onclick", "return confirm('" +
                            MContext.GetString("msg_delselects") + "');");
                    }
                }
            }
        }

        private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // DataKeys holds the attributeid of each row, as set through DataKeyNames in
                // InitGridView.
                int iField = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());

                AttributeItem field = new AttributeItem();
                field.AttributeId = iField;

                CustomAttributes.FieldAccess(field, ObjectAction.Delete);

            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }

            GridDataBind();
        }

        private void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            {
                int iField = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                // The stored record is loaded first, so fields the grid does not edit, such as
                // InputType and SortId, keep their values on Update.
                AttributeItem field = CustomAttributes.GetField(iField);

                string value = ((TextBox)gridView.Rows[e.RowIndex].Cells[0].Controls[0]).Text;
                field.AttributeName = value;

                value = ((TextBox)gridView.Rows[e.RowIndex].Cells[2].Controls[0]).Text;
                field.SelectType = value;

                CustomAttributes.FieldAccess(field, ObjectAction.Update);
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }

            // Resetting EditIndex to -1 returns every row to view mode before the rebind.
            gridView.EditIndex = -1;
            GridDataBind();
        }

        private void gridView_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gridView.EditIndex = -1;
            GridDataBind();
        }

        private void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {
            gridView.EditIndex = e.NewEditIndex;
            GridDataBind();
        }

        protected void GridDataBind()
        {
            gridView.DataSource = CustomAttributes.GetFields(channelId);
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // InitGridView runs on every request, so the column set is cleared first rather than
            // appended a second time.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "attributeid" };

            BoundField field = new BoundField();
            field.DataField = "attributename";
            field.HeaderText = MContext.GetString("cpt_name");
            field.ItemStyle.Width = 100;
            gridView.Columns.Add(field);

            // Column positions matter: 0 is the name, 1 InputType, 2 SelectType and 3 the command
            // links.
            field = new BoundField();
            field.DataField = "InputType";
            field.HeaderText = MContext.GetString("cpt_InputType");
            gridView.Columns.Add(field);

            field = new BoundField();
            field.DataField = "SelectType";
            field.HeaderText = MContext.GetString("cpt_valueenum");
            gridView.Columns.Add(field);

            CommandField cf = new CommandField();
            cf.ItemStyle.Width = 60;
            cf.ButtonType = ButtonType.Link;
            cf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            cf.CancelText = MContext.GetString("cmd_cancel");
            cf.DeleteText = MContext.GetString("cmd_delete");
            cf.EditText = MContext.GetString("cmd_edit");
            cf.UpdateText = MContext.GetString("cmd_ok");
            // A separate validation group keeps validators outside it from blocking edit, update
            // or delete postbacks.
            cf.ValidationGroup = "none";
            cf.ShowCancelButton = true;
            cf.ShowDeleteButton = true;
            cf.ShowEditButton = true;

            gridView.Columns.Add(cf);
        }
    }
}
