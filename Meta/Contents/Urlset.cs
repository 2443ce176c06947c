/*
 * Builds a sitemap urlset as a list of Url entries and serializes it to a file, swallowing any
 * save error. The parameterless Save writes sitemap_baidu.xml under the application root.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Meta.Contents {
	[Serializable,XmlRoot("urlset")]
	public class Urlset:List<Url> {
		#region 方法
		public void CreateUrl(string loc,DateTime lastmod,ChangefreqType changefreq,double priority) {
			Url item=new Url();
			item.Changefreq=changefreq.ToString();
			// XML special characters are escaped by the serializer, so the location is stored
			// as given.
			item.Loc=loc;
			item.Priority=priority.ToString();
			item.Lastmod=DateTimeToW3C(lastmod);
			this.Add(item);
		}
		public void Save(string fielName) {
			try {
				SerializationHelper.Save(this,fielName);
			} catch { }
		}

		public void Save() {
			try {
				SerializationHelper.Save(this,MContext.MapPath("~/sitemap_baidu.xml"));
			} catch { }
		}
		private string DateTimeToW3C(DateTime dtime) {
			// W3C datetime: year-month-day, a literal T, hours, minutes and seconds, followed by
			// the local offset.
			return dtime.ToString("yyyy-MM-ddTHH:mm:sszzzz");
		}
		#endregion
	}
}
