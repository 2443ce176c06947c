/*
 * On the first load of the page, reads an integer "id" from the query string and binds the
 * matching guestbook entry to this view. Entries not marked for display are bound as null.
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

namespace Meta.Web.Guestbook
{		
	public class GuestbookView:Meta.Controls.MetaDataView
	{	
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if(!Page.IsPostBack)
			{ 
				int id = MContext.Current.GetIntFromQueryString("id");				
				// Only ids above -1 are looked up.
				if(id > -1)
				{
					Guestbook data = GuestbookAccess.GetGuestbook(id,true);
					// A hidden entry is turned into a null source.
					if(data != null && !data.Display) data = null;
					this.DataSource = data;					
					DataBind();
				}
			}
		}
	}

}
