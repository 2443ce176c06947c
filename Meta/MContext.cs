/*
 * Static helpers over the current ASP.NET request. Members read HttpContext.Current each time they
 * are called, so nothing is kept between requests. Members that read the request without a null
 * check throw when there is no request; those wrapped in try/catch return a default instead.
 * MapPath, Redirect, HostPath and ApplicationPath check for a request and fall back. GetPlatform
 * hands its spider check to IsSpider, and the nested UserAgent combines these helpers into one
 * snapshot, built anew on each GetUserAgent access.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using System.Collections;

namespace Meta
{
	/// <summary>
	/// 运行时上下问环境
	/// 包括HttpClient个客户端信息
	/// </summary>
	public static partial class MContext
	{
		private static HttpContext httpContext{
			get{ return HttpContext.Current ; }
		}
		/// <summary>
		/// True whenever HttpContext.Current is set, so this can tell background or test code apart
		/// from code running inside a request.
		/// </summary>
		public static bool IsWebRequest { get { return httpContext == null ? false : true; } }

		#region 是否来源于搜索
		/// <summary>
		/// 判断请求是否搜索引擎审查
		/// </summary>
		public static bool IsSearchEnginesGet()
		{
			// A request with no Referer header is never treated as coming from a search site.
			if (httpContext.Request.UrlReferrer == null)
			{
				return false;
			}

			string[] strArray = new string[] { "google", "yahoo", "msn", "baidu", "sogou", "sohu", "sina", "163", "lycos", "tom", "yisou", "iask", "soso", "gougou", "zhongsou" };
			// The whole referrer URL is lowercased and searched for each fixed substring. Any hit
			// counts, including one in a path or query string.
			string str = HttpContext.Current.Request.UrlReferrer.ToString().ToLower();
			for (int i = 0; i < strArray.Length; i++)
			{
				if (str.IndexOf(strArray[i]) >= 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		public static bool IsPost()
		{
			// The comparison is ordinal and case-sensitive against the verb ASP.NET reports.
			return httpContext.Request.HttpMethod.Equals("POST");
		}
		public static bool IsGet()
		{
			return httpContext.Request.HttpMethod.Equals("GET");
		}
		public static bool IsBrowserGet()
		{
			string[] strBrowserArray = new string[] { "ie", "opera", "netscape", "mozilla", "konqueror", "firefox" };
			// Checks the browser type from ASP.NET browser capabilities, lowercased, for any of
			// the listed substrings.
			string strUserAgent = httpContext.Request.Browser.Type.ToLower();
			for (int i = 0; i < strBrowserArray.Length; i++)
			{
				if (strUserAgent.IndexOf(strBrowserArray[i]) >= 0)
				{
					return true;
				}
			}
			return false;
		}
		#region CONTEXT DATA
		/// <summary>
		/// IHttpContext的Items
		/// </summary>
		public static IDictionary Items { get { return httpContext.Items; } }
		/// <summary>
		/// Returns the per-request item under key. If it is missing, a new T is created with its
		/// parameterless constructor and stored, so later calls in the same request get the same
		/// instance. Any exception returns default(T), for example when there is no request or T
		/// has no parameterless constructor.
		/// </summary>
		public static T Item<T>(object key) 
		{
			try
			{
				T o = default(T);
				if (!Items.Contains(key))
				{
					o = (T)Activator.CreateInstance(typeof(T));
					// The lock covers only the store. The Contains check above runs outside it.
					lock (Items.SyncRoot)
						Items[key] = o;
				}
				return (T)Items[key];
			}
			catch { return default(T); }
		}
		#endregion
		#region REQUEST DATA
		public static NameValueCollection QueryString { get { return HttpContext.Current.Request.QueryString; } }
		public static string GetFormString(string key)
		{
			if (httpContext.Request.Form[key] == null)
			{
				return "";
			}
			return httpContext.Request.Form[key];
		}
		public static string GetStringFromQueryOrForm(string strName)
		{
			// The query string wins. The form value is used only when the query value is missing
			// or empty, since GetQueryString maps both cases to "".
			if ("".Equals(GetQueryString(strName)))
			{
				return GetFormString(strName);
			}
			return GetQueryString(strName);
		}
		#endregion

		#region 用户属性辨析
		public static string GetPageName()
		{
			// Takes the last path segment, lowercased: "/a/Index.aspx" gives "index.aspx", and a
			// path ending in "/" gives "".
			string[] urlArr = httpContext.Request.Url.AbsolutePath.Split(new char[] { '/' });
			return urlArr[urlArr.Length - 1].ToLower();
		}
		public static string GetUserIP()
		{
			// This fallback text is kept only if the lookup throws. With no request the overload
			// returns String.Empty, so the result is "".
			string ip = "000.000.000.000";
			try
			{
				ip = GetUserIP(httpContext);
			}
			catch { }
			return ip;
		}
		#region 取Guid
		public static Guid GetGuidFromQueryString(string key)
		{
			Guid Default = Guid.Empty;
			string str = QueryString[key];
			if (str == null)
			{
				return Default;
			}
			try
			{
				// A "#" and anything after it is cut only when it is not the first character.
				// "#abc" stays whole, fails to parse and gives Guid.Empty.
				if (str.IndexOf("#") > 0)
				{
					str = str.Substring(0, str.IndexOf("#"));
				}
				Default = new Guid(str);
			}
			catch { }
			return Default;
		}
		#endregion

		#region 取int
		public static int GetIntFromQueryString(string key)
		{
			// -1 is the default when the key is missing or its value does not parse.
			return GetIntFromQueryString(key, -1);
		}
		public static int GetIntFromQueryString(string key, int defaultValue)
		{
			var str = QueryString[key];
			if (str == null)
			{
				return defaultValue;
			}
			try
			{
				// "12#top" is trimmed to "12" and returns 12. Values that are not numbers, or that
				// overflow Int32, make Convert throw, and the caught exception leaves defaultValue
				// in place.
				if (str.IndexOf("#") > 0)
				{
					str = str.Substring(0, str.IndexOf("#"));
				}
				defaultValue = Convert.ToInt32(str);
			}
			catch { }
			return defaultValue;
		}
		#endregion

		#region 取string
		public static string GetQueryString(string key)
		{
			if (QueryString[key] == null)
			{
				return "";
			}
			return QueryString[key];
		}
		#endregion
		#endregion

		/// <summary>
		/// Each access builds a new UserAgent from the current request. Callers needing several
		/// fields should keep one instance.
		/// </summary>
		public static UserAgent GetUserAgent { get { return new UserAgent() ; } }

		#region HttpRequest
		public static string GetUserIP(HttpContext context)
		{
			string result = String.Empty;
			// Only the null check uses context. The headers below are read from
			// HttpContext.Current.
			if (context == null)
				return result;

			// Tried in order: the forwarded-for header as sent, then REMOTE_ADDR, then
			// UserHostAddress. An empty value moves on to the next source.
			result = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
			if (result == null || result == String.Empty)
				result = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
			if (result == null || result == String.Empty)
				result = HttpContext.Current.Request.UserHostAddress;
			return result;
		}

		/// <summary>
		/// 判断引用该次请求的URL
		/// </summary>
		public static string GetUrlReferrer()
		{
			if (httpContext.Request.UrlReferrer != null)
			{
				return httpContext.Request.UrlReferrer.ToString();
			}
			return "";
		}
		#endregion

		/// <summary>
		/// 获取当前平台
		/// </summary>
		#region GetPlatform
		public static string GetPlatform(out bool spider)
		{
			var request = httpContext.Request;
			// A missing User-Agent header becomes "" so the Contains checks and IsSpider do not
			// throw.
			string userAgent = request.UserAgent ?? "";
			spider = false;
			// Checks run top to bottom and the first match wins, so the specific "NT 5.2" and "NT
			// 5.1" come before the broader "NT 5", which also matches them.
			if (userAgent.Contains("NT 6.1"))
			{
				return "Windows 7";
			}
			if (userAgent.Contains("NT 6.0"))
			{
				return "Windows Vista/Server 2008";
			}
			if (userAgent.Contains("NT 5.2"))
			{
				return "Windows Server 2003";
			}
			if (userAgent.Contains("NT 5.1"))
			{
				return "Windows XP";
			}
			if (userAgent.Contains("NT 5"))
			{
				return "Windows 2000";
			}
			if (userAgent.Contains("NT 4"))
			{
				return "Windows NT4";
			}
			if (userAgent.Contains("Me"))
			{
				return "Windows Me";
			}
			if (userAgent.Contains("98"))
			{
				return "Windows 98";
			}
			if (userAgent.Contains("95"))
			{
				return "Windows 95";
			}
			if (userAgent.Contains("Mac"))
			{
				return "Mac";
			}
			if (userAgent.Contains("Unix"))
			{
				return "UNIX";
			}
			if (userAgent.Contains("Linux"))
			{
				return "Linux";
			}
			if (userAgent.Contains("SunOS"))
			{
				return "SunOS";
			}
			if (userAgent.Contains("SunOS"))
			{
				return "iPhone";
			}
			if (userAgent.Contains("iPad"))
			{
				return "iPad";
			}
			if (userAgent.Contains("Android"))
			{
				return "Android";
			}
			string name;
			// IsSpider runs only when no token above matched. A crawler whose agent contains one
			// of those tokens keeps spider false and gets that platform name.
			if (spider = IsSpider(userAgent, out name))
			{
				return name;
			}
			// The last fallback before "Unknown" is the platform from ASP.NET browser
			// capabilities.
			if (request.Browser != null && !string.IsNullOrEmpty(request.Browser.Platform))
			{
				// CE2005直接返回平台限制为WinCE导致的
				return request.Browser.Platform.Replace("WinCE", "Windows CE");
			}
			return "Unknown";
		}
		#endregion

		#region 判断蜘蛛
		public static bool IsSpider(string userAgent, out string name)
		{
			// Lowercasing makes every check case-insensitive. A null userAgent throws here, and
			// GetPlatform passes "" instead.
			userAgent = userAgent.ToLower();
			name = "";
			if (userAgent.Contains("baiduspider") && userAgent.Contains("www.baidu.com/search/spider.htm"))
			{
				name = "Baidu";
			}
			else if (userAgent.Contains("yahooseeker/"))
			{
				name = "Yahoo";
			}
			else if (userAgent.Contains("yahoo!"))
			{
				// Once "yahoo!" is seen, no later branch is tried. Without one of these two help
				// URLs, name stays "" and the method returns false.
				if (userAgent.Contains("help.yahoo.com/help/us/ysearch/slurp") || userAgent.Contains("misc.yahoo.com.cn/help.html"))
				{
					name = "Yahoo";
				}
			}
			else if (userAgent.Contains("googlebot") || userAgent.Contains("mediapartners-google") || userAgent.Contains("google image crawler"))
			{
				name = "Google";
			}
			else if (userAgent.Contains("sogou") && userAgent.Contains("spider"))
			{
				name = "Sogou";
			}
			else if (userAgent.Contains("sohu-search"))
			{
				name = "Sohu";
			}
			else if (userAgent.Contains("youdaobot/") && userAgent.Contains("www.youdao.com/help/webmaster/spider/"))
			{
				name = "Youdao";
			}
			else if (userAgent.Contains("yodaobot/") && userAgent.Contains("www.yodao.com/help/webmaster/spider/"))
			{
				name = "Youdao";
			}
			else if (userAgent.Contains("msnbot") && userAgent.Contains("search.msn.com/msnbot.htm"))
			{
				name = "Bing";
			}
			else if (userAgent.Contains("qihoobot"))
			{
				name = "Qihoo";
			}
			else if (userAgent.Contains("sosospider"))
			{
				name = "Soso";
			}
			else if (userAgent.Contains("ia_archiver") || userAgent.Contains("iaarchiver"))
			{
				name = "Alexa";
			}
			else if (userAgent.Contains("aspseek/"))
			{
				name = "ASPSeek";
			}
			else if (string.Compare(userAgent, "oracle ultra search", true) == 0)
			{
				name = "Oracle";
			}
			else if (userAgent.Contains("lexxebot/"))
			{
				name = "Lexxe";
			}
			// The result is true exactly when one branch set a name.
			return !string.IsNullOrEmpty(name);
		}
		#endregion

		#region path

		/// <summary>
		/// 输出MapPath地址
		/// </summary>
		/// <param name="path">绝对地址或相对地址</param>
		public static string MapPath(string path)
		{
			// A null path throws inside the try and is returned as null by the catch. Any other
			// failure also returns the input unchanged.
			try
			{
				//绝对路径
				if (path.IndexOf(@":\") > 0 || path.IndexOf("://") > 0)
					return path;
				// Inside a request the server maps the path. Outside one, "~/bin/meta.lic" becomes
				// BaseDirectory combined with "bin\meta.lic".
				if (httpContext != null)
					return httpContext.Server.MapPath(path);
				//非asp.net环境下用相对路径的
				if (path.StartsWith("~/"))
					path = path.Substring(2);
				else if (path.StartsWith("/"))
					path = path.Substring(1);
				return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Replace('/', System.IO.Path.DirectorySeparatorChar));
			}
			catch { return path; }
		}
		#endregion

		#region redirect
		public static void Redirect(string url)
		{
			// Does nothing outside a request or when url is null or empty.
			if(httpContext != null && !string.IsNullOrEmpty( url))
				httpContext.Response.Redirect(url);
		}
		#endregion

		#region url path

		public static string HostPath
		{
			get
			{
				if (httpContext != null)
				{
					var port = httpContext.Request.Url.Port == 80 ? string.Empty : ":" + httpContext.Request.Url.Port.ToString();
					return string.Format("{0}://{1}{2}", httpContext.Request.Url.Scheme, httpContext.Request.Url.Host, port);
				}
				return "";
			}
		}
		/// <summary>
		/// 获取当前网站虚拟目录,相对目录，最后1个字符不为'/',如./porta
		/// </summary>
		public static string ApplicationPath
		{
			get
			{
				var appPath = "/";
				if (httpContext != null)
				{
					appPath = httpContext.Request.ApplicationPath;
				}
				else
				{
					appPath = System.Web.HttpRuntime.AppDomainAppVirtualPath;
				}
				// The root application "/" is turned into "" so UrlBase does not produce a double
				// slash. "/portal" is returned unchanged.
				if (appPath == "/")
				{
					return string.Empty;
				}
				return appPath;
			}
		}
		/// <summary>
		/// 取网站路径,含http部分,最后1个字符不为'/',如http://www.yoursite.com/virualpath
		/// </summary>
		public static string UrlBase
		{
			get { return MContext.HostPath + MContext.ApplicationPath; }
		}
		/// <summary>
		/// 取回没有参数的应用程序路径，即除去"?"及以后部分
		/// </summary>
		public static string RawPath
		{
			get
			{
				// "/a/b.aspx?id=1" gives "/a/b.aspx". When RawUrl is empty, Request.Path is used.
				var item = httpContext.Request.RawUrl;
				if (!string.IsNullOrEmpty(item))
					return item.Split('?')[0];
				return httpContext.Request.Path;
			}
		}
		/// <summary>
		/// 获取站点URL地址
		/// </summary>
		private static string GetSiteUrl()
		{
			string url = httpContext.Request.Url.Host.Replace("www.", String.Empty);
			string appPath = httpContext.Request.ApplicationPath;
			if (appPath.EndsWith("/")) appPath = appPath.Remove(appPath.Length - 1, 1);

			return url + appPath;
		}
		#endregion
		#region server
		public static string GetServerString(string name)
		{
			if (httpContext.Request.ServerVariables[name] == null)
			{
				return "";
			}
			// A missing server variable gives "" rather than null.
			return httpContext.Request.ServerVariables[name].ToString();
		}
		#endregion
		#region UserAgent
		public class UserAgent
		{
			public readonly bool Spider;
			public readonly bool Wap;
			public readonly string CPU;
			public readonly string OS;
			public readonly string IP;
			public readonly string Clr;
			public readonly string Browser;
			public readonly bool ActiveX;
			public readonly bool CSS;
			public readonly bool Cookies;
			public readonly string Language;

			internal UserAgent()
			{
				// Requires a live request. Every field is read once here, so the object does not
				// change after construction.
				var hr = MContext.httpContext.Request;

				ActiveX = hr.Browser.ActiveXControls;
				CSS = hr.Browser.SupportsCss;
				// "IE" in the browser name is expanded, then version and a beta marker are
				// appended.
				Browser = hr.Browser.Browser.Replace("IE", "Internet Explorer") + " " + hr.Browser.Version + (hr.Browser.Beta ? "(beta)" : "");
				Clr = hr.Browser.ClrVersion == null ? "不支持" : hr.Browser.ClrVersion.ToString();
				Cookies = hr.Browser.Cookies;
				IP = GetUserIP();
				// Only the first, most preferred Accept-Language entry is kept.
				Language = hr.UserLanguages == null ? "" : hr.UserLanguages[0];
				// The readonly Spider field can be passed as out because this is the constructor.
				OS = MContext.GetPlatform(out Spider);

				string accept = hr.ServerVariables["HTTP_ACCEPT"];
				if (!string.IsNullOrEmpty(accept))
				{
					// This is a case-sensitive substring test. With no Accept header, Wap stays
					// false.
					Wap = accept.IndexOf("wap") > -1;
				}
				CPU = hr.ServerVariables["HTTP_UA_CPU"] != null ? hr.ServerVariables["HTTP_UA_CPU"] : "未知";

			}
		}
		#endregion
	}

}
