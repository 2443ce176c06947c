/*
 * Handles login inside a pop-up frame. On success it sets a forms-auth cookie and makes the parent
 * window navigate to a "ret" target. Credentials are checked first. Next the account's State must
 * be 1. Any failure message is shown as a dialog instead of navigating. The register button sends
 * the parent window to the registration page.
 */
namespace FendeVo.Controls
{
    using Meta.Web;
    using Meta;
    using Meta.Web.Controls;
    using Meta.Controls;
    using Meta.Web.Security;
    using Meta.Passport;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class PopLogin : BaseTemplateControl
    {
        private ImageButton btLogin;
        private ImageButton btReg;
        private TextBox txtPassword;
        private TextBox txtUser;

        protected override void AttachChildControls()
        {
            // Hard casts are used, so a template missing one of these IDs fails here with an
            // exception.
            this.txtUser = (TextBox) this.FindControl("txtUser");
            this.txtPassword = (TextBox) this.FindControl("txtPassword");
            this.btLogin = (ImageButton) this.FindControl("btLogin");
            this.btReg = (ImageButton) this.FindControl("btReg");
            this.btLogin.Click += new ImageClickEventHandler(this.btLogin_Click);
            this.btReg.Click += new ImageClickEventHandler(this.btReg_Click);
        }

        private void btLogin_Click(object sender, ImageClickEventArgs e)
        {
            string message = "";
            if (!Users.ValidateUser(this.txtUser.Text, this.txtPassword.Text))
            {
                message = "会员名或密码错误!";
            }
            else
            {
                Meta.Web.CurrentContext current = MContext.Current;
                // The context user and name are set before the State check, so they are set even
                // when the account is rejected. Only the cookie is withheld.
                current.User = Users.GetUser(this.txtUser.Text);
                current.UserName = this.txtUser.Text;
                if (current.User.State != 1)
                {
                    message = "会员未通过审核，请与管理员联系!";
                }
                else
                {
                    FormsAuthentication.SetAuthCookie(this.txtUser.Text, false);
                }
            }
            if (message.Length > 0)
            {
                Messages.ShowDialog(message);
            }
            else
            {
                // The return target is kept only if it is a root-relative path. It must start with
                // a single "/" and not with "//" or "/\". Anything else becomes empty, which the
                // browser treats as reloading the parent page.
                string r = base.Page.Request["ret"] ?? "";
                if (!r.StartsWith("/") || r.StartsWith("//") || r.StartsWith("/\\")) { r = ""; }
                // The target is JavaScript-string-encoded because it is placed inside a quoted
                // script literal.
                base.Page.Response.Write("<script>iframe:parent.window.location.href='" + System.Web.HttpUtility.JavaScriptStringEncode(r) + "';</script>");
            }
        }

        private void btReg_Click(object sender, ImageClickEventArgs e)
        {
            base.Page.Response.Write("<script>iframe:parent.window.location.href='/u/register.aspx';</script>");
        }
    }
}
