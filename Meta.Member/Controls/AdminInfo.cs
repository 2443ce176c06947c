/*
 * Shows the shop of the current admin login with a logout link that posts back to this control,
 * whose RaisePostBackEvent ends the admin session and sends the browser to App.Path.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;
using Meta.Controls;
using Meta.Web;
using Meta.Member;
using Meta;

namespace Meta.Member.Controls
{
	public class AdminInfo : WebControl, IPostBackEventHandler
	{
		protected override void Render(HtmlTextWriter writer)
		{
			if (Authentication.IsAdmin)
			{
				Shop s = Accessor.GetContent("shop", Authentication.AdminId) as Shop;
				// Nothing renders when the admin id matches no shop.
				if (s != null)
				{
					writer.Write("<b>商铺:"+s.Subject+"</b>&nbsp;&nbsp;&nbsp;");
					HyperLink hylink = new HyperLink();
					hylink.NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, "");
					hylink.Text = "退出";
					hylink.RenderControl(writer);
				}
			}
		}

		#region IPostBackEventHandler 成员

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			Authentication.AdminLogout();
			Page.Response.Redirect(App.Path);
		}

		#endregion
	}
}
