/*
 * Template control that lists online users. It copies the values of the tracking hashtable into a
 * list and binds that list to the "onlines" data list.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Collections;
using System.Collections.Generic;
using Meta.Web.Security;
using Meta.Passport;


namespace FendeVo.Controls
{
	/// <summary>
	/// OnlineList 的摘要说明。
	/// </summary>
	public class OnlineList : BaseTemplateControl
	{
		public OnlineList() : base()
		{
			this.FileUrl = Templates.GetTemplate( "OnlineList.ascx","~/themes/controls/onlineList.ascx");
		}

		protected override void AttachChildControls()
		{
			Meta.Web.CurrentContext context = MContext.Current;
			HttpRequest Request = this.Page.Request;

			MetaDataList onlines = this.FindControl("onlines") as MetaDataList;

		
			// Only the hashtable values are bound; the keys are not used. Hashtable enumeration
			// order is not defined, so the display order is unspecified.
			Hashtable ol = UsersTracking.GetOnlineUserList();
			List<object> list = new List<object>();
			foreach(object key in ol.Keys)
			{
				list.Add(ol[key]);
			}

			onlines.DataSource = list;
			onlines.DataBind();
		}
	}
}
