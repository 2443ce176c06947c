/*
 * Adds keywords and description meta tags to the page head on load. Each value comes from
 * per-request context items set by SetDesAndKeyWords. When an item is unset or empty, the site
 * configuration value is used instead.
 */
using System;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Controls
{
	public class SiteHeader : HtmlHeader
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AddMeta(AddMetaStyle.Keywords, GetKeywords);
			AddMeta(AddMetaStyle.Description, GetDescription);
		}
		string GetKeywords
		{
			get
			{
				Meta.Web.CurrentContext context = MContext.Current;
				object o= context.Items["__page_keywords"];
				// Both null and an empty string fall back to the configured value.
				if (o != null)
				{
					string s = o.ToString();
					if (s.Length > 0)
					{
						return s;
					}
				}
				return SiteConfig.Instance().MetaKeyWords;
			}
		}

		string GetDescription
		{
			get
			{
				Meta.Web.CurrentContext context = MContext.Current;
				object o = context.Items["__page_description"];
				if (o != null)
				{
					string s = o.ToString();
					if (s.Length > 0)
					{
						return s;
					}
				}
				return SiteConfig.Instance().MetaDescription;
			}
		}
		/// <summary>
		/// Must be called before this header's OnLoad runs in the same request; otherwise the
		/// configured defaults are used.
		/// </summary>
		public static void SetDesAndKeyWords(string des, string key)
		{
			Meta.Web.CurrentContext con = MContext.Current;
			con.Items["__page_description"] = des;
			con.Items["__page_keywords"] = key;
		}
	}
}
