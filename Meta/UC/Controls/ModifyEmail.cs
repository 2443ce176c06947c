/*
 * Changes the signed-in user's email in two steps on one template. First, panValidate is shown,
 * and btNext_Click checks the validation code and the current password, then stores the user name
 * in session and swaps to panEmail. Next, btOK_Click accepts the new address only when that
 * session value equals the current user name. It clears the value, so each password check allows
 * one change, then saves the email property and redirects to the space page.
 */
using System;
using System.Web.UI.WebControls;

using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;

namespace Meta.UC.Controls
{
    public class ModifyEmail : Meta.Controls.BaseTemplateControl
    {
        TextBox txtName;
        TextBox txtPassword;
        TextBox txtValidate;
        TextBox txtEmail;
        Button btOK;
        Button btNext;
        Meta.Web.CurrentContext context;
        ValidateCode validateCode;
        Panel panValidate;
        Panel panEmail;
        
        public ModifyEmail()
        {
            this.FileUrl = "skins/ucenter/ModifyEmail.ascx";
        }
        protected override void AttachChildControls()
        {
            Page.Session["___location"] = "个人设置";
            this.context = MContext.Current;
            txtName = FindControl("txtName") as TextBox;
            txtPassword = FindControl("txtPassword") as TextBox;
            txtEmail = FindControl("txtEmail") as TextBox;
            txtValidate = FindControl("txtValidate") as TextBox;
            validateCode = FindControl("validateCode") as ValidateCode;
            panValidate = FindControl("panValidate") as Panel;
            panEmail = FindControl("panEmail") as Panel;
            btOK = (Button)FindControl("btOk");
            btNext = (Button)FindControl("btNext");

            btOK.Click += new EventHandler(btOK_Click);
            btNext.Click += new EventHandler(btNext_Click);

            // The email panel starts hidden and is shown only by btNext_Click after the password
            // check.
            panEmail.Visible = false;
        }

        void btNext_Click(object sender, EventArgs e)
        {
            if ( !validateCode.IsMatch())
                Web.Messages.RedirectErrorPage(MContext.GetString("reg_valicodeinvalid"));
            if (Users.ValidateUser(context.UserName, txtPassword.Text) )
            {
                Page.Session["___emailverified"] = context.UserName;
                panValidate.Visible =false;
                panEmail.Visible = true;
            }
            else
                Messages.RedirectErrorPage(MContext.GetString("err_passwordinvalid"));
        }

        void btOK_Click(object sender, EventArgs e)
        {
            // object.Equals tolerates a missing session entry: it reads as null, which does not
            // match a non-null user name, so skipping the first step leads to the error page.
            if (!object.Equals(Page.Session["___emailverified"], context.UserName))
            {
                Messages.RedirectErrorPage(MContext.GetString("err_passwordinvalid"));
                return;
            }
            Page.Session.Remove("___emailverified");
            Users.ChangeProperty(context.UserName,"email" ,txtEmail.Text);
            context.Redirect( Meta.Urls.GetUrl("space"));
        }
    }
}
