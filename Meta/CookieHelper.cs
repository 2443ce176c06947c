/*
 * Reads and writes cookies on the current ASP.NET request and response, and keeps one
 * CookieContainer for outgoing HTTP calls. Values are URL-encoded on write and URL-decoded on
 * read, so GetCookie returns what WriteCookie was given. Both write overloads need
 * HttpContext.Current to be set.
 */
using System;
using System.Web;
using System.Net;

namespace Meta
{
    /// <summary>
    ///用于操作 Cookie 的类
    /// </summary>
    public static class CookieHelper
    {
        public static void WriteCookie(string strName, string strValue)
        {
            // Reuses the cookie object the request already holds under this name, or makes a new
            // one, then appends it to the response so the browser gets the new value.
            HttpCookie cookie = HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            cookie.Value = HttpUtility.UrlEncode(strValue);
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        public static void WriteCookie(string strName, string strValue, int expires)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[strName];
            if (cookie == null)
            {
                cookie = new HttpCookie(strName);
            }
            cookie.Value = HttpUtility.UrlEncode(strValue);
            // Expiry is in minutes from the server's local time; for example 30 sets the cookie to
            // expire half an hour from now.
            cookie.Expires = DateTime.Now.AddMinutes(expires);
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        public static string GetCookie(string strName)
        {
            if (HttpContext.Current.Request.Cookies != null && HttpContext.Current.Request.Cookies[strName] != null)
            {
                return HttpUtility.UrlDecode(HttpContext.Current.Request.Cookies[strName].Value);
            }
            // A missing cookie, or a request with no cookie collection, gives an empty string
            // rather than null.
            return "";
        }

        /// <summary>
        /// Created once and shared by every caller in the process.
        /// </summary>
        static readonly CookieContainer container = new CookieContainer();

        /// <summary>
        /// 本进程保存的 Cookie：按地址的域与路径带出，响应设置的 Cookie 存回其中
        /// </summary>
        public static CookieContainer GetCookieContainerByUri(Uri uri)
        {
            return container;
        }
    }
}
