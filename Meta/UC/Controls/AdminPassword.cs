/*
 * Admin page for setting another member's password. AttachChildControls checks the caller's
 * permission, loads the member from the userid query value, goes to the error page when there is
 * none, and wires the form. The OK handler checks the new password's length and then either
 * changes it and returns to the user list or shows a message.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Web.Security;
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
    public class AdminPassword : BaseTemplateControl
    {
        private Literal litUserName;
        private TextBox txtNew;
        private TextBox txtRnew;
        private Button btOk;
        private Meta.Web.CurrentContext context;
        private Meta.Passport.User changeUser;
        public AdminPassword(){
            FileUrl = "skins/ucenter/adminPassword.ascx";
        }

        protected override void AttachChildControls()
        {
            context = MContext.Current;
            Validator.Check(Meta.Web.Security.PermissionAccess.Delete);
            int userid = context.GetIntFromQueryString("userid");
            changeUser = Meta.Passport.Users.GetUser(userid);
            // An unknown userid sends the caller to the error page with a message.
            if (changeUser == null)
                Messages.RedirectErrorPage("会员不存在!");

            txtNew = FindControl("txtNew") as TextBox;
            txtRnew = FindControl("txtRnew") as TextBox;
            litUserName = FindControl("litUserName") as Literal;
            btOk = FindControl("btOk") as Button;
            btOk.Click += new EventHandler(btOk_Click);
            litUserName.Text = changeUser.UserName;
            // Adds the user-list link and this command to the breadcrumb.
            SiteMap.AddNode(MContext.GetString("title_manageusers"), Urls.GetUrl("manageusers"));
            SiteMap.AddNode(MContext.GetString("cmd_chanagepassword"));
        }

        void btOk_Click(object sender, EventArgs e)
        {
            bool isok = true;
            string msg = "";
            // Accepts lengths from the configured minimum up to 20. With a minimum of 6, a 5- or
            // 21-character password is refused, and the message shows the minimum.
            if (txtNew.Text.Length < Meta.Passport.Users.MinRequiredPasswordLength || txtNew.Text.Length > 20)
            {
                isok = false;
                msg = string.Format(MContext.GetString("reg_passwordinvalid"), Meta.Passport.Users.MinRequiredPasswordLength);
            }

            if (isok)
            {
                // Only the user name and the new password are passed; no old password is asked
                // for.
                changeUser.ChangePassword(changeUser.UserName, txtNew.Text);
                context.Redirect(Urls.GetUrl("manageusers"));
            }
            else
                Messages.ShowDialog(msg);
        }
    }
}
