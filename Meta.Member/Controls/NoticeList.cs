/*
 * Lists, inside a span, the notices NoticeAccess returns for the current user. Each notice gets a
 * "rootpath" value holding the application path before binding, so item templates can use it. With
 * no notices nothing is bound, and if ParentId names a page element, a startup script hides that
 * element.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Contents;
using Notice = Meta.Web.Notices.Notice;
using NoticeAccess = Meta.Web.Notices.NoticeAccess;
using Meta.Passport;
using Meta.Formatting;

namespace Meta.Member.Controls
{
    public class NoticeList : MetaDataList
    {
        public string ParentId
        {
            get { 
                object obj = this.ViewState["ParentId"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set { this.ViewState["ParentId"] = value; }
        } 

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            List<object> notices = NoticeAccess.GetUserNotices(Users.CurrentUser);//公告

            if (notices.Count > 0)
            {
                foreach (Notice nt in notices)//公告
                {
                    // Set on every notice before DataBind; binding first would format the items
                    // without it.
                    nt["rootpath"] = App.Root;
                } 

                this.DataSource = notices;
                this.DataBind();

                return;
            }
            else
            {
                if (!string.IsNullOrEmpty(ParentId))
                {
                    // The control's ID is the script key, so each NoticeList instance registers
                    // its own hiding script.
                    Page.ClientScript.RegisterStartupScript(GetType(), ID, "<script type='text/javascript'>document.getElementById('" + ParentId + "').style.display='none';</script>");
                } 
            } 
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }
    }
}
