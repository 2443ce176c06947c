/*
 * Lets a signed-in user attach a file by web address. The typed address is parsed and stored on an
 * existing or new attachment record. The record id is then passed back to the calling window
 * through a script that calls top.callback with the call query value.
 */
#region
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;
#endregion

namespace Meta.Web.UI
{
    /// <summary>
    /// 附件链接
    /// </summary>
    public class AttachLink : FormPage
    {
        protected TextBox url;
        protected Button ok;
        protected Label error;

        /// <summary>
        /// Only signed-in users get the click handler; for everyone else the whole control is
        /// hidden, so nothing can be saved.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Authentication.IsAuthenticated)
            {
                ok.Click += ok_Click;
            }
            else
            {
                Visible = false;
            }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            MContext.GetQueryString("type");
            int att = MContext.GetIntFromQueryString("att");
            string callback = MContext.GetQueryString("call");
            Uri uri = null;
            try
            {
                // The Uri constructor throws on malformed or relative text; any failure shows the
                // error label and saves nothing.
                uri = new Uri(url.Text);
            }
            catch
            {
                error.Text = "错误:输入的地址不正确!";
                return;
            }
            Attachment attachment = null;
            if (att > 0)
            {
                attachment = Attachments.GetAttachment(att);
            }
            if (attachment == null)
            {
                attachment = new Attachment();
                attachment.FileName = Path.GetFileName(uri.AbsolutePath);
                attachment.FilePath = url.Text;
                Global.OnMessaging(this, new MessagingEventArgs(1000, attachment));
                // The messaging event fires before the insert, and the value returned by the
                // insert replaces att so the callback reports the new record.
                att = Attachments.AttAccess(attachment, ActionType.Insert);
            }
            else
            {
                attachment.FileName = Path.GetFileName(uri.AbsolutePath);
                attachment.FilePath = url.Text;
                Attachments.AttAccess(attachment, ActionType.Update);
            }
            Page.Response.Write("<script>top.callback('" + HttpUtility.JavaScriptStringEncode(callback + "(" + att + ")") + "');</script>");
        }
    }
}
