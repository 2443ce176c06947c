/*
 * Loads a template with two panels and shows the "loged" panel to signed-in users and the "login"
 * panel to everyone else. For anonymous visitors it wires the login button. The click handler
 * finds the user and password boxes, checks the credentials and sets a forms-auth cookie. A failed
 * check redirects to the site login page with err=1.
 */
namespace FendeVo.Controls
{
    using Meta.Web;
    using Meta;
    using Meta.Web.Controls;
    using Meta.Controls;
    using Meta.Web.Security;
    using Meta.Passport;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class UserTrack : BaseTemplateControl
    {
        public UserTrack()
        {
            this.FileUrl = "~/themes/controls/UserTrack.ascx";
        }

        protected override void AttachChildControls()
        {
            Panel loginPanel = this.FindControl("login") as Panel;
            Panel loggedInPanel = this.FindControl("loged") as Panel;
            if (MContext.Current.IsAuthenticated)
            {
                loginPanel.Visible = false;
            }
            else
            {
                loggedInPanel.Visible = false;
                ImageButton button = this.FindControl("btlogin") as ImageButton;
                // The click handler is only attached while the login panel is visible.
                button.Click += new ImageClickEventHandler(this.btlogin_Click);
            }
        }

        private void btlogin_Click(object sender, ImageClickEventArgs e)
        {
            // The text boxes are located at click time instead of being stored during
            // AttachChildControls.
            TextBox userBox = this.FindControl("txtUser") as TextBox;
            TextBox passwordBox = this.FindControl("txtPass") as TextBox;
            Meta.Web.CurrentContext current = MContext.Current;
            if (Users.ValidateUser(userBox.Text, passwordBox.Text))
            {
                // The user is set on the current context because the new cookie only takes effect
                // on later requests.
                current.User = Users.GetUser(userBox.Text);
                FormsAuthentication.SetAuthCookie(userBox.Text, false);
            }
            else
            {
                current.Redirect("~/login.aspx?err=1");
            }
        }
    }
}
