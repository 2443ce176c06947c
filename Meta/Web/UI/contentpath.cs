/*
 * Keeps a map from Guid to URL in the session, so that a page can be returned to after its channel
 * is deleted. Each instance reads and shares the same session table.
 */
namespace Meta.Web.UI
{
	using System;
	using System.Web;
	using System.Collections;

	/// <summary>
	/// 缓存当前内容path 以保证栏目删除后可以返回
	/// </summary>
	public class ContentPath
	{
		/// <summary>
		/// Session key under which the table is kept.
		/// </summary>
		private string key = "___CONTEXTPATH";
		private Hashtable urls;

		private ContentPath()
		{
			if ( HttpContext.Current != null )
			{
				urls = HttpContext.Current.Session[key] as Hashtable;

				if ( urls == null )
				{
					urls = new Hashtable();
					HttpContext.Current.Session[key] = urls;
				}
			}
			else
			{
				// With no HTTP context the table is private to this instance, so nothing persists.
				urls = new Hashtable();
			}
		}

		/// <summary>
		/// Each call builds a new wrapper, but inside a request every wrapper shares the session's
		/// table.
		/// </summary>
		public static ContentPath Instance()
		{
			return new ContentPath();
		}

		public string this[Guid id]
		{
			get
			{
				object tp = urls[id];

				if ( tp != null )
				{
					return tp.ToString();
				}
				else
				{
					// Unknown ids give an empty string rather than null.
					return "";
				}
			}
			set
			{
				// The first value stored for an id wins; later writes are ignored until Clear
				// runs.
				if ( urls[id] == null )
				{
					urls[id] = value;
				}
			}
		}

		public void Clear()
		{
			// Replaces the table rather than emptying it, and stores the new one in the session.
			urls = new Hashtable();

			if ( HttpContext.Current != null )
			{
				HttpContext.Current.Session[key] = urls;
			}
		}
	}
}
