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
using Meta.Passport;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The install wizard (~/install/, InstallPage with the steps 1 to 8) walked like a browser does: GET, postbacks
    /// with the page's hidden fields, callbacks (__CALLBACKID/__CALLBACKPARAM) and the cookies the wizard sets.
    /// </summary>
    [Collection("Data")]
    public class InstallTests
    {
        private class Browser
        {
            private readonly Site site;
            private WizardHost host;
            private DateTime started;
            public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
            public string Page;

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
            /// Sends a request. A web.config written by the wizard restarts the application: the next request goes
            /// to a new host, which reads the new web.config.
            /// </summary>
            private string Send(string form)
            {
                string config = Path.Combine(site.Root, "web.config");
                if (host == null || File.GetLastWriteTimeUtc(config) != started)
                {
                    started = File.GetLastWriteTimeUtc(config);
                    host = (WizardHost)ApplicationHost.CreateApplicationHost(typeof(WizardHost), "/", site.Root);
                }
                string[] reply = host.Send("install/default.aspx", form, string.Join("; ", Cookies.Select(c => c.Key + "=" + c.Value)));
                foreach (string set in reply.Skip(1))
                {
                    string pair = set.Split(';')[0];
                    Cookies[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
                }
                return reply[0];
            }

            public string Get()
            {
                return Page = Send(null);
            }

            /// <summary>
            /// Posts the form of the page shown, with the given controls (found by their id) set.
            /// </summary>
            public string Post(params string[] idValues)
            {
                Dictionary<string, string> form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                    .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
                for (int i = 0; i < idValues.Length; i += 2)
                {
                    Match name = Regex.Match(Page, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(idValues[i]) + ")\"");
                    form[name.Success ? name.Groups[1].Value : idValues[i]] = idValues[i + 1];
                }
                return Send(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
            }

            public string Next(params string[] idValues)
            {
                return Page = Post(idValues.Concat(new[] { "btNext", "next" }).ToArray());
            }

            /// <summary>
            /// What the step's script does on load: WebForm_DoCallback with each argument in turn.
            /// </summary>
            public string[] Callbacks(params string[] args)
            {
                string target = Regex.Match(Page, "WebForm_DoCallback\\('([^']+)'").Groups[1].Value;
                return args.Select(a => Post("__CALLBACKID", target, "__CALLBACKPARAM", a)).ToArray();
            }
        }

        /// <summary>
        /// The step in the cookie and the step shown: the page answered, or, after a step's callbacks, the page its
        /// script reloads.
        /// </summary>
        private static void AssertStep(Browser browser, string step, string title, bool reload = false)
        {
            Assert.Equal(step, browser.Cookie("__install_step"));
            if (reload)
                browser.Get();
            Assert.Contains("<h2>" + title + "</h2>", browser.Page);
        }

        [Fact]
        public void FreshSiteInstallsThroughTheWizard()
        {
            using (SqlServerStandIn server = new SqlServerStandIn())
            using (Site site = new Site())
            {
                Browser browser = new Browser(site);
                string dataSource = new SqlConnectionStringBuilder(server.ConnectionString).DataSource;
                Assert.Contains("<h2>欢迎安装</h2>", browser.Get());
                browser.Next();
                AssertStep(browser, "2", "许可协议");
                // The licence step's Next is enabled by its "agree" box in the browser.
                browser.Next();
                AssertStep(browser, "3", "检测系统环境");

                // I2: the environment checks pass and move the wizard on.
                Assert.All(browser.Callbacks("1", "2", "3"), r => Assert.EndsWith("|1", r));
                AssertStep(browser, "4", "数据库", true);

                // I3: the connection is tested and written into web.config.
                browser.Next("db_server", dataSource, "db_name", "meta", "db_login", "sa", "db_password", "sa", "txtPrefix", "meta_");
                string config = Path.Combine(site.Root, "web.config");
                for (int i = 0; i < 100 && !File.ReadAllText(config).Contains("metasql"); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Contains("connectionString=\"Data Source=" + dataSource + ";Initial Catalog=meta;", File.ReadAllText(config));
                AssertStep(browser, "5", "数据");

                // I4: the packages chosen (a checked box posts its value).
                browser.Next("scriptList$0", "base", "scriptList$1", "user");
                Assert.Equal("base,user", browser.Cookie("install_script"));
                AssertStep(browser, "6", "管理员");

                browser.Next("txtUser", "admin", "txtPassword", "secret1!", "txtPasswordconfirm", "secret1!", "txtEmail", "admin@example.com");
                AssertStep(browser, "7", "安装");
                browser.Callbacks("0", "1", "2", "3");
                AssertStep(browser, "8", "安装完成", true);
                Assert.Contains("href=\"../admin/login.aspx\">管理后台</a>", browser.Page);
                Assert.Equal("0", browser.Cookie("__install_step"));

                // I5: the module switches and the installed flag.
                string meta = File.ReadAllText(site.Config("meta.config"));
                Assert.Contains("<add key=\"install\" value=\"1\" />", meta);
                Assert.Contains("<add key=\"member\" value=\"1\" />", meta);
                Assert.Contains("value=\"Meta.Member.Generat,Meta.Member\"", meta);
                Assert.Contains("<Hostpath>http://", File.ReadAllText(site.Config("generat.config")));

                // I6: the administrator signs in with the password given.
                MCache.RemoveByPattern("^(MCACHE_(?!CONFIG)|enum-|cache-|content)");
                Assert.True(Users.ValidateUser("admin", "secret1!"));
                Assert.False(Users.ValidateUser("admin", "wrong"));

                // I7: the templates are indexed and the first home page is built from them; the home page renders.
                using (SqlConnection conn = new SqlConnection(server.ConnectionString))
                {
                    conn.Open();
                    Assert.Equal(2, (int)new SqlCommand("select count(*) from meta_template where themeid = 1", conn).ExecuteScalar());
                }
                string built = Path.Combine(site.Root, "index.html");
                for (int i = 0; i < 100 && !File.Exists(built); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Contains("<li><a href=\"/news/\">新闻</a></li>", File.ReadAllText(built));
                Assert.Contains("<li><a href=\"/news/\">新闻</a></li>", site.Get("index.aspx"));
            }
        }

        [Fact]
        public void UnreachableDatabaseIsReportedAndTheWizardStays()
        {
            using (Site site = new Site())
            {
                Browser browser = new Browser(site);
                browser.Cookies["__install_step"] = "4";
                browser.Get();
                string page = browser.Next("db_server", "127.0.0.1,1", "db_name", "meta", "db_login", "sa", "db_password", "sa");
                Assert.Contains("<b>数据库连接失败：</b>", page);
                Assert.Equal("4", browser.Cookie("__install_step"));
            }
        }
    }

    public class WizardHost : MarshalByRefObject
    {
        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string cookie;
            private readonly string page;
            public readonly List<string> SetCookies = new List<string>();

            public Request(string page, string form, string cookie, TextWriter output) : base(page, "", output)
            {
                this.page = page;
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
                this.cookie = cookie;
            }

            // The page is in a folder, which SimpleWorkerRequest would take for path info.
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
                if (body != null && index == HeaderContentType)
                    return "application/x-www-form-urlencoded";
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

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderSetCookie)
                    SetCookies.Add(value);
                base.SendKnownResponseHeader(index, value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name == "Set-Cookie")
                    SetCookies.Add(value);
                base.SendUnknownResponseHeader(name, value);
            }
        }

        /// <summary>
        /// Serves one request; returns the body, then the cookies set. Mono may not survive unloading an
        /// application's domain in the test process: once the application has started, its file watchers are
        /// turned off, and the caller moves to a new host when web.config changes.
        /// </summary>
        public string[] Send(string page, string form, string cookie)
        {
            StringWriter writer = new StringWriter();
            Request request = new Request(page, form, cookie, writer);
            HttpRuntime.ProcessRequest(request);
            typeof(HttpRuntime).Assembly.GetType("System.Web.HttpApplicationFactory").GetMethod("DisableWatchers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            return new[] { writer.ToString() }.Concat(request.SetCookies).ToArray();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
