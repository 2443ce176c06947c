/*
 * Edits one role's name and description. AttachChildControls runs Validator.Check, loads the role
 * named by the roleid query value, fills the text boxes and adds site map nodes. Update writes the
 * boxes back to the role and saves it, then returns to the role list. Cancel returns to the list
 * without saving.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace Meta.UC.Controls
{
    public class RoleEditor : BaseTemplateControl
    {
        TextBox txtName;
        TextBox txtDescription;
        Button btUpdate;
        Button btCancel;
        Role role;
        /// <summary>
        /// Captured when the control is constructed and shared by both handlers.
        /// </summary>
        Meta.Web.CurrentContext context = MContext.Current;
        public RoleEditor()
        {
            this.FileUrl = "skins/ucenter/roleeditor.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();
            role = Roles.GetRole(context.GetIntFromQueryString("roleid"));
            // A roleid with no matching role goes to the not-found error page.
            if (role == null)
            {
                Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound));
            }
            txtName = FindControl("txtName") as TextBox;
            txtDescription = FindControl("txtDescription") as TextBox;
            btUpdate = (Button)FindControl("btUpdate");
            btCancel = (Button)FindControl("btCancel");

            btUpdate.Click += new EventHandler(btUpdate_Click);
            btCancel.Click += new EventHandler(btCancel_Click);
            txtName.Text = role.RoleName;
            txtDescription.Text = role.Description;
            SiteMap.AddNode(MContext.GetString("title_manageroles"), Urls.GetUrl("rolelist"));
            SiteMap.AddNode(role.RoleName);
        }

        void btCancel_Click(object sender, EventArgs e)
        {
            context.Context.Response.Redirect(Urls.GetUrl("rolelist"));
        }

        void btUpdate_Click(object sender, EventArgs e)
        {
            // The role loaded in AttachChildControls is changed in place, so this handler depends
            // on that method having run in the same request.
            role.RoleName = txtName.Text;
            role.Description = txtDescription.Text;
            Roles.UpdateRole(role);
            context.Context.Response.Redirect(Urls.GetUrl("rolelist"));
        }
    }
}
