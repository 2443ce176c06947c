/*
 * Completes a password reset from the emailed verify link. OnLoad checks the verifystr token on
 * every request: it must exist and be at most three days old, on first display its Request must
 * not be positive, and on postback it must match the token kept in session; any failure redirects
 * to default.aspx. Only after all checks is the click handler attached; it checks the user name
 * and that both new passwords match, changes the password and drops the session token.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Contents;

namespace Meta.Member
{
    public class ResetPassword : FormPage
    {
        protected TextBox txtUser;
        protected TextBox  txtNew;
        protected TextBox txtRnew;
        protected Button btOk;
        protected System.Web.UI.WebControls.RegularExpressionValidator pe;

        private Meta.Passport.User changeUser;
        string verifystr;
        string verifyKey = "__resetpasswordverify";
        Meta.Passport.PasswordVerify pver;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SiteConfig config = SiteConfig.GetConfig();
            // The validator pattern comes from site config, so the form enforces the site's
            // password rule.
            pe.ValidationExpression = config.PasswordExpression;

            verifystr = MContext.QueryString["verifystr"];
            this.pver = Meta.Passport.PasswordVerify.GetPasswordVerify(verifystr,true);
            if(pver == null)
            {
                // Response.Redirect with one argument ends the response, so the lines after a
                // failed check do not run.
                Response.Redirect("default.aspx");
            }
            // Example: a token created at 10:00 on day 1 is rejected after 10:00 on day 4.
            DateTime sdate = pver.CreateDate.AddDays(3);
            if(DateTime.Now>sdate)
            {
                Response.Redirect("default.aspx");
            }
            if(!Page.IsPostBack)
            {
                if(pver.Request>0)
                {
                    Response.Redirect("default.aspx");
                }
                // The token is remembered at first display; postbacks are checked against this
                // copy, not against Request.
                Session[verifyKey] = verifystr;
            }
            else
            {
                string current = Session[verifyKey] as string;
                // A postback with no stored token, or with a different verifystr, is redirected
                // away.
                if(string.IsNullOrEmpty(current) || current != verifystr)
                {
                    Response.Redirect("default.aspx");
                }
            }
            changeUser = Meta.Passport.Users.GetUser(pver.UserId);
            if (changeUser == null)
            {
                Response.Redirect("default.aspx");
            }
            btOk.Click +=new EventHandler(btOk_Click);
        }

        void btOk_Click(object sender, EventArgs e)
        {
            if(changeUser.UserName!= txtUser.Text)
            {
                PageHelper.RedirectMessagePage(ResourceLoader.GetString("Wrong"),
                    ResourceLoader.GetString("Username", " Wrong")
				);
            }
            // Mismatched passwords show a dialog and leave the form for another try.
            if (txtNew.Text != txtRnew.Text)
            {
                PageHelper.ShowDialog("两次输入的密码不一致", this);
                return;
            }
            Meta.Passport.Users.ChangePassword(changeUser.UserName, txtNew.Text);
            // Removing the session token makes any later postback with the same token fail the
            // check in OnLoad.
            Session.Remove(verifyKey);
            PageHelper.RedirectMessagePage(ResourceLoader.GetString("Success"),
                    ResourceLoader.GetString("Set", " Passowrd", " Success"),
				"login.aspx");

        }
    }
}
