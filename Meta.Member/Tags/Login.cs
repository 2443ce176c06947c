/*
 * Renders a member login form and handles its posted callback. GetPostPage passes the form's user
 * and pass field names on the post address, and GetCallbackResult reads them back to find the
 * credentials. For valid credentials on an active account, it sets the auth cookie, runs the login
 * sync and returns script that redirects to the referring page's ret address. Any other outcome
 * returns script that redirects back with an alert.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using System.Web;
using Meta.Passport;
using Meta.Generating;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 用户登录表单
    /// </summary>
    public class Login : FormTag
    {
        public Login() : base("") { }
        public Login(string expression) : base(expression) { }
        public Login(string att, string par) : base(att, par) { }

        /// <summary>
        /// Both attributes must be set, or neither is appended. For example, user=name and pass=pwd
        /// add "&amp;user=name&amp;pass=pwd".
        /// </summary>
        protected override string GetPostPage()
        {
            string u=this.Attributes["user"];
            string p = this.Attributes["pass"];
            if (!string.IsNullOrEmpty(u) && !string.IsNullOrEmpty(p))
            {
              return   base.GetPostPage()+"&user="+u+"&pass="+p;
            }
            return base.GetPostPage();
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            // Failures redirect to the login value in the request, or else to the referring page.
            string from = request["login"];
            if (string.IsNullOrEmpty(from))
                from = HttpContext.Current.Request.UrlReferrer.ToString();
            string result = "";
            try
            {
                string userkey = request.QueryString["user"];
                string passkey = request.QueryString["pass"];
                // Unless both names are in the query, the fields username and password are read.
                if (string.IsNullOrEmpty(userkey) || string.IsNullOrEmpty(passkey))
                {
                    userkey = "username"; passkey = "password";
                }  
                string u = request[userkey];
                string p = request[passkey];
               // Cookie and sync lifetime. It defaults to 60*60*24*30 = 2592000 when expires is
               // missing or not a number.
               int dat= TypeParse.ToInt( request["expires"],60*60*24*30);
                User user = Users.GetUser(u);
                if (Users.ValidateUser(u, p))
                {
                    // Only state 1 logs in. State 2 gets the disabled message, and any other state
                    // gets the awaiting-review message.
                    if (user.State == 1)
                    {
                        // ret is taken from the referring page's query, not from this request.
                        UrlParams par = new UrlParams(HttpContext.Current.Request.UrlReferrer.Query);
                        string ret = par["ret"];
                        if (ret == null)
                            ret = "";
                        Authentication.SetAuthCookie(Users.GetUser(u), dat);
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("password",p);
                        dic.Add("expires",dat.ToString());
                        string sy=Syn.SetSyn("login",u,dic);
                        result = sy+"<script>window.location.href='" + ScriptUrl(ret) + "';</script>";
                    }
                    else
                    {
                        string tmpStr = "";
                        if (user.State == 2)
                        {
                            tmpStr = "账户未通过审核或被禁用！";
                        }
                        else
                        {
                            tmpStr = "等待管理员审核！";
                        }
                        result = "<script>window.location.href='" + ScriptUrl(from) + " ';alert('" + tmpStr + "');</script>";
                    }
                }
                else
                    result = "<script>window.location.href='" + ScriptUrl(from) + " ';alert('登录失败：用户名或密码错误!');</script>";
            }
            catch (Exception ex)
            {
                Meta.Diagnostics.Log.WriteErrorX(ex.ToString());
                result = @"<script>window.location.href='" +
                  ScriptUrl(HttpContext.Current.Request.UrlReferrer.ToString()) +
                 @"';alert('运行错误：" + HttpUtility.JavaScriptStringEncode(ex.Message) + @"!');</script>";
            }
            return result;
        }

        /// <summary>
        /// Resolves url against the current request address. It returns the given url,
        /// JavaScript-encoded, only when the resolved form is http or https on the request's host.
        /// Empty input, or any other result, gives an empty string.
        /// </summary>
        private static string ScriptUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "";
            Uri uri;
            if (!Uri.TryCreate(HttpContext.Current.Request.Url, url, out uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                || !string.Equals(uri.Host, HttpContext.Current.Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                return "";
            return HttpUtility.JavaScriptStringEncode(url);
        }
    }
}
