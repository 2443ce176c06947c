/*
 * An admin form that creates a user. AttachChildControls checks the permission, finds the form
 * controls, applies the site's configured username and password patterns, wires the ok button, and
 * records the page in Personals and the site map. On ok, Users.CreateUser is called with the
 * selected group and Verified status. On success the group's roles are granted, the usertype
 * property is stored, and the browser is redirected to the user list filtered by that group.
 * Otherwise a dialog shows the localized creation status.
 */
using System;
using System.Text;

using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class CreateUser : BaseTemplateControl
    {        
        MetaTextBox txtID;
        MetaTextBox txtPass;
        TextBox txtEmail;
        TextBox txtNick;
        TextBox usertype;
        Button ok;
        UserGroupDropDownList groups;
        public CreateUser()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("createuser.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9004, 1);
            this.usertype = this.FindControl("usertype") as TextBox;
            this.txtID = this.FindControl("txtID") as MetaTextBox;
            this.txtPass = this.FindControl("txtPass") as MetaTextBox;
            this.txtEmail = this.FindControl("txtEmail") as TextBox;
            this.txtNick = this.FindControl("txtNick") as TextBox;
            this.ok = this.FindControl("ok") as Button;
            groups = this.FindControl("groups") as UserGroupDropDownList;

            // The site-wide patterns replace the text boxes' own ValidationExpression only when
            // they are not empty.
            string idExpression = SiteConfig.GetConfig().UsernameExpression;
                string passwordExpression = SiteConfig.GetConfig().PasswordExpression;
                if (!string.IsNullOrEmpty(idExpression))
                {
                    this.txtID.ValidationExpression = idExpression; 
                }
                if (!string.IsNullOrEmpty(passwordExpression))
                {
                    this.txtPass.ValidationExpression = passwordExpression; 
                }
            
            this.ok.Click += new EventHandler(ok_Click);            
            Personals.Set(this.GetLang("Create", " user"), this.Page.Request.Path);
            SiteMap.AddNode(this.GetLang("Create", " user"));
        }

        void ok_Click(object sender, EventArgs e)
        {
            UserCreateStatus s;                      
            // The same group id is used for the new user, for the role lookup and in the redirect
            // query.
            int gid = this.groups.SelectedId;
            User nUser = Users.CreateUser(this.txtID.Text, this.txtNick.Text, this.txtPass.Text,
                    this.txtEmail.Text, "", "",gid, (int)UserStatus.Verified,out s);
            // nUser is used only when the status is Created.
            if (s == UserCreateStatus.Created)
            {
                int[] roles = RolesInUserGroup.RolesForUserGroup(gid);
                Roles.AddUsersToRoles(new int[] { nUser.UserId }, roles);
                // 0 is the fallback value passed to TypeParse.ToInt for the usertype text.
                Users.ChangeProperty(nUser, "usertype", TypeParse.ToInt(this.usertype.Text, 0));
                this.Page.Response.Redirect(Urls.GetUrl("userlist") + "?gid=" + gid);
            }
            else
            {
                // The status enum member's name is used as the resource key for the error text.
                DivDialog.ShowDialog("Error：" + ResourceLoader.GetString(s.ToString()),"");
            }
        }
    }
}
