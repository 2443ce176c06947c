/*
 * Gives callers the MContext.Current.X style of request access. Current builds a new
 * CurrentContext on every access, and that object holds no state of its own. Each member forwards
 * to static Meta.MContext, TypeParse, StringHelper, CookieHelper or PageHelper members, and
 * per-request values live in HttpContext.Items. Utils, Messages and ResourceManager forward in the
 * same way for conversion, paths, cookies, error pages and resource strings.
 */
using System.Collections.Specialized;
using System.Web;

namespace Meta
{
    public static partial class MContext
    {
        public static Web.CurrentContext Current { get { return new Web.CurrentContext(); } }

        public static string GetString(string key) { return ResourceLoader.GetString(key); }
    }
}

namespace Meta.Web
{
    /// <summary>
    /// 旧版调用的请求上下文 (MContext.Current.X): 以实例成员转到 Meta.MContext 的静态成员,
    /// 索引器读写本次请求的 HttpContext.Items
    /// </summary>
    public class CurrentContext
    {

        /// <summary>
        /// Reads and writes HttpContext.Current.Items, so outside a request Context is null and
        /// both accessors throw NullReferenceException.
        /// </summary>
        public object this[string key]
        {
            get { return Context.Items[key]; }
            set { Context.Items[key] = value; }
        }

        public HttpContext Context { get { return HttpContext.Current; } }
        public System.Collections.IDictionary Items { get { return Context.Items; } }
        /// <summary>
        /// 本次请求的用户: 设置后本次请求内读到所设的用户
        /// </summary>
        public Meta.Passport.User User
        {
            // A stored value that is missing or is not a User falls back to Users.CurrentUser.
            // Assigning null removes the override for the rest of the request.
            get { return (Context.Items["MContext.User"] as Meta.Passport.User) ?? Meta.Passport.Users.CurrentUser; }
            set { Context.Items["MContext.User"] = value; }
        }
        /// <summary>
        /// 本次请求的用户名: 设置后本次请求内读到所设的名称
        /// </summary>
        public string UserName
        {
            // Falls back to the effective User's name, so setting only User also changes what
            // UserName returns, unless a name was stored.
            get { return (Context.Items["MContext.UserName"] as string) ?? User.UserName; }
            set { Context.Items["MContext.UserName"] = value; }
        }
        public bool IsAuthenticated { get { return Meta.Passport.Authentication.IsAuthenticated; } }
        public string IPAddress { get { return Meta.MContext.GetUserIP(); } }
        public NameValueCollection QueryString { get { return Meta.MContext.QueryString; } }
        public string HostPath { get { return Meta.MContext.HostPath; } }
        public string HostUrl { get { return Meta.MContext.UrlBase; } }
        public string ApplicationPath { get { return Meta.MContext.ApplicationPath; } }
        public string PageName { get { return Meta.MContext.GetPageName(); } }
        public string MapPath(string path) { return Meta.MContext.MapPath(path); }
        public string GetQueryString(string key) { return Meta.MContext.GetQueryString(key); }
        public int GetIntFromQueryString(string key, int defaultValue) { return Meta.MContext.GetIntFromQueryString(key, defaultValue); }
        public int GetIntFromQueryString(string key) { return Meta.MContext.GetIntFromQueryString(key); }
        public System.Guid GetGuidFromQueryString(string key) { return Meta.MContext.GetGuidFromQueryString(key); }
        public void Redirect(string url) { Meta.MContext.Redirect(url); }
    }

    /// <summary>
    /// 旧版的转换与路径工具, 转到 TypeParse 与 StringHelper
    /// </summary>
    public static class Utils
    {
        public static int ToInt(object value) { return TypeParse.ToInt(value); }
        public static int ToInt(object value, int defValue) { return TypeParse.ToInt(value, defValue); }
        public static bool IsAbsoluteUrl(string url) { return StringHelper.IsAbsoluteUrl(url); }
        /// <summary>
        /// Resolves against the current MContext.ApplicationPath.
        /// </summary>
        public static string ResolveUrl(string url) { return ResolveUrl(Meta.MContext.ApplicationPath, url); }
        public static bool FileExist(string path) { return System.IO.File.Exists(path); }
        public static System.DateTime ToDateTime(object value, System.DateTime defValue) { return TypeParse.ToDateTime(value, defValue); }
        public static string GetCookie(string name) { return CookieHelper.GetCookie(name); }
        public static void WriteCookie(string name, string value, int expires) { CookieHelper.WriteCookie(name, value, expires); }
        public static string UnicodeSubString(string str, int len, string end) { return StringHelper.UnicodeSubString(str, len, end); }

        /// <summary>
        /// 以 ~/ 开头的地址换成 appPath 下的地址
        /// </summary>
        public static string ResolveUrl(string appPath, string url)
        {
            // Only paths starting with ~/ change; null, a bare ~ and any other text come back as
            // given.
            if (url == null || !url.StartsWith("~/")) return url;
            // Trailing slashes on appPath are trimmed and the substring keeps its leading slash:
            // /site/ with ~/a.aspx gives /site/a.aspx, and / with ~/a.aspx gives /a.aspx.
            return appPath.TrimEnd('/') + url.Substring(1);
        }
    }

    public static class Messages
    {
        public static void RedirectErrorPage(string message) { PageHelper.RedirectErrorPage(message); }
        public static void RedirectErrorPage(string message, string url) { PageHelper.RedirectErrorPage(message, url); }
        /// <summary>
        /// The one-argument form passes false for back.
        /// </summary>
        public static void ShowDialog(string message) { PageHelper.ShowDialog(message, false); }
        public static void ShowDialog(string message, bool back) { PageHelper.ShowDialog(message, back); }
        /// <summary>
        /// Only the exception's Message text is passed on, so a null exception throws.
        /// </summary>
        public static void RedirectErrorPage(System.Exception ex) { RedirectErrorPage(ex.Message); }
        public static void RedirectMessagePage(string title, string message) { PageHelper.RedirectMessagePage(title, message); }
        public static void RedirectMessagePage(string title, string message, string url) { PageHelper.RedirectMessagePage(title, message, url); }
    }

    public static class ResourceManager
    {
        /// <summary>
        /// The ResourceManager.GetString calls in MetaException.Message resolve to this class.
        /// </summary>
        public static string GetString(string key) { return ResourceLoader.GetString(key); }
    }
}
