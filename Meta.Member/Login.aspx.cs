/*
 * Login page that checks the security code and accepts either a user name or an 11-digit number
 * beginning 189, 13 or 15, which is looked up to a user name. It validates the password and, for
 * an account in state 1, sets the auth cookie. A successful login does not redirect on the server.
 * Instead it registers a startup script made of the Syn.SetSyn markup followed by a redirect to
 * the return URL, and swaps the input panel for the tip panel.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Passport;
using Meta.Controls;
using Meta.Web.UI;
using System.Text.RegularExpressions;

namespace Meta.Member
{
    /// <summary>
    /// 登陆
    /// </summary>
    public partial class Login : Meta.Controls.FormPage
    {
        /// <summary>
        /// Example: "13812345678" matches and is replaced by the name from
        /// Users.GetUserNameByJoinTable with userprofile and mob.
        /// </summary>
        Regex _reg = new Regex(@"(^189\d{8}$)|(^13\d{9}$)|(^15\d{9}$)");
        protected TextBox username;
        protected TextBox password;
        protected TextBox valicode;
        protected Button blogin;
        protected Literal wrongshow;
        private Meta.Contents.PassportConfig pc = Meta.Contents.PassportConfig.GetConfig();
        protected Panel iptv;
        protected Panel tipv;
        protected Authcode authcode;
        protected CheckBox autologin;
        protected CheckBox saveuser;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Wired on every load because event handlers are not kept between requests, and the
            // click arrives on a postback.
            blogin.Click += new EventHandler(blogin_Click);
            if (!Page.IsPostBack)
            {
                // A visitor who is already signed in is sent to App.Path.
                if (!Users.CurrentUser.IsAnonymousUser)
                {
                    Response.Redirect(App.Path);
                }
                Uri referrer = Request.UrlReferrer;
                if (referrer != null)
                {
                    // Stored only on the first request, so the original referrer outlives the
                    // postback, whose own referrer is this page.
                    this.ViewState["retUrl"] = Request.UrlReferrer.PathAndQuery;
                }
                // Prefills the name saved by the "save user" option.
                username.Text = CookieHelper.GetCookie("loginusername");
            }
        }
       
        private string GetUrl()
        {
            // Order of choice: the ret request value, then the stored referrer, then App.Path. A
            // stored referrer containing logout.aspx, in any case, is replaced by App.Path.
            string url = Request["ret"];
            if (string.IsNullOrEmpty(url))
            {
                Object retUrl = this.ViewState["retUrl"];
                if (retUrl != null && retUrl.ToString().IndexOf("logout.aspx", StringComparison.CurrentCultureIgnoreCase) < 0)
                    url = retUrl.ToString();
                else
                    url = App.Path;
            }
            return url;
        }

        private string ScriptUrl(string url)
        {
            Uri uri;
            // Resolves url against the current request and keeps it only if it is http or https on
            // the request's host. Anything else, including empty input, becomes App.Path. The kept
            // string, not the resolved URI, is then escaped for a JavaScript string literal.
            if (string.IsNullOrEmpty(url)
                || !Uri.TryCreate(Request.Url, url, out uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                || !string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                url = App.Path;
            return HttpUtility.JavaScriptStringEncode(url);
        }
          #region 验证登录
        void blogin_Click(object sender, EventArgs e)
        {
            // The security code is checked first, so a wrong code stops the handler before any
            // user lookup.
            if (!authcode.IsMatch())
            {
                wrongshow.Text = "<div class='wrongshow'>" + ResourceLoader.GetString("Securitycode", " error") + "</div>";
                return;
            }
            bool isValid = false;
            // 30 days in seconds (2592000) when auto-login is ticked, otherwise 0.
            int autotime = autologin.Checked ? 60 * 60 * 24 * 30 : 0;
            
            string userName = username.Text;

            if (_reg.IsMatch(userName))
                userName = Users.GetUserNameByJoinTable(userName,"userprofile","mob");
                
            User user = Users.GetUser(userName);
            // isValid records the password result. A valid password with a state other than 1
            // returns early, so isValid being true further down means the account is in state 1
            // and signed in.
            if (isValid = Users.ValidateUser(userName, password.Text))
            {
                if (user.State == 1)
                {
                    Authentication.SetAuthCookie(user, autotime);

                    // Remembers the resolved user name, not the typed number, for 30 days.
                    if (saveuser.Checked)
                        CookieHelper.WriteCookie("loginusername",userName,60*60*24*30);

                }
                else
                {
                    if (user.State == 2)
                    {
                        wrongshow.Text = "<div class='wrongshow'>账户未通过审核或被禁用！</div>";
                    }
                    else
                        wrongshow.Text = "<div class='wrongshow'>" + ResourceLoader.GetString("Wait for administrators review") + "</div>";
                    return;
                }
            }

            if (isValid)
            {
                //获取其它系统登录代码
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("password", password.Text);
                dic.Add("expires", autotime.ToString());
                // The password and expiry go to Syn.SetSyn with the user name, and its markup is
                // placed ahead of the redirect script in the registered block.
                string sycode = Syn.SetSyn("login", userName, dic);
                sycode += "<script type='text/javascript'>window.location.href='"+ScriptUrl(GetUrl())+"'</script>";
                Page.ClientScript.RegisterStartupScript(this.GetType(),"loginsyn",sycode);
                iptv.Visible = false;
                tipv.Visible = true;
            }
            else
            {
                wrongshow.Text = "<div class='wrongshow'>"+ResourceLoader.GetString("Username", " or", " password", " wrong")+"</div>";
            }
        }
        #endregion
    }
}
