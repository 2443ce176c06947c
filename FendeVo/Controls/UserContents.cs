/*
 * Data list that shows one page of contents for the user in "u" and the content type in "t".
 * Paging comes from the sibling "topage" Pagination control. The list is bound only on the first
 * request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Configuration;
using System.Collections.Generic;
using Meta.Web.Common;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for UserContents.
	/// </summary>
	public class UserContents:MetaDataList
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if(!Page.IsPostBack)
			{
				Meta.Web.CurrentContext context = MContext.Current;
				int userid = context.GetIntFromQueryString("u");
				string contentType = context.GetQueryString("t");
				// The pager is looked up through the parent and must exist, or the next line
				// throws.
				Pagination to = this.Parent.FindControl("topage") as Pagination;
				
				// The pager's index and size select the page, and a default SortOrder is used.
				ObjectSet set = Contents.GetContents(contentType,userid,-1,"",to.PageIndex,to.PageSize,new SortOrder());
				base.DataSource = (List<object>)set.List;
				to.TotalData = set.TotalCount;
				this.DataBind();

			}
		}

		

		
	}
}
