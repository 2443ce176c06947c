using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Contents;

using Meta.Passport;

namespace Meta.Member.Controls
{
    public class NoticeView : MetaDataView
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int connoticeId = MContext.GetIntFromQueryString("id");

            Notice notice = NoticeAccess.GetNotice(connoticeId);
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
