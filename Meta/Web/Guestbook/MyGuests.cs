/*
 * Lists the guestbook entries of the signed-in user, sending anonymous visitors to the login page.
 * DataBind picks the page from a named sibling Pagination control, or page 1 with Size entries,
 * and binds again in every PreRender.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Configuration;
using Meta;



namespace Meta.Web.Guestbook
{
	public class MyGuests:Meta.Controls.MetaDataList
	{
		/// <summary>
		/// Page size used when no pager is found; unset, it is 20.
		/// </summary>
		public int Size
		{
			get 
			{
				object obj = ViewState["Size"];
				if(obj != null)
				{
					return (int)obj;
				}

				return 20;
			}
			set
			{
				ViewState["Size"]=value;
			}
		}		

		public string PageControl
		{
			get
			{
				object obj = ViewState["PageControl"];
				if (obj != null)
				{
					return (string)obj;
				}

				return "";
			}
			set
			{
				ViewState["PageControl"] = value;
			}
		}

		public string QueryKey
		{
			get
			{
				object obj = ViewState["QueryKey"];
				if (obj != null)
				{
					return (string)obj;
				}

				return "t";
			}
			set
			{
				ViewState["QueryKey"] = value;
			}
		}

		public virtual string ContentType
		{
			get
			{
				object obj = ViewState["ContentType"];

				if(obj != null)
				{
					return (string)obj;
				}

				return "";
			}
			set
			{
				ViewState["ContentType"] = value;
			}
		}
	
		public override void DataBind()
		{			
			int index =1;
			int pagesize = Size;
			
			Pagination toPage = null;
            // Response.Redirect with only a URL ends the response, so the binding below does not
            // run for anonymous visitors.
            if (!MContext.Current.IsAuthenticated)
            {
                this.Page.Response.Redirect(Urls.GetUrl("ulogin"));
            }
			if(!string.IsNullOrEmpty(PageControl))
			{
				// Looked up among the parent's children; if it is absent the defaults of page 1
				// and Size stay.
				toPage = this.Parent.FindControl(PageControl) as Pagination;
				if(toPage != null)
				{
					index = toPage.PageIndex;
					pagesize = toPage.PageSize;
				}
			}
            int userid = MContext.Current.User.UserId;
			// -1 for type lists all of this user's entries whatever their type.
			ObjectSet data = GuestbookAccess.GetGuestbooks(userid,-1,index,pagesize);
			
			if(toPage != null)
			{
				toPage.TotalData = data.TotalCount;
			}
			this.DataSource = data.List;		
			
			base.DataBind();
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// Binding in PreRender, after postback handlers have run, means every request,
			// postbacks included, shows the current page and data.
			DataBind();
		}
	}
}
