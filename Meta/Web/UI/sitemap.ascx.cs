/*
 * Breadcrumb control whose nodes are gathered during a request through static methods and kept in
 * HttpContext.Items, so they last only for that request. Render draws a home link followed by the
 * gathered nodes, and draws nothing if none were added.
 */
namespace Meta.Web.UI
{
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using System.Collections.Specialized;
	using Meta.Controls;

	public class SiteMap : MapPathbar
	{
		public static NameValueCollection MapNodes
		{
			get
			{
				// Created lazily on the first access in each request.
				NameValueCollection items = HttpContext.Current.Items["MapNodes"] as NameValueCollection;

				if ( items == null )
				{
					items = new NameValueCollection();
					HttpContext.Current.Items["MapNodes"] = items;
				}

				return items;
			}
		}

		/// <summary>
		/// Formats every node name with the same arguments, keeping the URLs. Example: a node "Edit
		/// {0}" with argument "News" becomes "Edit News".
		/// </summary>
		public static void TextFormat(params string[] o)
		{
			NameValueCollection items = new NameValueCollection();
			NameValueCollection maps = MapNodes;

			foreach ( string key in maps.Keys )
			{
				items.Add(string.Format(key, o), maps[key]);
			}

			HttpContext.Current.Items["MapNodes"] = items;
		}

		public static void AddNode(string node, string url)
		{
			MapNodes.Add(node, url);
		}

		public static void AddNode(string node)
		{
			// A node without a URL gets an empty string.
			MapNodes.Add(node, "");
		}

		/// <summary>
		/// 设置map配置
		/// </summary>
		private void SetNodes()
		{
			NameValueCollection maps = MapNodes;
			// Clearing first stops a repeated render from repeating the nodes.
			this.Items.Clear();
			// 添加前页的node
			this.Add(ResourceLoader.GetString("home"), base.ResolveUrl(Urls.GetUrl("adminmain")));

			foreach ( string key in maps.Keys )
			{
				this.Add(key, maps[key]);
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Without nodes nothing is written, not even the label or the home link.
			if ( MapNodes.Count == 0 )
			{
				return;
			}

			base.Text = ResourceLoader.GetString("location");

			if ( !DesignMode )
			{
				SetNodes();
			}

			base.Render(writer);
		}
	}
}
