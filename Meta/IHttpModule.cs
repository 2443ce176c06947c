/*
 * Handles each ASP.NET request through two events. On BeginRequest it matches the request path
 * against the rewrite rules from configuration, and the first rule that matches rewrites the path.
 * The original query string is carried over to the new path. On an application error it logs the
 * request details and exception, then writes a message page. The rules come from RewriterConfig,
 * which caches what it deserialized from meta.config.
 */
using System;
using System.IO;
using System.Web;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.Caching;
using System.Web.Configuration;
using System.Resources;
using System.Text.RegularExpressions;
using Meta.Diagnostics;
using Meta.Tasking;

namespace Meta
{
    public class MHttpModule : IHttpModule
	{
		/// <summary>
		/// Besides hooking the events, this starts the task runtime once, if task configuration
		/// enables it and it is not already running.
		/// </summary>
		public virtual void Init(HttpApplication app)
		{
			app.Error += new EventHandler(Application_OnError);
			app.BeginRequest+=new EventHandler(app_OnBeginRequest);

            // start task service
            if (!TaskRuntime.Instance().Started && TaskConfig.GetConfig().Enabled)
                TaskRuntime.Instance().Start();

		}

		protected virtual void app_OnBeginRequest(object sender, EventArgs e)
		{
			HttpApplication app=(HttpApplication)sender;
			Rewrite(app.Request.Url.AbsolutePath,app);
		}

		private void RewriteUrl(HttpContext context, string sendToUrl)
		{
			string sendToUrlLessQString;
			string filePath;

			// Discards the mapped physical path; only the path rewrite has an effect.
			RewriteUrl(context, sendToUrl, out sendToUrlLessQString, out filePath);

		}


		private void RewriteUrl(HttpContext context, string sendToUrl, out string sendToUrlLessQString, out string filePath)
		{
			// The incoming query string is appended to the target. For example, a target of
			// /a.aspx?id=1 with request query p=2 becomes /a.aspx?id=1&p=2.
			if (context.Request.QueryString.Count > 0)
			{
				if (sendToUrl.IndexOf('?') != -1)
				{
					sendToUrl = sendToUrl + "&" + context.Request.QueryString.ToString();
				}
				else
				{
					sendToUrl = sendToUrl + "?" + context.Request.QueryString.ToString();
				}
			}

			string filePhysicalPath = "";
			sendToUrlLessQString = sendToUrl;
			// Splits the path from the query. A '?' at position 0 is not split, and the whole
			// string stays as the path.
			if (sendToUrl.IndexOf('?') > 0)
			{
				sendToUrlLessQString = sendToUrl.Substring(0, sendToUrl.IndexOf('?'));
				filePhysicalPath = sendToUrl.Substring(sendToUrl.IndexOf('?') + 1);
			}
			filePath = "";
			filePath = context.Server.MapPath(sendToUrlLessQString);
			context.RewritePath(sendToUrlLessQString, "", filePhysicalPath);
		}


		private string ResolveUrl(string appPath, string url)
		{
			url = Locations.Fomat(url);

			// Expands a leading ~ against the application path. With /app: ~ gives /app, ~/x gives
			// /app/x, and ~x gives /app/x. With the root path /: ~/x gives /x.
			if (url.Length == 0 || url[0] != '~')
			{
				return url; // there is no ~ in the first character position, just return the url
			}
			else
			{
				if (url.Length == 1)
				{
					return appPath; // there is just the ~ in the URL, return the appPath 
				}
				if (url[1] == '/' || url[1] == '\\')
				{
					// url looks like ~/ or ~\
					if (appPath.Length > 1)
					{
						return appPath + "/" + url.Substring(2);
					}
					else
					{
						return "/" + url.Substring(2);
					}
				}
				else
				{
					// url looks like ~something
					if (appPath.Length > 1)
					{
						return appPath + "/" + url.Substring(1);
					}
					else
					{
						return appPath + url.Substring(1);
					}
				}
			}
		}

