/*
 * Lets a user send a private message. On first load, a "uid" query-string value prefills and locks
 * the recipient field; clicking ok looks up the recipient by name and calls Pm.Send.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Member
{
    /// <summary>
    /// 发送短信
    /// </summary>
    public class Sendpm : FormPage
    {
        protected TextBox txtUser;
        protected TextBox txtBody;
        protected TextBox txtTitle;
        protected Button ok;
        protected Label info;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ok.Click += new EventHandler(ok_Click);

            if (!IsPostBack)
            {
                // Only positive uid values prefill the recipient.
                int uid = MContext.GetIntFromQueryString("uid");

                if (uid > 0)
                {
                    User user = Users.GetUser(uid);

                    if (!user.IsAnonymousUser)
                    {
                        txtUser.Text = user.UserName;
                        txtUser.ReadOnly = true;
                    }
                }
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            User user = Users.GetUser(txtUser.Text);

            if (user != null && !user.IsAnonymousUser)
            {
                Pm.Send(1, txtTitle.Text, txtBody.Text, user.UserId);

                // Only the recipient field is cleared and unlocked after sending; title and body
                // keep their text.
                txtUser.Text = "";
                txtUser.ReadOnly = false;

                PageHelper.ShowMessageBox("发送成功!");
            }
            else
            {
                // For an unknown or anonymous recipient nothing is sent, and the error appears in
                // the info label.
                info.Text = "用户不存在!";
            }
        }
    }
}
