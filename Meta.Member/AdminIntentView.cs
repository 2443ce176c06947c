/*
 * Lets an administrator review one Intent record chosen by the id query-string value, edit its
 * remark and flag, and save the change through Interactions.Access. OnLoad checks access, then
 * loads and binds the record on every request. On the first request only, it also stores the
 * referring URL in ViewState and fills the editors. The button handlers depend on the loaded data
 * field and on that stored URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta.Data;
using Meta.Controls;
using Meta.Passport;
using Meta.Generating;

namespace Meta.Member
{
    public class AdminIntentView :FormPage
    {
        protected MetaDataView view;
        protected System.Web.UI.WebControls.Button ok;
        protected System.Web.UI.WebControls.Button cancel;
        protected System.Web.UI.WebControls.TextBox remark;
        protected System.Web.UI.WebControls.CheckBox flag;
        /// <summary>
        /// Loaded again in OnLoad on every request, postbacks included, so the click handlers,
        /// which run after OnLoad, edit the stored record as it is now.
        /// </summary>
        private Intent data;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Permissions.AccessCheck(2001, 100);
            int id = MContext.GetIntFromQueryString("id");
            ok.Click += new EventHandler(ok_Click);
            cancel.Click += new EventHandler(cancel_Click);
            data = Interactions.Get(Intent.EntityCode, id) as Intent;
            // Only records whose OwnerId is -1 are handled here; a missing record or any other
            // owner goes to the error page with a not-found message.
            if (data == null || data.OwnerId != -1)
            {
                PageHelper.RedirectErrorPage("数据不存在！");
            }
            view.DataSource = data;
            view.DataBind();
            // Filling the editors only on the first request keeps the values a user typed from
            // being overwritten before ok_Click reads them on postback.
            if (!IsPostBack)
            {
                Uri referrer = Request.UrlReferrer;
                if (referrer != null)
                {
                    ViewState["ret"] = referrer.ToString();
                }
                remark.Text = data.Remark;
                flag.Checked = data.Flag == 1;
            }
            Meta.Web.UI.SiteMap.AddNode("会员中心");
        }

        void cancel_Click(object sender, EventArgs e)
        {
            // Without a stored referrer the page stays where it is.
            if (ViewState["ret"] != null)
            {
                Response.Redirect(ViewState["ret"].ToString());
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            // A checked box maps to Flag 1 and an unchecked one to 0, the same mapping OnLoad
            // reads back.
            data.Flag = flag.Checked ? 1 : 0;
            data.Remark = remark.Text;
            Interactions.Access(Intent.EntityCode, data, ActionType.Modify);
            if (ViewState["ret"] != null)
            {
                Response.Redirect(ViewState["ret"].ToString());
            }
        }
    }
}