		protected virtual void Rewrite(string requestedPath, HttpApplication app)
		{
			try
			{
				List<RewriterRule> rules = RewriterConfig.GetConfig().Rules;
				for (int i = 0; i < rules.Count; i++)
				{
                    // Each pattern is anchored at both ends and ignores case, so a rule must match
                    // the whole requested path, not just part of it.
                    string source = "^" + ResolveUrl(app.Context.Request.ApplicationPath, rules[i].LookFor) + "$";
					Regex re = new Regex(source, RegexOptions.IgnoreCase);
					if (re.IsMatch(requestedPath))
					{
						// SendTo may use regex substitutions such as $1 from the LookFor match,
						// and is ~-expanded after the replacement.
						string sendToUrl = ResolveUrl(app.Context.Request.ApplicationPath, re.Replace(requestedPath, rules[i].SendTo));
						RewriteUrl(app.Context, sendToUrl);
						// Only the first matching rule is applied; later rules are not tried.
						break;
					}
				}
			}
			catch//发送的地址重写出错 into don't rewrite 
			{
			}
		}

		public virtual void Dispose()
		{
		}

		public void Application_OnError(object sender, EventArgs e)
		{
			HttpApplication app = (HttpApplication)sender;
			HttpContext context = app.Context;
			// Clears any partial output before the error page is written.
			context.Response.Clear();  
 
			//log to file
			try
			{
				string username=context.User==null ? "":context.User.Identity.Name;
                Log.WriteError("-------------------------------------------------------\r\n" +
					"datetime: " + System.DateTime.Now.ToString() + "\r\n" +
					"username: " + username + "\r\n" +
					"ipaddress: " + MContext.GetUserIP() + "\r\n" +
					"url:      " + context.Request.Url.ToString() + "\r\n" +
					"\r\n" +
					"-------------------------------------------------------\r\n" +
					HttpUtility.HtmlEncode(context.Server.GetLastError().ToString()) +
					"\r\n" +
					"-------------------------------------------------------\r\n");
			}
			catch
			{
			}
  
			CustomErrorsSection customError = (CustomErrorsSection)WebConfigurationManager.GetWebApplicationSection("system.web/customErrors");
			
			string errMEssage="";
			// When custom errors are Off, the full exception text is shown; otherwise only the
			// first line of an MException, either the error itself or its inner exception, or a
			// generic resource message.
			if(customError.Mode==CustomErrorsMode.Off)
				errMEssage=HttpUtility.HtmlEncode(context.Server.GetLastError().ToString()).Replace("\n","<br>");
			else
			{
				MException ex=context.Server.GetLastError() as MException;
				if(ex==null) ex=context.Server.GetLastError().InnerException as  MException;
				if(ex!=null)
					errMEssage=HttpUtility.HtmlEncode(ex.Message.Split(new char[]{ '\n'})[0]);
				else
                    errMEssage = ResourceLoader.GetString("systemerror");
			}

            PageHelper.WriterMessagePage(ResourceLoader.GetString("Runtime error"), errMEssage, "", 400, 120);


		}
	}

	/// <summary>
	/// Summary description for RewriterConfig.
	/// </summary>
    [Serializable, System.Xml.Serialization.XmlRoot("Rewriter")]
	public class RewriterConfig
	{
		private List<RewriterRule> rules;
		private static string key="MCACHE_CONFIG_REWRITER";
		public static RewriterConfig GetConfig()
		{
            // Loads only when nothing is cached and meta.config exists. The cached entry is tied
            // to that file through a CacheDependency, so changing the file drops the entry and the
            // next call reloads it.
            if (MCache.Get(RewriterConfig.key) == null)
            {
                string f = MContext.MapPath(AppSettings.ConfigPath + "meta.config");
                if (System.IO.File.Exists(f))
                {
                    System.Xml.Serialization.XmlSerializer ser = SerializationHelper.GetXmlSerializer(typeof(RewriterConfig));
                    MCache.Max(RewriterConfig.key, ser.Deserialize(new System.Xml.XmlNodeReader(MetaConfig.GetXmlNode("Rewriter"))), new CacheDependency(f));
                }
            }
			// When the file is missing and nothing is cached, the cache lookup gives null, so this
			// returns null.
			return (RewriterConfig)MCache.Get(key);
		}

		
        public List<RewriterRule> Rules
		{
			get{ return rules; }
			set{ rules=value; }
		}
	}
}
