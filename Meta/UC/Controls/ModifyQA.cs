/*
 * Lets the signed-in user view and change their password question and answer. AttachChildControls
 * fills the text boxes from the user only on the first request, so typed values survive the
 * postback. btOK_Click saves the question and the answer through Users.ChangeProperty, one
 * property per call.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC.Controls
{
    public class ModifyQA : BaseTemplateControl
    {
        Literal litUserName;
        TextBox txtQ, txtA;
        Button btOK;

        Meta.Web.CurrentContext context;
        User changeUser;

        public ModifyQA()
        {
            this.FileUrl = "skins/ucenter/ModifyQA.ascx";
        }

        protected override void AttachChildControls()
        {
            this.Page.Session["___location"] = "个人设置";

            context = MContext.Current;
            // Captured in AttachChildControls; the click handler writes through this same User
            // object.
            changeUser = context.User;

            litUserName = this.FindControl("litUserName") as Literal;

            txtQ = this.FindControl("txtQ") as TextBox;
            txtA = this.FindControl("txtA") as TextBox;

            btOK = (Button)this.FindControl("btOk");
            btOK.Click += new EventHandler(btOK_Click);

            litUserName.Text = changeUser.UserName;

            if (!this.Page.IsPostBack)
            {
                txtQ.Text = changeUser.PasswordQuestion;
                txtA.Text = changeUser.PasswordAnswer;
            }

        }

        void btOK_Click(object sender, EventArgs e)
        {
            Users.ChangeProperty(changeUser, "PasswordQuestion", txtQ.Text);
            Users.ChangeProperty(changeUser, "PasswordAnswer", txtA.Text);
        }
    }
}
