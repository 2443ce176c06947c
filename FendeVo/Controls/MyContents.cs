/*
 * A data list of the content of one type posted by one user, bound in OnPreRender on every
 * request. Paging comes from an optional Pagination control, found by ID among the parent's
 * controls, which also receives the total count; without it page 1 with Size rows is shown.
 */
using System;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using FendeVo.Configuration;

namespace FendeVo.Controls
{
	//MyContents
	public class MyContents:MetaDataList
	{
		public int Size
		{
			get
			{
				object v = ViewState["Size"];
				if(v!=null)
					return (int)v;
				return 20;
			}
			set	
			{
				ViewState["Size"] = value;
			}
		}
		
		public string PageControl
		{
			get{
				object v = ViewState["PageControl"];
				if(v!=null)
					return (string)v;
				return "";
			}
			set{
				ViewState["PageControl"]=value;
			}
		}


		public string QueryKey
		{
			get{
				object v = ViewState["QueryKey"];
				if(v!=null)
					return (string)v;
				return "t";
			}
			set{
				ViewState["QueryKey"]=value;
			}
		}
		
		public virtual string ContentType
		{
			get{
				object v = ViewState["ContentType"];
				if(v!=null)
					return (string)v;
				return "";

			}
			set{
				ViewState["ContentType"]=value;
			}
		}

		public override void DataBind()
		{
			//插件方式,可以分页
			int currentPage = 1; //当页码
			// Used only when no pager is found; a pager's own size overrides it.
			int pageSize = this.Size;//一页有几行

			Pagination page = null;//Control for current page

			if(!string.IsNullOrEmpty(this.PageControl))
			{
				page  = this.Parent.FindControl(PageControl) as Pagination;
				if(page!=null)
				{
					currentPage = page.PageIndex;
					pageSize = page.PageSize;
				}
			}



			SortOrder so = new SortOrder();

			
			int userId = Meta.MContext.Current.GetIntFromQueryString("userid");
			// With no usable userid value the current user's own content is listed.
			if(userId<0) 
				userId = MContext.Current.User.UserId;

			// An explicit ContentType wins; otherwise the query value named by QueryKey is used,
			// e.g. "?t=news" with QueryKey unset gives "news".
			string contentType = string.IsNullOrEmpty(ContentType)? MContext.Current.QueryString[this.QueryKey]:ContentType ;
			if(string.IsNullOrEmpty(contentType))
				return ;
			
			FendeVo.Configuration.ContentType tpt = ContentConfiguration.GetConfig.Items[contentType];
			// No type, or a type missing from the configuration, returns without setting a data
			// source.
			if(tpt == null)
				return ;

			ObjectSet set = Contents.GetContents(contentType,userId,-1,"",currentPage,pageSize,so);

			if(page!=null)
				page.TotalData = set.TotalCount;
			this.DataSource =(System.Collections.Generic.List<object>)set.List;
			base.DataBind();
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Runs after postback event handlers, so page changes made by them are already in
            // place.
            DataBind();
        }
		

	}

}
