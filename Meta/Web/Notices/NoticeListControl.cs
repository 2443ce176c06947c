/*
 * Shows the first page of ten state-1, currently effective notices, rebinding in pre-render after
 * the base class has run its own pre-render.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;

namespace Meta.Web.Notices
{
    public class NoticeListControl : MetaDataList
    {

        public override void DataBind()
        {
            ObjectSet objset = NoticeAccess.GetNotices(1, 10);
            this.DataSource = objset.List;
            base.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DataBind();
        }
    }

}
