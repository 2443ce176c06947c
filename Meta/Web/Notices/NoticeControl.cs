/*
 * Displays one notice, fetched at render time through NoticeAccess with the view count flag set.
 * The id comes from the noticeId query value, then from view state, and is -1 when neither gives
 * one.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Notices
{
    public class NoticeControl : MetaDataView
    {
        /// <summary>
        /// 公告id
        /// </summary>
        public int NoticeId
        {
            get
            {
                // A query value other than -1 wins over view state, so a NoticeId set in code is
                // only used when the query yields -1.
                int noticeid = RequestId("noticeId");
                if (noticeid != -1) 
                    return noticeid;

                object o = ViewState["noticeId"];
                if (o != null)
                    return (int)o;

                return -1;
            }
            set
            {
                ViewState["noticeId"] = value;
            }
        }

        public int RequestId(string key)
        {
            try
            {
                Meta.Web.CurrentContext mContext = Meta.MContext.Current;
                return mContext.GetIntFromQueryString(key);
            }
            catch { return -1; }
        }

        public override void DataBind()
        {
            this.DataSource = NoticeAccess.GetNotice(NoticeId,true);
            base.DataBind();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DataBind();
            base.Render(writer);
        }



    }

}
