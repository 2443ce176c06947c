using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace Meta.Tests
{
    /// <summary>
    /// A hosted site used like a browser does: GET, postbacks of the page shown with its hidden fields, callbacks
    /// (__CALLBACKID/__CALLBACKPARAM) and the cookies the site sets.
    /// </summary>
    public class Browser
    {
        private readonly Site site;
        private BrowserHost host;
        private DateTime started;
        public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
        /// <summary>The page shown (its path and query), its body and where it redirected to (or null).</summary>
        public string Url, Page, Location;
        /// <summary>The Referer header sent with each request, if set; else the page shown (but for showing a page).</summary>
        public string Referer;
        /// <summary>The content type of a form posted in another form than urlencoded (its characters are sent as bytes).</summary>
        private string ContentType;

        public Browser(Site site)
        {
            this.site = site;
        }

        public string Cookie(string name)
        {
            string value;
            return Cookies.TryGetValue(name, out value) ? HttpUtility.UrlDecode(value) : null;
        }

        /// <summary>
        /// Sends a request. A web.config written by the site restarts the application: the next request goes
        /// to a new host, which reads the new web.config.
        /// </summary>
        public string Send(string url, string form)
        {
            string config = Path.Combine(site.Root, "web.config");
            if (host == null || File.GetLastWriteTimeUtc(config) != started)
            {
                started = File.GetLastWriteTimeUtc(config);
                host = (BrowserHost)ApplicationHost.CreateApplicationHost(typeof(BrowserHost), "/", site.Root);
            }
            string[] reply = host.Send(url.TrimStart('/'), form, string.Join("; ", Cookies.Select(c => c.Key + "=" + c.Value)),
                Referer ?? (Url == null || form == null && url == Url ? null : "http://localhost/" + Url.TrimStart('/')), ContentType);
            Location = reply[1].Length == 0 ? null : reply[1];
            foreach (string set in reply.Skip(2))
            {
                string pair = set.Split(';')[0];
                string name = pair.Substring(0, pair.IndexOf('=')), value = pair.Substring(pair.IndexOf('=') + 1);
                // An emptied cookie, or one set to expire in the past (as on signing out), is dropped, as a browser does.
                DateTime expires;
                Match expiry = Regex.Match(set, "expires=([^;]+)", RegexOptions.IgnoreCase);
                if (value.Length == 0 || expiry.Success && DateTime.TryParse(expiry.Groups[1].Value, out expires) && expires < DateTime.Now)
                    Cookies.Remove(name);
                else
                    Cookies[name] = value;
            }
            return reply[0];
        }

        /// <summary>
        /// Shows a page (or the page shown again).
        /// </summary>
        public string Get(string url = null)
        {
            Url = url ?? Url;
            return Page = Send(Url, null);
        }

        /// <summary>
        /// Posts the form of the page shown, with the given controls (found by their id) set.
        /// </summary>
        public string Post(params string[] idValues)
        {
            return Send(Url, string.Join("&", Fields(idValues).Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        /// <summary>
        /// Posts the form of the page shown as multipart/form-data with a file in the file input of the given id, and
        /// shows the answer.
        /// </summary>
        public string Upload(string fileId, string fileName, byte[] file, params string[] idValues)
        {
            string boundary = "----" + Guid.NewGuid().ToString("N"), head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"";
            StringBuilder form = new StringBuilder();
            foreach (KeyValuePair<string, string> f in Fields(idValues))
                form.Append(head + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
            form.Append(head + Regex.Match(Page, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(fileId) + ")\"").Groups[1].Value + "\"; filename=\"" + fileName
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + Encoding.GetEncoding(28591).GetString(file) + "\r\n--" + boundary + "--\r\n");
            ContentType = "multipart/form-data; boundary=" + boundary;
            try { return Page = Send(Url, form.ToString()); }
            finally { ContentType = null; }
        }

        private Dictionary<string, string> Fields(string[] idValues)
        {
            Dictionary<string, string> form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            for (int i = 0; i < idValues.Length; i += 2)
            {
                Match name = Regex.Match(Page, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(idValues[i]) + ")\"");
                form[name.Success ? name.Groups[1].Value : idValues[i]] = idValues[i + 1];
            }
            return form;
        }

        /// <summary>
        /// Posts the form and shows the answer.
        /// </summary>
        public string Submit(params string[] idValues)
        {
            return Page = Post(idValues);
        }

        /// <summary>
        /// What a page's script does on load: WebForm_DoCallback with each argument in turn.
        /// </summary>
        public string[] Callbacks(params string[] args)
        {
            string target = Regex.Match(Page, "WebForm_DoCallback\\('([^']+)'").Groups[1].Value;
            return args.Select(a => Post("__CALLBACKID", target, "__CALLBACKPARAM", a)).ToArray();
        }
    }

    /// <summary>
    /// A copy of web/ installed through the install wizard on a fresh stand-in database, with the packages base,
    /// user and shop, and the administrator "admin" (password "secret1!"). Browsers made by <see cref="Browser"/> share it.
    /// </summary>
    public class InstalledSite : IDisposable
    {
        public const string Admin = "admin", AdminPassword = "secret1!";
        public readonly SqlServerStandIn Server = new SqlServerStandIn();
        public readonly Site Site = new Site();

        public InstalledSite()
        {
            Browser browser = new Browser(Site);
            browser.Get("install/default.aspx");
            browser.Submit("btNext", "next");
            browser.Submit("btNext", "next");
            browser.Callbacks("1", "2", "3");
            browser.Get();
            browser.Submit("db_server", new SqlConnectionStringBuilder(Server.ConnectionString).DataSource, "db_name", "meta", "db_login", "sa", "db_password", "sa", "txtPrefix", "meta_", "btNext", "next");
            for (int i = 0; i < 100 && !File.ReadAllText(Path.Combine(Site.Root, "web.config")).Contains("metasql"); i++)
                System.Threading.Thread.Sleep(100);
            browser.Submit("scriptList$0", "base", "scriptList$1", "user", "scriptList$2", "shop", "btNext", "next");
            browser.Submit("txtUser", Admin, "txtPassword", AdminPassword, "txtPasswordconfirm", AdminPassword, "txtEmail", "admin@example.com", "btNext", "next");
            browser.Callbacks("0", "1", "2", "3");
            browser.Get();
            if (browser.Cookie("__install_step") != "0")
                throw new Exception("the install wizard stopped at step " + browser.Cookie("__install_step"));
        }

        public Browser Browser()
        {
            return new Browser(Site);
        }

        /// <summary>
        /// The captcha code as a person reads its image: a page added to the copy shows the code that ac.ashx keeps in
        /// the session.
        /// </summary>
        public string Authcode(Browser browser)
        {
            File.WriteAllText(Path.Combine(Site.Root, "authcode.aspx"), "<%@ Page Language=\"C#\" %><%= Session[\"authcode\"] %>");
            browser.Send("ac.ashx", null);
            return browser.Send("authcode.aspx", null);
        }

        /// <summary>A browser logged in at the admin login (urls.config adminlogin).</summary>
        public Browser AdminBrowser(string user = Admin, string password = AdminPassword)
        {
            Browser browser = Browser();
            browser.Get("admin/login.aspx");
            browser.Submit("username", user, "password", password, "authcode", Authcode(browser), "blogin", "登录");
            return browser;
        }

        /// <summary>A member of type 1 registered on member/register.aspx (password pass1234), and so logged in.</summary>
        public Browser Register(string name)
        {
            Browser b = Browser();
            b.Get("member/register.aspx");
            b.Submit("usertype", "1", "username", name, "password", "pass1234", "password2", "pass1234", "email", name + "@example.com", "btnreg", "register");
            return b;
        }

        /// <summary>The member login, with the captcha read or the code given.</summary>
        public string LogIn(Browser b, string name, string password, string code = null)
        {
            b.Get("login.aspx");
            return b.Submit("username", name, "password", password, "authcode", code ?? Authcode(b), "blogin", "login");
        }

        /// <summary>The id of a user, by name.</summary>
        public int UserId(string name)
        {
            return Convert.ToInt32(Scalar("select UserId from meta_users where UserName='" + name + "'"));
        }

        /// <summary>
        /// One value read from the database.
        /// </summary>
        public object Scalar(string sql)
        {
            using (SqlConnection conn = new SqlConnection(Server.ConnectionString))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        public void Dispose()
        {
            Site.Dispose();
            Server.Dispose();
        }
    }

    public class BrowserHost : MarshalByRefObject
    {
        private class Request : SimpleWorkerRequest
        {
            private byte[] body;
            public byte[] Body { set { body = value; } }
            private readonly string cookie;
            private readonly string page;
            public string Referer, ContentType;
            public readonly List<string> SetCookies = new List<string>();
            public string Location = "";

            public Request(string page, string query, string form, string cookie, TextWriter output) : base(page, query, output)
            {
                this.page = page;
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
                this.cookie = cookie;
            }

            // The page may be in a folder, which SimpleWorkerRequest would take for path info.
            public override string GetUriPath()
            {
                return "/" + page;
            }

            public override string GetFilePath()
            {
                return "/" + page;
            }

            public override string GetPathInfo()
            {
                return "";
            }

            public override string GetFilePathTranslated()
            {
                return Path.Combine(GetAppPathTranslated(), page);
            }

            public override string GetHttpVerbName()
            {
                return body == null ? "GET" : "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderCookie)
                    return cookie;
                if (index == HeaderReferer)
                    return Referer;
                if (body != null && index == HeaderContentType)
                    return ContentType ?? "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return true;
            }

            // A file the page sends (Response.TransmitFile) is part of the answer, as a server sends it.
            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                SendResponseFromMemory(File.ReadAllBytes(filename).Skip((int)offset).Take((int)length).ToArray(), (int)length);
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderSetCookie)
                    SetCookies.Add(value);
                if (index == HeaderLocation)
                    Location = value;
                base.SendKnownResponseHeader(index, value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name == "Set-Cookie")
                    SetCookies.Add(value);
                if (name == "Location")
                    Location = value;
                base.SendUnknownResponseHeader(name, value);
            }
        }

        /// <summary>
        /// Serves one request; returns the body, where it redirects to ("" for none), then the cookies set. Mono may
        /// not survive unloading an application's domain in the test process: once the application has started, its
        /// file watchers are turned off, and the caller moves to a new host when web.config changes.
        /// </summary>
        public string[] Send(string url, string form, string cookie, string referer = null, string contentType = null)
        {
            StringWriter writer = new StringWriter();
            int q = url.IndexOf('?');
            Request request = new Request(q < 0 ? url : url.Substring(0, q), q < 0 ? "" : url.Substring(q + 1), form, cookie, writer);
            request.Referer = referer;
            request.ContentType = contentType;
            if (contentType != null) request.Body = Encoding.GetEncoding(28591).GetBytes(form);
            HttpRuntime.ProcessRequest(request);
            // Mono can leave the abort of Response.End requested when a page catches it (a redirect inside catch (Exception)):
            // a server's request thread ends there, the test's thread goes on to its next request.
            if ((System.Threading.Thread.CurrentThread.ThreadState & System.Threading.ThreadState.AbortRequested) != 0)
                System.Threading.Thread.ResetAbort();
            typeof(HttpRuntime).Assembly.GetType("System.Web.HttpApplicationFactory").GetMethod("DisableWatchers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            return new[] { writer.ToString(), request.Location }.Concat(request.SetCookies).ToArray();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
