/*
 * Serves a page from an embedded template. The page query value becomes the resource name
 * "<page>.page", which is loaded through IOHelper.GetHtml and written as the whole response.
 */
using System.Web;
using System.Text;

namespace Meta
{
	/// <summary>
	/// 页面生成handler
	/// </summary>
	public class WebPageHandler : System.Web.IHttpHandler
	{
		
		public bool IsReusable
		{
			get{return true;}
		}
		public void ProcessRequest(HttpContext context)
		{
			string pageName =context.Request.QueryString["page"];
			InitPage(pageName);
		}

		public void InitPage(string pageName)
		{
			// Uses the current context rather than a parameter, so InitPage works only inside a
			// request.
			HttpContext context =HttpContext.Current; 
			StringBuilder uc = IOHelper.GetHtml(pageName + ".page");

			// 解决乱码问题

			context.Response.Expires = 0;
			context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			// Encoding.Default matches the code page GetHtml decodes with, so the template text
			// goes out in the encoding it was read in.
			context.Response.ContentEncoding = System.Text.Encoding.Default;


			context.Response.ContentType = "text/html";
			context.Response.Clear();
			context.Response.Write(uc.ToString());
			context.Response.End();
		}
    }
}
