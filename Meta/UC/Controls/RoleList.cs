/*
 * Manages roles from Meta.Passport.Roles in a grid loaded from the roleList skin.
 * AttachChildControls finds the grid, the name box and the buttons, wires their events, creates
 * the CheckedScript and binds the grid. Every GridDataBind rebuilds the columns before binding.
 * While rows bind, gridView_RowDataBound registers each row checkbox with selects and wires the
 * header checkbox to the select function. The create and delete handlers change the role store and
 * then rebind, so the grid shows the store as it is after the postback.
 */
using System;
using System.Text;
using System.ComponentModel;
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
using Meta.Web.UI;
using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class RoleList : BaseTemplateControl
    {
        System.Web.UI.WebControls.GridView gridView;
        /// <summary>
        /// Gathers the client ids of the row checkboxes. Its script is built under the function
        /// name set in AttachChildControls, and the header checkbox calls that function.
        /// </summary>
        CheckedScript selects;
        System.Web.UI.WebControls.Button btCreate;
        System.Web.UI.WebControls.Button btDel;
        System.Web.UI.WebControls.TextBox txtRoleName;
        public RoleList()
        {
            FileUrl = "skins/ucenter/roleList.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();
            gridView = FindControl("gridView") as System.Web.UI.WebControls.GridView;
            txtRoleName = FindControl("txtRoleName") as System.Web.UI.WebControls.TextBox;
            btCreate = FindControl("create") as System.Web.UI.WebControls.Button;
            btDel = FindControl("delete") as System.Web.UI.WebControls.Button;
            // gridView is used without a null check. The skin must therefore contain a GridView
            // with id gridView; only the buttons are optional.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            if (btCreate != null)
                btCreate.Click += new EventHandler(btCreate_Click);
            if (btDel != null)
            {
                // When the user cancels, the confirm returns false, which stops the postback and
                // so the delete.
                btDel.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                btDel.Click += new EventHandler(btDel_Click);
            }

            // selects must exist before GridDataBind runs, because row binding adds checkbox ids
            // to it.
            selects = new CheckedScript();
            // The name is built from ClientID in the same way as the onclick on the header
            // checkbox, so both refer to the same function.
            selects.FunctionName = this.ClientID + "_checked";

            GridDataBind();

            SiteMap.AddNode(MContext.GetString("title_manageroles"));
        }

        void btDel_Click(object sender, EventArgs e)
        {
            string error = "";
            for (int j = 0; j < gridView.Rows.Count; j++)
            {
                System.Web.UI.WebControls.GridViewRow row = gridView.Rows[j];
                System.Web.UI.WebControls.CheckBox cb = row.Cells[0].FindControl("check") as System.Web.UI.WebControls.CheckBox;
                if (cb != null && cb.Checked)
                {
                    // DataKeys follows row order, so index j gives the roleId of row j.
                    // InitGridView sets roleId as the key name.
                    int roleId = int.Parse(gridView.DataKeys[j].Value.ToString());
                    // A checked system role is skipped and the loop goes on with the other rows.
                    // error holds one fixed message, so one dialog appears however many system
                    // roles were checked.
                    if (!SystemRoles.InSystemRoles(roleId))
                        Meta.Passport.Roles.DeleteRole(Meta.Passport.Roles.GetRole(roleId));
                    else
                        error = "系统角色,不能删除!";
                }
            }

            // Rebinding after the deletes removes them from the grid before any dialog is shown.
            GridDataBind();
            if (error.Length > 0)
                Messages.ShowDialog(error);
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            try
            {
                // If CreateRole throws, its message is shown and the text box keeps its value.
                // Clearing the box and rebinding happen only after a successful create.
                Meta.Passport.Roles.CreateRole(new Meta.Passport.Role { RoleName = txtRoleName.Text });
                txtRoleName.Text = "";
                GridDataBind();
            }
            catch (Exception ex)
            {
                Messages.ShowDialog(ex.Message);
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Data rows get hover classes and checkbox registration. The header row gets the
            // select-all handler. Other row types are left alone.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                System.Web.UI.WebControls.CheckBox cb = e.Row.Cells[0].FindControl("check") as System.Web.UI.WebControls.CheckBox;
                if (cb != null)
                {
                    selects.AddControlId(cb.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                System.Web.UI.WebControls.CheckBox cb = e.Row.Cells[0].FindControl("check_all") as System.Web.UI.WebControls.CheckBox;
                if (cb != null)
                {
                    // Calls the function named in AttachChildControls with the header checkbox's
                    // checked state.
                    cb.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }

        protected void GridDataBind()
        {
            // Columns are set up before each bind. Without this the grid would have no
            // DataKeyNames, and btDel_Click could not read roleIds.
            InitGridView();

            gridView.DataSource = Meta.Passport.Roles.GetRoles();
            gridView.DataBind();

            // The script is built after DataBind, so it includes the checkbox ids gathered during
            // row binding.
            string tmpScript = selects.Script();

            // The block is registered at most once per page request, under the type's full name.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, tmpScript);
            }
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Clearing first keeps repeated GridDataBind calls from stacking duplicate columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "roleId" };

            TemplateField col;
            System.Web.UI.WebControls.HyperLinkField hyperField;
            System.Web.UI.WebControls.BoundField boundField;
            //checkbox
            col = new TemplateField();
            // The ids check and check_all are the ones that btDel_Click and gridView_RowDataBound
            // look up with FindControl.
            col.ItemTemplate = new SimpleTemplate(typeof(System.Web.UI.WebControls.CheckBox), "check");
            col.HeaderTemplate = new SimpleTemplate(typeof(System.Web.UI.WebControls.CheckBox), "check_all");
            col.ItemStyle.Width = 30;
            gridView.Columns.Add(col);

            //标题
            hyperField = new System.Web.UI.WebControls.HyperLinkField();
            hyperField.DataNavigateUrlFields = new string[] { "roleId" };
            // The roleEditor URL is used as a format string. A {0} in it, if present, is replaced
            // by the row's roleId.
            hyperField.DataNavigateUrlFormatString = Urls.GetUrl("roleEditor");
            hyperField.DataTextField = "roleName";
            hyperField.HeaderText = MContext.GetString("cpt_name");
            hyperField.ItemStyle.Width = 200;
            gridView.Columns.Add(hyperField);

            //描述
            boundField = new System.Web.UI.WebControls.BoundField();
            boundField.HeaderText = MContext.GetString("cpt_description");
            boundField.DataField = "Description";
            gridView.Columns.Add(boundField);

            //权限
            hyperField = new System.Web.UI.WebControls.HyperLinkField();
            hyperField.DataNavigateUrlFields = new string[] { "roleId" };
            // Uses the same format rule with the rolepermission URL. Every row shows the same
            // fixed link text.
            hyperField.DataNavigateUrlFormatString = Urls.GetUrl("rolepermission");
            hyperField.Text = MContext.GetString("cpt_permission");
            hyperField.ItemStyle.Width = 60;
            gridView.Columns.Add(hyperField);
        }
    }
}
