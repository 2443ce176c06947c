/*
 * Builds template paths and URLs from a template root and the current theme. The root comes from
 * the "templatepath" setting, or "~/template/" when that is empty. The theme comes from the
 * variable provider, with "default" as the fallback. ResolveUrl places a relative URL inside the
 * current theme folder, or inside the default theme folder when that file is missing.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace Meta.Portal.Channels
{
	public class PageHelper
	{
		public static string GetTemplatePath
		{
			get
			{
				string path = GeneralConfig.GetValue("templatepath");
				if (!string.IsNullOrEmpty(path))
					return path;
				return "~/template/";
			}
		}

		/// <summary>
		/// 取当前模板名称
		/// </summary>
		public static string CurrentTemplateTheme
		{
			get
			{
				return VariableProvider.Instance().CurrentTemplateTheme("default");
			}
		}

		public static string DefaultTemplateTheme
		{
			get
			{
				return "default";
			}
		}

		/// <summary>
		/// 取完整的模板文件名
		/// </summary>
		/// <param name="tempLate"></param>
		/// <returns></returns>
		public static string GetTemplate(string tempLate)
		{
			// Unlike GetThemePath, no slash is added after the root. A configured root without a
			// trailing slash is joined straight to the theme name.
			return GetTemplatePath + CurrentTemplateTheme+"/" + tempLate;
		}


		/// <summary>
		/// 取theme路径名
		/// </summary>
		/// <returns></returns>
		public static string GetThemePath()
		{
			string path = GetTemplatePath;
			if (!path.EndsWith("/"))
				path += "/";
			return path + CurrentTemplateTheme + "/";
		}

		public static string ResolveUrl(string url)
		{
			if (!string.IsNullOrEmpty(url))
			{

				if (url[0] != '/' && url[0] != '~')
				{
					string path = GetTemplatePath;
					if (!path.EndsWith("/"))
						path += "/";
					string temp = path + CurrentTemplateTheme + "/" + url;
					// Example: "css/a.css" with theme "blue" gives "~/template/blue/css/a.css". If
					// that file is missing it gives "~/template/default/css/a.css", and that path
					// is not checked.
					if (!Utils.FileExist(temp))
					{
						temp = path + DefaultTemplateTheme + "/" + url;
							
					}
					return temp;


				}
				return url;
			}
			return url;
		}


		/// <summary>
		/// 是否使用绝对路径
		/// </summary>
		public static bool AbsoluteUrl
		{
			get { return Meta.Web.Configuration.GeneralConfig.GetBoolFromSettings("AbsoluteUrl"); }
		}
	}
}
