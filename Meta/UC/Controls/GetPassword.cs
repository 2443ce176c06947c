/*
 * Three-step password recovery: a user-name panel, then a security-question panel, then a done
 * panel. The first button looks the user up and shows their question. The second checks the
 * answer, creates a reset verification, builds the reset link and mails it from the resetpass
 * template, redirecting straight to the link when sending fails. Each step looks the user up again
 * from the name box, which keeps its text across postbacks.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.Security;
using Meta.Web.Security;
using Meta.Passport;


namespace Meta.UC.Controls
{
    public class GetPassword : BaseTemplateControl 
    {
        Panel panUser;
        Panel panQues;
        Panel panOk;
        TextBox txtUsername;
        Label lbQues;
        TextBox txtAn;
        Button btUsername;
        Button btQues;
        public GetPassword()
        {
            FileUrl = "skins/ucenter/getpassword.ascx";
        }
        protected override void AttachChildControls()
        {
            txtUsername = FindControl("txtUsername") as TextBox;
            txtAn = FindControl("txtAn") as TextBox;
            lbQues = FindControl("lbQues") as Label;
            panUser = FindControl("panUser") as Panel;
            panQues = FindControl("panQues") as Panel;
            panOk = FindControl("panOk") as Panel;
            btQues = FindControl("btQues") as Button;
            btQues.Click += new EventHandler(btQues_Click);
            btUsername = FindControl("btUsername") as Button;
            btUsername.Click += new EventHandler(btUsername_Click);
            // Only the user-name panel shows at first; the click handlers switch panels.
            panQues.Visible = false;
            panOk.Visible = false;
        }

        void btUsername_Click(object sender, EventArgs e)
        {
            Meta.Passport.User user = Users.GetUser(txtUsername.Text);
            // A returned user whose name equals Users.AnonymousUser counts as not found.
            if (user.UserName != Users.AnonymousUser)
            {
                panUser.Visible = false;
                panQues.Visible = true;
                lbQues.Text = user.PasswordQuestion;
            }
            else 
            {
                Web.Messages.ShowDialog("用户名不正确");
            }
        }
        void btQues_Click(object sender, EventArgs e)
        {
            Meta.Passport.User user = Users.GetUser(txtUsername.Text);
            // The answer must match exactly, case and spaces included.
            if ( txtAn.Text == user.PasswordAnswer)
            {
                panUser.Visible = false;
                panQues.Visible =false;
                panOk.Visible = true;
                // The verification string goes into the reset link. HostPath is prefixed so the
                // mailed link is absolute.
                PasswordVerify pwv = PasswordVerify.CreateVerify(user.UserId);
                string url = MContext.Current.HostPath + 
                    ResolveUrl( Meta.Urls.FormatUrl("resetpassUrl", pwv.VerifyStr ));

                try
                {
                    // Values filled into the resetpass template: site name, admin sender address,
                    // reset link, user name and current time.
                    Meta.Formatting.TextFormatting formatting = new Web.Formatting();
                    formatting.Add("SiteName", Meta.Web.Configuration.GeneralConfig.SiteTitle);
                    formatting.Add("adminemailfrom", Meta.Web.Configuration.GeneralConfig.GetValue("AdminEmail"));
                    formatting.Add("resetpassurl", url);
                    formatting.Add("username", user.UserName);
                    formatting.Add("datetime", DateTime.Now.ToString("y年M月d日h时s分"));

                    System.Net.Mail.MailMessage mail = Emails.CreateMail(Meta.Web.Configuration.Template.GetTemplate("resetpass"), formatting);
                    mail.To.Add(user.Email);
                    // When sending reports failure, the user is taken to the reset link directly.
                    if (!Emails.SendEmail(mail))
                    {
                        Context.Response.Redirect(url);
                    }
                }
                catch (Exception exp) {
                    // An error while building or sending the mail is only logged, and the done
                    // panel stays shown.
                    Meta.Diagnostics.Log.WriteError(DateTime.Now.ToString() + "\r\n发送邮件时发生错误:\r\n" + exp.ToString());
                }
            }
            else { Web.Messages.ShowDialog("问题答案不正确!"); }
        }
    }
}
