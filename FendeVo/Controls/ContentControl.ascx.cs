/*
 * Data view that loads a single content item by ContentType and ContentId and binds it on every
 * render. When the item exists, its description and keywords are also passed to SiteHeader.
 */
using System;
using System.Web.UI.WebControls;
using FendeVo;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web;
using System.Web.UI;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
	public class ContentControl:MetaDataView
	{
		public string QueryKey
		{
			get{
				object v = ViewState["QueryKey"];
				if(v!=null)
					return (string)v;
				return "contentid";

			}
			set{
				ViewState["QueryKey"] = value;
			}
		}

		public string ContentType
		{
			get{
				object v = ViewState["ContentType"];
				if(v!=null)
					return (string)v;
				return "";

			}
			set{
				ViewState["ContentType"] = value;
			}
		}

		public Guid ContentId
		{
			get{
				// An id stored in ViewState takes priority. Otherwise the id is read from the
				// query key, which defaults to "contentid".
				object v = ViewState["contentId"];
				if(v!=null)
					return (Guid)v;
                return GetGuidFromQueryString(QueryKey);

			}
			set{
				ViewState["contentId"] = value;
			}
		}

		public Guid GetGuidFromQueryString(string key)
		{
			try
			{
				Meta.Web.CurrentContext context = MContext.Current;
				return context.GetGuidFromQueryString(key);
			}
			catch
			{
				// Any exception while reading the query string yields Guid.Empty.
				return Guid.Empty ;
			}
		}

		public override void DataBind()
		{
            Content content = Contents.GetContent(ContentType, ContentId);

			this.DataSource = content;
			// If the content is null, the header is left unchanged but the null data source is
			// still bound.
			if(content !=null)
				SiteHeader.SetDesAndKeyWords(content .Description,content.PageKeyWord );
			base.DataBind ();
		}



        protected override void Render(HtmlTextWriter writer)
        {
            // Binding in Render means the content is fetched again on each render, using whatever
            // properties were set earlier in the page cycle.
            this.DataBind();
            base.Render(writer);
        }
		
	}
}
