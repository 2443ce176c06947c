/*
 * Lets a user set a new password from a reset link identified by verifystr in the query string.
 * AttachChildControls checks the PasswordVerify record before wiring the form: a missing record,
 * an already used or expired record, or a missing user all redirect to the space page. The click
 * handler then checks the user name, the password length and the confirmation before changing the
 * password.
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
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class ResetPassword : BaseTemplateControl
    {
        private TextBox txtUser;
        private TextBox txtNew;
        private TextBox txtRnew;
        private Button btOk;
        /// <summary>
        /// These are set in AttachChildControls and read by btOk_Click. The whole check repeats on
        /// every request, the postback included, so the click handler always sees a verified user.
        /// </summary>
        private Meta.Web.CurrentContext context;
        private Meta.Passport.User changeUser;
        private string verifystr;
        private Meta.Passport.PasswordVerify pver;
        public ResetPassword()
        {
            FileUrl = "skins/ucenter/resetpassword.ascx";
        }

        protected override void AttachChildControls()
        {
            context = MContext.Current;
            verifystr = context.QueryString["verifystr"];
            pver = Meta.Passport.PasswordVerify.GetPasswordVerify(verifystr, true);
            if (pver == null)
            {
                Page.Response.Redirect(Urls.GetUrl("space"));
                return;
            }

            DateTime dateForget = pver.CreateDate.AddDays(3);
            // A link stays usable for three days after creation and only while Request is 0. For
            // example, a link created at hour 0 is refused after hour 72.
            if (pver.Request > 0 || DateTime.Now > dateForget)
            {
                Page.Response.Redirect(Urls.GetUrl("space"));
                return;
            }
            changeUser = Meta.Passport.Users.GetUser(pver.UserId);
            if (changeUser == null)
            {
                Page.Response.Redirect(Urls.GetUrl("space"));
                return;
            }
            txtUser = FindControl("txtUser") as TextBox;
            txtNew = FindControl("txtNew") as TextBox;
            txtRnew = FindControl("txtRnew") as TextBox;
            btOk = FindControl("btOk") as Button;
            btOk.Click += new EventHandler(btOk_Click);
        }

        void btOk_Click(object sender, EventArgs e)
        {
            // The typed name must equal the stored user name exactly, case included.
            if (changeUser.UserName != txtUser.Text)
            {
                Messages.ShowDialog("用户名不正确");
                return;
            }
            // The length must be between MinRequiredPasswordLength and 20 inclusive. With a
            // minimum of 6, lengths 6 through 20 pass.
            if (txtNew.Text.Length < Meta.Passport.Users.MinRequiredPasswordLength || txtNew.Text.Length > 20)
            {
                Messages.ShowDialog(string.Format(MContext.GetString("reg_passwordinvalid"), Meta.Passport.Users.MinRequiredPasswordLength));
                return;
            }

            if (txtNew.Text != txtRnew.Text)
            {
                Messages.ShowDialog("两次输入的密码不一致");
                return;
            }
            changeUser.ChangePassword(changeUser.UserName, txtNew.Text);
            Page.Response.Redirect(Urls.GetUrl("space"));
        }
    }
}
