/*
 * Drives a popup confirmation dialog from the query string: when "t" is "box", it shows a delete
 * prompt, and confirming deletes the message given by "id" if the current user owns it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
namespace Meta.UC.Controls
{
    public class ClientHander : BaseTemplateControl
    {
        /// <summary>
        /// Set in AttachChildControls so that ok_Click can read the mode on postback.
        /// </summary>
        string t;
        Meta.Web.CurrentContext context;

        public ClientHander()
        {
            this.FileUrl = "skins/ucenter/hander.ascx";
            HtmlTitle.SetTitle("MetaUC对话框");
        }

        protected override void AttachChildControls()
        {
             Literal info=this.FindControl("info") as Literal;
             Button okButton=this.FindControl("ok") as Button;
            Button cancelButton = this.FindControl("cancel") as Button;
            context=MContext.Current;
             t=context.QueryString["t"];

            if(t=="box")
            {
                info.Text = "确定要删除指定的短消息?";
            }

            // Cancel closes the parent's popup in client script without posting back.
            cancelButton.Attributes.Add("onclick", "iframe:parent.hidePopWin(false);");
            okButton.Click += new EventHandler(ok_Click);
        }

        private void ok_Click(object sender,EventArgs e)
        {
            if(t=="box")
            {
                
                int mid = context.GetIntFromQueryString("id");
                Message msg = MessageAccess.GetMessage(mid, false);
                // If the message is missing or belongs to another user, nothing is deleted and no
                // error is shown.
                if (msg != null && msg.UserId == context.User.UserId)
                {
                    MessageAccess.Delete(mid);
                }
            }

            // This runs for every mode, so the popup closes whether or not a deletion happened.
            this.Page.Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }
    }
}
