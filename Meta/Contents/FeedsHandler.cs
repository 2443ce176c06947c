/*
 * Writes an XML feed looked up by the "id" query value, answering 304 when the client's
 * If-Modified-Since passes the feed's ValidateCache check. A loaded feed is stored through MCache
 * for 600 units. Output is UTF-8 "text/xml" marked publicly cacheable, with the feed's
 * last-modified time.
 */
using System.Text;
using System.Web;

namespace Meta.Contents
{
	/// <summary>
	/// 输出订阅源
	/// </summary>
	public class FeedsHandler : IHttpHandler
	{
		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			int id = TypeParse.ToInt(context.Request.QueryString["id"]);
			string key = string.Format(cacheKey, id);
			Feed feed = context.Cache[key] as Feed;
			if (feed == null)
			{
				feed = FeedsManager.GetFree(id);
				// An unknown feed ends the request with no body and the default status.
				if (feed == null)
					return;
				MCache.Insert(key, feed, 600);
			}
			if (feed.ValidateCache(context.Request.Headers["If-Modified-Since"]))
			{
				context.Response.StatusCode = 304;
				context.Response.Status = "304 Not Modified";
				return;
			}
			context.Response.ContentEncoding = Encoding.UTF8;
			context.Response.ContentType = "text/xml";
			context.Response.Cache.SetCacheability(HttpCacheability.Public);
			// The Last-Modified header sent here is what the client later returns in
			// If-Modified-Since.
			context.Response.Cache.SetLastModified(feed.LastModified);
			context.Response.Write(feed.Xml);
		}

		private string cacheKey = "____rss-{0}";
	}
}
