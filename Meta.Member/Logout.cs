/*
 * Signs the current user out and sends the browser to a return page limited to relative or http(s)
 * URLs. When an agent session (IsAgen) is active, only that session is ended, and the request is
 * redirected to the admin page stored in session or to the member center. Otherwise the user is
 * signed out and the script from Syn.SetSyn is written, followed by a script that navigates to the
 * target chosen by GetUrl.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Passport;
using Meta.Contents;
using Meta.Controls;

namespace Meta.Member
{
    public class Logout : FormPage
    {
        PassportConfig pc = PassportConfig.GetConfig();

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Meta.Passport.Authentication.IsAgen)
            {
                //退出代管转到管理员帐号登陆
                Meta.Passport.Authentication.AgenLogout();

                object ma = Session[MemberList.SrcAdminPage];

                MContext.Redirect(ma == null ? ResolveUrl(Urls.GetUrl("membercenter")) : ma.ToString());

                // Returning here keeps the full sign-out below from running for an agent session.
                return;
            }

            User user = Users.CurrentUser;

            Meta.Passport.Authentication.SignOut();

            string sc = Syn.SetSyn("logout", "", new System.Collections.Generic.Dictionary<string, string>());

            // The URL is JavaScript-string-encoded because it sits inside a single-quoted script
            // literal.
            sc += "<script type='text/javascript'>window.location.href='" + HttpUtility.JavaScriptStringEncode(GetUrl()) + "'</script>";

            Response.Write(sc);
        }

        /// <summary>
        /// 返回到页面
        /// </summary>
        /// <returns></returns>
        string GetUrl()
        {
            // Priority: the "ret" parameter if IsWebUrl accepts it, then the referrer when it is a
            // different page, then the site root.
            string url = Request["ret"];//获得要返回到页面
            if (!IsWebUrl(url))
            {
                url = null;
            }

            if (string.IsNullOrEmpty(url))
            {
                Uri uri = Request.UrlReferrer;
                // A referrer equal to this page is skipped so the browser is not sent straight
                // back to logout.
                if (uri != null && uri.AbsolutePath != Request.Url.AbsolutePath)
                {
                    // Only path and query are kept, so the target stays on the current host.
                    url = uri.PathAndQuery;
                }
            }

            if (string.IsNullOrEmpty(url))
            {
                url = this.ResolveUrl("~/");
            }

            return url;
        }

        private static bool IsWebUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            // Backslashes are normalized first, so both "\\host" and "//host" are rejected as
            // protocol-relative.
            if (url.Replace('\\', '/').StartsWith("//"))
                return false;

            int end = url.IndexOfAny(new char[] { '/', '?', '#' });
            string head = end < 0 ? url : url.Substring(0, end);
            if (head.IndexOf(':') < 0)
                return true;

            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
