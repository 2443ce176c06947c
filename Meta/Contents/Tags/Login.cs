/*
 * Form tag that handles a login post and answers with a small script that redirects the browser.
 * Valid credentials for a user in state 1 set the auth cookie and send the browser to the "ret"
 * address from the referring page's query, or else back to the referrer. Other states and wrong
 * credentials go back to the referrer with an alert, and any exception produces an alert with its
 * message.
 */
namespace Meta.Contents.Tags
{
    using System;

    using Meta;
    using Meta.Generating.Tags;
    using Meta.Passport;
    using System.Web;
    using System.Web.UI;

    public class Login : FormTag
    {
        public Login() : base("")
        {

        }

        public Login(string expression) : base(expression)
        {

        }

        public Login(string att ,string par) : base(att, par)
        {

        }

        public override string GetCallbackResult(HttpRequest request)
        {
            // The referrer, or the current URL when there is none, is both the default destination
            // and the base that relative "ret" values are resolved against.
            Uri referrer = HttpContext.Current.Request.UrlReferrer ?? HttpContext.Current.Request.Url;
            try
            {
                string username = request["username"];
                string password = request["password"];
                // The parsed expires value, with the hexadecimal constant as second argument, is
                // passed unchanged to SetAuthCookie.
                int expire = TypeParse.ToInt(request["expires"], 0x278d00);
                string message = "";
                if (Users.ValidateUser(username, password))
                {
                    User user = Users.GetUser(username);
                    // Only state 1 logs in: state 2 gets the disabled message and any other state
                    // the waiting-for-approval message.
                    if (user.State == 1)
                    {
                        UrlParams query = new UrlParams(referrer.Query);
                        string returnUrl = query["ret"];
                        // A missing "ret" sends the user back to the referrer, while an empty
                        // "ret" is returned empty by GetReturnUrl.
                        if (returnUrl == null)
                        {
                            returnUrl = referrer.ToString();
                        }
                        else
                        {
                            returnUrl = GetReturnUrl(returnUrl, referrer, HttpContext.Current.Request.Url);
                        }
                        Meta.Passport.Authentication.SetAuthCookie(Users.GetUser(username), expire);
                        // JavaScriptStringEncode escapes quotes and backslashes so the address
                        // cannot end the script's string literal.
                        return ("<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(returnUrl) + "';</script>");
                    }
                    if (user.State == 2)
                    {
                        message = "账户未通过审核或被禁用！";
                    }
                    else
                    {
                        message = "等待管理员审核！";
                    }
                }
                else
                {
                    message = "登录失败：用户名或密码错误!";
                }
                string referrerUrl = HttpUtility.JavaScriptStringEncode(referrer.ToString());
                return (string.Concat(new object[] { "<script>window.location.href='", referrerUrl, " ';alert('", message, "');</script>" }));
            }
            catch (Exception exception)
            {
                return ("<script>alert('运行错误：" + HttpUtility.JavaScriptStringEncode(exception.Message) + "!');window.location.href='" + HttpUtility.JavaScriptStringEncode(referrer.ToString()) + "';</script>");
            }
        }

        private static string GetReturnUrl(string ret, Uri referrer, Uri current)
        {
            // An empty value is passed through unchanged.
            if (ret.Length == 0)
            {
                return ret;
            }
            Uri target;
            // ret is resolved against the referrer and kept only if it is http or https on the
            // same host as the current request. For example, "/user/home" becomes that host's
            // /user/home, while an address on another host or with another scheme falls back to
            // the referrer.
            if (Uri.TryCreate(referrer, ret, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, current.Host, StringComparison.OrdinalIgnoreCase))
            {
                return target.AbsoluteUri;
            }
            return referrer.ToString();
        }

    }
}
