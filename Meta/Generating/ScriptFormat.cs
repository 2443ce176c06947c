/*
 * Loads keyed script snippets from script.config and caches one instance. The cache entry depends
 * on that file, so editing it drops the entry and the next Instance call reloads. Each child of
 * the root "script" element that has a non-empty key attribute contributes its inner XML.
 */
using System;
using System.Collections.Specialized;
using System.Web.Caching;
using System.Xml;
using Meta.Diagnostics;

namespace Meta.Generating
{
	public class ScriptFormat 
	{
		NameValueCollection items = new NameValueCollection();
        
		public static ScriptFormat Instance()
		{
			string key = "____scriptformatcache";

			ScriptFormat c = MCache.Get(key) as ScriptFormat;

			if (c == null)
			{
				c = new ScriptFormat();
				try
				{
					// If the dependency cannot be created, the instance is still returned but not
					// cached, so the next call builds a new one.
					CacheDependency dep = new CacheDependency(c.FileName);
					MCache.Insert(key, c, dep);
				}
				catch
				{ }
			}	
			return c;
		}

		ScriptFormat()
        {
			XmlDocument doc = new XmlDocument();
			// With no resolver, Load fetches no external DTDs or entities.
			doc.XmlResolver = null;
            try
            {
				doc.Load(FileName);
				XmlNodeList list=doc.SelectSingleNode("script").ChildNodes;
				foreach (XmlNode node in list)
				{
					XmlAttribute att=node.Attributes["key"];
					if (att != null)
					{
						string key = att.Value;
						if (!string.IsNullOrEmpty(key))
							items.Add(key,node.InnerXml);
					}
				}
            }
			catch
			{ }
        }


		internal string FileName
		{
			get
			{
				return MContext.MapPath("~/templets/aspx/script.config");
			}
		}


		public string Get(string key)
		{
			// A missing key yields "" rather than null; a null key throws on ToLower.
			string r=items[key.ToLower()];

			if (r != null)
				return r;
			return "";

		}
	}
}
