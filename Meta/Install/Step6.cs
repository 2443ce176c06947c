/*
 * Collects the administrator's user name, password and e-mail from its user control and keeps them
 * in cookies, where Step7 reads them when creating the account.
 */
using System;
using System.Web.UI.WebControls;
namespace Meta.Install
{
    public class Step6 : Step
    {
        TextBox txtUser;
        TextBox txtPassword;
        TextBox txtPasswordconfirm;
        TextBox txtEmail;
         
        #region 初始化

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The boxes are found inside the loaded user control here, so Next relies on OnLoad
            // having run.
            this.txtUser = this.FindControl("txtUser") as TextBox;
            this.txtPassword = this.FindControl("txtPassword") as TextBox;
            this.txtPasswordconfirm = this.FindControl("txtPasswordconfirm") as TextBox;
            this.txtEmail = this.FindControl("txtEmail") as TextBox;
            
        }

        #endregion
         
        #region 变量

        public override void Next()
        {
            InstallPage.SetCookie("admin_username", txtUser.Text);
            InstallPage.SetCookie("admin_password", txtPassword.Text);
            InstallPage.SetCookie("admin_email", txtEmail.Text);

            // Moves to the next step and reruns the page through Server.Transfer; Previous does
            // the same one step back.
            InstallPage.StepNum++;
            Page.Server.Transfer(Page.Request.Path);
        }

        public override void Previous()
        {
            InstallPage.StepNum--;
            Page.Server.Transfer(Page.Request.Path);
        }

        #endregion

       
    }
    
}
