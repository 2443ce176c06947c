/*
 * Shows the current user's notices as a list of clickable entries and, on click, loads the chosen
 * notice's body into the page through an ASP.NET client callback. OnLoad adds a bold heading with
 * the notice count and one Menulayer per notice, whose click calls the client function getNotice
 * with the notice id. OnPreRender registers that script. The callback then runs
 * RaiseCallbackEvent, which stores the body in ntext. GetCallbackResult returns it to showNotice,
 * which writes it into the element whose id is ClientID plus "_noticebox".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Notice = Meta.Web.Notices.Notice;
using NoticeAccess = Meta.Web.Notices.NoticeAccess;

namespace Meta.Web.UI
{
    public class NoticeControl2 : WebControl, ICallbackEventHandler
    {
        /// <summary>
        /// Carries the body HTML from RaiseCallbackEvent to GetCallbackResult, which ASP.NET calls
        /// in that order within one callback request; when the id matches no notice, the field
        /// keeps whatever it already held.
        /// </summary>
        string ntext;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            List<object> ns = NoticeAccess.GetUserNotices();
            // With no notices the control is hidden, but the heading and entries below are still
            // built.
            Visible = ns.Count != 0;

            Literal timeLabel = new Literal();
            // After ResourceLoader.Replace, Title acts as a format string with the count as {0}:
            // "You have {0} notices" with 3 notices gives "You have 3 notices".
            timeLabel.Text = "<strong>"
                + string.Format(ResourceLoader.Replace(Title), ns.Count) + "</strong>";
            Controls.Add(timeLabel);
            foreach (Notice n in ns)
            {
                Menulayer syslink = new Menulayer();
                syslink.Argument = n.Id.ToString();
                syslink.Callback = "getNotice";
                syslink.Event = "click";
                syslink.Text = n.Subject;
                Controls.Add(syslink);
            }
        }

        public string Title
        {
            get { if (ViewState["Title"] != null) { return (string)ViewState["Title"]; } else { return ""; } }
            set { ViewState["Title"] = value; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The key is the type's full name, so with several instances on one page only the
            // first registers; the box id in the script is then that first instance's ClientID.
            if (!Page.ClientScript
                .IsClientScriptBlockRegistered(GetType().FullName))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<script type='text/javascript'>");
                sb.AppendLine("function getNotice(a){");
                sb.AppendLine("this.id='" + ClientID + "_noticebox';");
                // Produces the client call that posts argument a to this control's
                // RaiseCallbackEvent and hands the reply to showNotice.
                sb.AppendLine(Page.ClientScript.GetCallbackEventReference(this, "a", "showNotice", null) + ";");
                sb.AppendLine("}");
                sb.AppendLine("function showNotice(a){");
                sb.AppendLine("  document.getElementById('" + ClientID + "_noticebox').innerHTML=a;");
                sb.AppendLine("}");
                sb.AppendLine("</script>");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, sb.ToString());
            }
        }

        public string GetCallbackResult()
        {
            return ntext;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // The argument is the notice id that OnLoad put into Menulayer.Argument.
            Notice note = NoticeAccess.GetEffectiveNotice(TypeParse.ToInt(eventArgument));
            if (note != null)
            {
                ntext = "<p>" + note.Body + "</p>";
            }
        }
    }

}
