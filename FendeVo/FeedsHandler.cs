/*
 * Serves a feed's XML, looked up by the numeric id in the query string. The feed object is read
 * from context.Cache and, on a miss, loaded and stored through MCache. A conditional request is
 * answered with 304 when the feed's ValidateCache accepts the If-Modified-Since header.
 */
using System.Web;
using Meta.Web;
using Meta;
using Meta.Portal;

namespace FendeVo
{
    /// <summary>
    /// Rss处理类
    /// </summary>
    public class FeedsHandler : IHttpHandler
    {
        /// <summary>
        /// Format for per-feed cache keys; the feed id fills the placeholder.
        /// </summary>
        private string cacheKey = "____rss-{0}";
        

        #region IHttpHandler 成员

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {

            int id = Utils.ToInt(context.Request.QueryString["id"]);
            string key = string.Format(cacheKey , id);
            Feed feed = context.Cache[key] as Feed;
            if(feed==null)
            {
                feed = FeedsManager.GetFree(id);
                // An unknown id ends the request with an empty body and nothing cached.
                if (feed == null)
                    return;
                MCache.Insert(key, feed, 600);//十分钟
            }
            if (feed.ValidateCache(context.Request.Headers["If-Modified-Since"]))
            {
                context.Response.StatusCode = 304;
                context.Response.Status = "304 Not Modified";
                return;
            }

            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            context.Response.ContentType = "text/xml";
            // Public cacheability plus Last-Modified lets clients send If-Modified-Since next
            // time, which the check above turns into a 304.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetLastModified(feed.LastModified);
            context.Response.Write(feed.Xml);

        }
        #endregion
    }
}
