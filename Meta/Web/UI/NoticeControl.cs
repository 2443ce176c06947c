/*
 * Shows the current user's notices as a collapsible block: a clickable title with the notice
 * count, and a hidden list of subjects and bodies that a small client script toggles. Render loads
 * the notices into nts and renders nothing when there are none. RenderContents then reads nts, so
 * it depends on Render running first.
 */
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Contents;
using Notice = Meta.Web.Notices.Notice;
using NoticeAccess = Meta.Web.Notices.NoticeAccess;

namespace Meta.Web.UI
{
    public class NoticeControl : WebControl
    {
        /// <summary>
        /// Toggles the notice_view element between shown and hidden; it is written once, after the
        /// list.
        /// </summary>
        private string script = @"
<script type='text/javascript'> 
 function noticeshow(){      
     var nv = document.getElementById('notice_view');     
     if (nv.style.display == 'none')
         nv.style.display = 'block'
     else
         nv.style.display = 'none'
 }
</script>";
        private List<object> nts;
        public string Title
        {
            get { object s = ViewState["Title"]; if (s != null) return (string)s; else return ""; }
            set { ViewState["Title"] = value; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            nts = NoticeAccess.GetUserNotices();
            // With no notices, base.Render is skipped, so not even the outer div appears.
            if (nts.Count > 0)
                base.Render(writer);
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            StringBuilder html = new StringBuilder();
            // The title shows the notice count and calls noticeshow to open the list below, which
            // starts hidden.
            html.AppendLine("<div id='notice_tit'><span style='cursor:pointer;' onclick='noticeshow()'>通知 ( " + nts.Count + " )</span></div>");
            html.AppendLine("<div id='notice_view' style='display:none'>");
            foreach (Notice nt in nts)
            {
                html.AppendLine("<h2>" + nt.Subject + "</h2>");
                html.AppendLine("<p>" + nt.Body + "</p>");
            }
            html.AppendLine("</div>");
            html.AppendLine(script);
            writer.Write(html.ToString());
        }


    }

}
