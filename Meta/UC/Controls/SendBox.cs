/*
 * Shows a short-message form in a popup and sends one message from the signed-in user to a
 * recipient named in the form. AttachChildControls finds the template's text boxes and send
 * button. When the userid query names an existing user, it also fills and locks the recipient box
 * with that user's name. The send handler builds the message from the subject and body boxes,
 * resolves the recipient by name, sends it and writes a script aimed at the parent window's popup.
 * The context field is set during attach and read in the handler.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using System.Web.UI;

using System.Web.UI.WebControls;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class SendBox:Meta.Controls.BaseTemplateControl
    {
        public SendBox()
        {
            this.FileUrl = "skins/ucenter/sendbox.ascx";
            // The page title is set in the constructor, before any child controls are attached.
            HtmlTitle.SetTitle("短消息");
        }

        private TextBox txtUser;
        private TextBox txtSubject;
        private TextBox txtBoy;
        private Button btSend;
        private int userId;

        Meta.Web.CurrentContext context;

        protected override void AttachChildControls()
        {
            context = MContext.Current;

            txtUser = this.FindControl("txtto") as TextBox;
            txtSubject = this.FindControl("Subject") as TextBox;
            txtBoy = this.FindControl("body") as TextBox;
            btSend = this.FindControl("send") as Button;

            userId =context.GetIntFromQueryString("userid");
            User u=Users.GetUser(userId);
            // Both checks must pass to prefill and lock the recipient; otherwise the box stays
            // editable for free entry.
            if (u != null&&userId>-1)
            {
                txtUser.Text = u.UserName;
                txtUser.Enabled = false;
            }

            btSend.Click += new EventHandler(btSend_Click);
        }

        void btSend_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            message.Subject = txtSubject.Text;
            message.Body = txtBoy.Text;
            message.FromUserId = context.User.UserId;

            // The recipient is found by the name in the box, not by the query id; an unknown name
            // returns without sending and without writing the closing script.
            User u = Users.GetUser(txtUser.Text);
            if (u == null)
                return;
           
                // The recipient list is a one-element array holding the resolved user's id.
                MessageAccess.Send(message, new int[] { u.UserId });
          
            this.Page.Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }
    }
}
