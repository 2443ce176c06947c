/*
 * Drives a two-step password recovery form: the first panel asks for a user name, a second asks
 * for the account's email, and on a match a reset link is emailed and the final panel is shown.
 * OnLoad hides the second and final panels on every request and wires both buttons, so after a
 * postback only the click handler that runs decides which panel is visible. The email step reads
 * the user again from the user-name box, so that box's value must still be posted with the second
 * step. The link carries the token from PasswordVerify.CreateVerify and points at rspw.aspx.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using Meta;
using Meta.Controls;
using Meta.Generating;
using Meta.Passport;
using Meta.Contents;
using Meta.Member.Controls;
using System.Net.Mail;
using Meta.Formatting;


namespace Meta.Member
{
    public class GetPassword : FormPage
    {
        protected System.Web.UI.WebControls.Panel panUser;
        protected System.Web.UI.WebControls.Panel panQues;
        protected System.Web.UI.WebControls.Panel panOk;

        protected System.Web.UI.WebControls.TextBox txtUsername;
        protected System.Web.UI.WebControls.TextBox txtEmial;
        protected System.Web.UI.WebControls.Button btUsername;
        protected System.Web.UI.WebControls.Button btEmail;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            btEmail.Click += new System.EventHandler(btEmail_Click);
            btUsername.Click += new System.EventHandler(btUsername_Click);

            panQues.Visible = false;
            panOk.Visible = false;
        }

        private void btUsername_Click(object sender, EventArgs e)
        {
            var user = Users.GetUser(txtUsername.Text);
            // An unknown name is detected by comparing against the anonymous user name, not by a
            // null check.
            if (user.UserName != Users.AnonymousUser)
            {
                panUser.Visible = false;
                panQues.Visible = true;
            }
            else
                PageHelper.ShowMessageBox(this, "验证失败", "输入的用户名不正确！");
        }

        private void btEmail_Click(object sender, EventArgs e)
        {
            User u = Users.GetUser(txtUsername.Text);

            // The comparison is exact and case-sensitive, so an address typed with different
            // casing goes to the error branch.
            if (txtEmial.Text == u.Email)
            {
                panUser.Visible = false;
                panQues.Visible = false;
                panOk.Visible = true;
                // The panels switch before the mail is built, so the final panel shows even when
                // sending fails; such a failure is only logged in the catch below.
                var verify = PasswordVerify.CreateVerify(u.UserId);
                // The absolute link is the site base URL plus the page-resolved relative path,
                // with the verify string as the query value.
                string verifyLink = MContext.UrlBase + ResolveUrl("rspw.aspx?verifystr=" + verify.VerifyStr);
                try
                {
                    TextFormatting formatting = new TextFormatting();
                    var config = SiteConfig.GetConfig();
                    formatting.Add("SiteName", config.SiteTitle);
                    formatting.Add("resetpassurl", verifyLink);
                    formatting.Add("username", u.UserName);
                    formatting.Add("datetime", DateTime.Now.ToString("yyyy-MM-dd hh-ss")); 
                    // With no "getpwEmail" template configured, no mail is sent and nothing is
                    // logged.
                    var item = TemplateSettings.Get("getpwEmail");
                    if (item != null)
                    {
                        MailMessage mail = Emails.CreateMail(item, formatting);
                        mail.To.Add(u.Email);
                        Emails.SendEmail(mail);
                    }
                }
                catch (Exception ex)
                {
                    Meta.Diagnostics.Log.WriteError(DateTime.Now.ToString() + "\r\n邮件发送错误:\r\n" + ex.ToString());
                }
            }
            else
                PageHelper.ShowMessageBox(this, ResourceLoader.GetString("Wrong"), "输入的邮箱不正确！");
        }
    }
}
