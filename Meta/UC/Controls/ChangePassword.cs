/*
 * Lets the signed-in user change their password. AttachChildControls binds the template's text
 * boxes and button and shows the user name. The click handler then checks the old password and the
 * length of the new one before saving it. After a successful change, every enabled passport item
 * in the configuration is told about the new password. Any text those calls put into the shared
 * message string is appended to the success dialog.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.Security;

using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.UC.Controls
{
    public class ChangePassword : Meta.Controls.BaseTemplateControl
    {
        Literal litUserName;
        TextBox txtOld;
        TextBox txtNew;
        TextBox txtRnew;
        Button btOk;
        /// <summary>
        /// Set in AttachChildControls and read later by the click handler, so the handler relies on
        /// that method having run first in the same request.
        /// </summary>
        Meta.Web.CurrentContext context;
        Meta.Passport.User changeUser;
        public ChangePassword()
        {
            this.FileUrl = "skins/ucenter/chanagepassword.ascx";
        }
        protected override void AttachChildControls()
        {
            Page.Session["___location"] = "个人设置";
            context = MContext.Current ;
            changeUser = context.User;
            txtOld = FindControl("txtOld") as TextBox;
            txtNew = FindControl("txtNew") as TextBox;
            txtRnew = FindControl("txtRnew") as TextBox;
            litUserName = FindControl("litUserName") as Literal;
            btOk = FindControl("btOk") as Button;
            btOk.Click += new EventHandler(btOk_Click);
            litUserName.Text = changeUser.UserName;
        }

        void btOk_Click(object sender, EventArgs e)
        {
            // b carries success through the steps; assigning it inside the if lets a wrong old
            // password skip the length check and keep its own message.
            bool b=true;
            string msg = "";
            if (!(b = Users.ValidateUser(context.UserName, txtOld.Text)))
            {
                msg = MContext.GetString("err_passwordinvalid");
            }
            if (b)
            {
                // Example: with a minimum of 6, a password of 5 or 21 characters fails, and the
                // error text is formatted with that minimum.
                if (txtNew.Text.Length < Users.MinRequiredPasswordLength || txtNew.Text.Length > 20)
                {
                    b = false;
                    msg = string.Format( MContext.GetString("reg_passwordinvalid") ,Users.MinRequiredPasswordLength);
                }
            }
            if (b)
            {
                changeUser.ChangePassword(changeUser.UserName, txtNew.Text);
                PassportConfiguration config = PassportConfiguration.GetConfig;
                string message = "";
                List<Passport> passport = config.Items;
                if (config.Enable)
                {
                    foreach (Passport p in passport)
                    {
                        if (p.Enable)
                        {
                            IPassport assembly = p.GetAssembly;
                            if (assembly != null)
                            {
                                assembly.Set(PassportKey.ChangePassword, changeUser.UserName, txtNew.Text, 0, ref message);
                            }
                        }
                    }
                }
                Messages.ShowDialog("修改密码成功!"+message);
            }
            else
            {
                Messages.ShowDialog(msg);
            }
        }
    }
}
