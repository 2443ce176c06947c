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
            Panel panel = this.FindControl("login") as Panel;
            Panel panel2 = this.FindControl("loged") as Panel;
            if (MContext.Current.IsAuthenticated)
            {
                panel.Visible = false;
            }
            else
            {
                panel2.Visible = false;
                ImageButton button = this.FindControl("btlogin") as ImageButton;
                button.Click += new ImageClickEventHandler(this.btlogin_Click);
            }
        }

        private void btlogin_Click(object sender, ImageClickEventArgs e)
        {
            TextBox box = this.FindControl("txtUser") as TextBox;
            TextBox box2 = this.FindControl("txtPass") as TextBox;
            Meta.Web.CurrentContext current = MContext.Current;
            if (Users.ValidateUser(box.Text, box2.Text))
            {
                current.User = Users.GetUser(box.Text);
                FormsAuthentication.SetAuthCookie(box.Text, false);
            }
            else
            {
                current.Redirect("~/login.aspx?err=1");
            }
        }
    }
}
