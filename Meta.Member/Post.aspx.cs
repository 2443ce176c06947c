/*
 * Lets a member pick a channel to post into, then sends the parent window to
 * space-app-content.aspx for that channel, passing along the page the member came from.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Web.UI;
using Meta.Controls;
using Meta.Contents;

namespace Meta.Member
{
    /// <summary>
    /// 发布内容
    /// </summary>
    public partial class Post : FormPage
    {
        protected NavigateDropDownList selector;
        protected Button ok;
        protected Literal info;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ok.Click+=new EventHandler(ok_Click);
            if (!Page.IsPostBack)
            {
                // Kept from the first request so the return path survives the button postback.
                if (Request.UrlReferrer != null)
                    this.ViewState["ret"] = Request.UrlReferrer.PathAndQuery;
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            int id = selector.SelectedId;
            Channel ch = Channels.GetChannel(id);
            // An empty string when there was no referrer.
            string ret = this.ViewState["ret"]==null?"":this.ViewState["ret"].ToString();
            if (ch != null)
            {
                // Only a leaf channel is accepted; a channel with children shows a message and
                // stops.
                if (ch.Childs.Count > 0)
                {
                    info.Text = "<span style='color:red'>请选择一个子栏目！</span>";
                    return;
                }
                // The whole target is escaped for the JavaScript string. Example: id 5 and ret
                // "/a?b=1" give ...space-app-content.aspx?cid=5&ret=%2fa%3fb%3d1, and an empty ret
                // gives ret=.
                Response.Write("<script>window.parent.location.href='"+HttpUtility.JavaScriptStringEncode(ResolveUrl("~/space-app-content.aspx")+"?cid="+id+"&ret="+HttpUtility.UrlEncode(ret))+"';</script>");
            }
            else
            {
                info.Text = "<span style='color:red'>栏目不存在！</span>";
                return;
            }
        }
    }
}
