/*
 * Read-only view of the notice picked by the id query value. It binds only when the notice is
 * currently effective and addressed to the current user, otherwise it renders without data, and it
 * renders as a span.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Contents;
using Notice = Meta.Web.Notices.Notice;
using NoticeAccess = Meta.Web.Notices.NoticeAccess;

using Meta.Passport;

namespace Meta.Member.Controls
{
    public class NoticeView : MetaDataView
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int connoticeId = MContext.GetIntFromQueryString("id");

            Notice notice = NoticeAccess.GetEffectiveNotice(connoticeId);
            // A notice meant for another user is never bound, even when its id is valid.
            if (notice != null && notice.IsUserNotice(Users.CurrentUser))
            {
                DataSource = notice;
                DataBind();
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
