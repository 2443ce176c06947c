/*
 * Data view that shows one Article. Its id comes from view state or, failing that, the query
 * string. Binding loads the article, sets the page description and keywords, then binds the base
 * view.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using FendeVo.Articles;

namespace FendeVo.Controls
{
	public class ArticleControl : MetaDataView
	{
		public string QueryKey
		{
			get
			{
				object key = ViewState["QueryKey"];
				if (key != null)
					return (string)key;
				return "contentid";
			}
			set { ViewState["QueryKey"] = value; }
		}

		public Guid ContentId
		{
			get
			{
				object id = ViewState["contentId"];
				if (id != null)
					return (Guid)id;
				else
					return GetGuidFromQueryString(QueryKey);
			}
			set { ViewState["contentId"] = value; }
		}

		public Guid GetGuidFromQueryString(string key)
		{
			try
			{
				Meta.Web.CurrentContext mc = MContext.Current;
				return mc.GetGuidFromQueryString(key);
			}
			catch
			{
				// Any failure while reading the query string yields Guid.Empty instead of an
				// exception.
				return Guid.Empty;
			}
		}

		public override void DataBind()
		{
			Article art = (Article)FendeVo.Contents.GetContent("Article", ContentId);
			DataSource = art;
			if (art != null)
			{
				SiteHeader.SetDesAndKeyWords(art.Description, art.PageKeyWord);
			}
			base.DataBind();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Rebinds on every render, so output follows the ContentId current at render time.
			DataBind();
			base.Render(writer);
		}
	}
}
