/*
 * Walks the current user through changing their email in steps kept in ViewState["setp"]. First
 * the password is checked, then the email row is shown prefilled with the current address, and a
 * later click saves the new value through Users.ChangeProperty. The rows vps, qa and email are
 * shown or hidden to match the step.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Member
{
    /// <summary>
    /// 修改邮箱
    /// </summary>
    public class ChangeEmail : FormPage
    {
        protected HtmlTableRow vps;
        protected HtmlTableRow qa;
        protected HtmlTableRow email;
        protected TextBox password;
        protected Meta.Web.UI.DDropDownList q;
        protected TextBox a;
        protected TextBox temail;
        protected Button next;

        protected override void OnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                qa.Visible = false;
                email.Visible = false;
                // Step "0" is set only on the first request; later postbacks read it back in
                // next_Click, which fails if ViewState does not carry it.
                this.ViewState["setp"] = "0";
            }

            // The handler is attached on every load, postbacks included, because event
            // subscriptions are not kept between requests.
            next.Click += new EventHandler(next_Click);
        }

        void next_Click(object sender, EventArgs e)
        {
            User user = Users.GetUser(Users.CurrentUser.UserName);

            string setp = this.ViewState["setp"].ToString();

            if (setp == "0")
            {
                if (!Users.ValidateUser(Users.CurrentUser.UserName, password.Text))
                {
                    PageHelper.ShowDialog("密码不正确。", this);
                }
                else
                {
                    vps.Visible = false;
                    email.Visible = true;
                    // A correct password jumps straight to step "2", so the question-and-answer
                    // step "1" is not used on this path.
                    this.ViewState["setp"] = "2";
                    temail.Text = user.Email;
                }
            }

            // setp is read once before the branches, so a click that moves from "0" to "2" does
            // not also run the save below in the same request.
            if (setp == "1")
            {
                if (user.PasswordQuestion == q.SelectedItem.Text && user.PasswordAnswer == a.Text)
                {
                    qa.Visible = false;
                    email.Visible = true;
                    this.ViewState["setp"] = "2";
                    next.Text = "确定";
                }
                else
                {
                    PageHelper.ShowDialog("密保问题或答案不正确。", this);
                }
                return;
            }

            if (setp == "2")
            {
                Users.ChangeProperty(user, "email", temail.Text);

                PageHelper.ShowDialog("设置成功。", this);
            }
        }
    }
}
