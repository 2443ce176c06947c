/*
 * Renders a comment form from a template and stores a submitted comment against the content id
 * taken from the "id" query value. AttachChildControls finds the template's child controls and
 * caches the current context that both click handlers read. For signed-in users it hides the login
 * fields and wires only the post button. Logging in validates the credentials and sets a forms
 * cookie. Posting HTML-encodes the body, saves a Comment through Comments.Access and redirects
 * back to the post page.
 */
namespace FendeVo.Controls
{
    using Meta.Web;
    using Meta;
    using Meta.Web.Common;
    using Meta.Web.Controls;
    using Meta.Controls;
    using Meta.Web.Security;
    using Meta.Passport;
    using System;
    using System.Web.Security;
    using System.Web.UI.WebControls;

    public class CommentEditor : BaseTemplateControl
    {
        /// <summary>
        /// Set in AttachChildControls; both click handlers read it, so the child controls must be
        /// attached before any click is handled.
        /// </summary>
        private Meta.Web.CurrentContext context;
        private Button btLogin;
        private Button btPost;
        private CheckBox ckAnon;
        private TextBox txtBody;
        private TextBox txtPassword;
        private TextBox txtUsername;

        public CommentEditor()
        {
            this.FileUrl = "~/themes/controls/comment.ascx";
        }

        protected override void AttachChildControls()
        {
            this.context = MContext.Current;
            this.txtBody = this.FindControl("txtBody") as TextBox;
            this.txtUsername = this.FindControl("txtUsername") as TextBox;
            this.txtPassword = this.FindControl("txtPassword") as TextBox;
            this.btPost = this.FindControl("btPost") as Button;
            this.btLogin = this.FindControl("btLogin") as Button;
            this.ckAnon = this.FindControl("ckAnon") as CheckBox;
            if (this.context.IsAuthenticated)
            {
                this.txtUsername.Visible = false;
                this.txtPassword.Visible = false;
                this.btLogin.Visible = false;
            }
            else
            {
                this.btLogin.Click += new EventHandler(this.btLogin_Click);
            }
            this.btPost.Click += new EventHandler(this.btPost_Click);
        }

        private void btLogin_Click(object sender, EventArgs e)
        {
            if (!this.context.IsAuthenticated)
            {
                if (Users.ValidateUser(this.txtUsername.Text, this.txtPassword.Text))
                {
                    this.context.User = Users.GetUser(this.txtUsername.Text);
                    // The false argument makes the forms cookie last only for the browser session
                    // rather than persist.
                    FormsAuthentication.SetAuthCookie(this.txtUsername.Text, false);
                }
                else
                {
                    // A failed login leaves the page through a redirect that carries err=1 instead
                    // of showing an inline message.
                    this.context.Redirect("~/login.aspx?err=1");
                }
            }
        }

        private void btPost_Click(object sender, EventArgs e)
        {
            // Only an exactly empty body is rejected; a body of spaces passes this check.
            if (this.txtBody.Text == "")
            {
                Messages.ShowDialog("请填写内容!");
                return;
            }
            Guid guidFromQueryString = this.context.GetGuidFromQueryString("id");
            Comment model = new Comment();
            model.ContentId = guidFromQueryString;
            model.Dateline = DateTime.Now;
            model.Subject = "";
            // The body is stored already encoded, so "<b>" is saved as "&lt;b&gt;".
            model.Content = this.Page.Server.HtmlEncode(this.txtBody.Text);
            model.UserIP = this.context.IPAddress;
            // The fixed anonymous name is used when the box is checked or the visitor is not
            // signed in; otherwise the user's nickname is stored.
            model.UserName = (this.ckAnon.Checked || !this.context.IsAuthenticated) ? "匿名" : this.context.User.NickName;
            Comments.Access(model, ObjectAction.Create);
            this.context.Redirect("~/post.aspx?id=" + guidFromQueryString.ToString());
        }
    }
}
