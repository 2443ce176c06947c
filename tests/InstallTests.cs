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
        private static string Next(Browser browser, params string[] idValues)
        {
            return browser.Submit(idValues.Concat(new[] { "btNext", "next" }).ToArray());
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
                Assert.Contains("<h2>欢迎安装</h2>", browser.Get("install/default.aspx"));
                Next(browser);
                AssertStep(browser, "2", "许可协议");
                // The licence step's Next is enabled by its "agree" box in the browser.
                Next(browser);
                AssertStep(browser, "3", "检测系统环境");

                // The environment checks pass and move the wizard on.
                Assert.All(browser.Callbacks("1", "2", "3"), r => Assert.EndsWith("|1", r));
                AssertStep(browser, "4", "数据库", true);

                // The connection is tested and written into web.config.
                Next(browser, "db_server", dataSource, "db_name", "meta", "db_login", "sa", "db_password", "sa", "txtPrefix", "meta_");
                string config = Path.Combine(site.Root, "web.config");
                for (int i = 0; i < 100 && !File.ReadAllText(config).Contains("metasql"); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Contains("connectionString=\"Data Source=" + dataSource + ";Initial Catalog=meta;", File.ReadAllText(config));
                AssertStep(browser, "5", "数据");

                // The packages chosen (a checked box posts its value).
                Next(browser, "scriptList$0", "base", "scriptList$1", "user");
                Assert.Equal("base,user", browser.Cookie("install_script"));
                AssertStep(browser, "6", "管理员");

                Next(browser, "txtUser", "admin", "txtPassword", "secret1!", "txtPasswordconfirm", "secret1!", "txtEmail", "admin@example.com");
                AssertStep(browser, "7", "安装");
                browser.Callbacks("0", "1", "2", "3");
                AssertStep(browser, "8", "安装完成", true);
                Assert.Contains("href=\"../admin/login.aspx\">管理后台</a>", browser.Page);
                Assert.Equal("0", browser.Cookie("__install_step"));

                // The module switches and the installed flag.
                string meta = File.ReadAllText(site.Config("meta.config"));
                Assert.Contains("<add key=\"install\" value=\"1\" />", meta);
                Assert.Contains("<add key=\"member\" value=\"1\" />", meta);
                Assert.Contains("value=\"Meta.Member.Generat,Meta.Member\"", meta);
                Assert.Contains("<Hostpath>http://", File.ReadAllText(site.Config("generat.config")));

                // The administrator signs in with the password given.
                MCache.RemoveByPattern("^(MCACHE_(?!CONFIG)|enum-|cache-|content)");
                Assert.True(Users.ValidateUser("admin", "secret1!"));
                Assert.False(Users.ValidateUser("admin", "wrong"));

                // The templates are indexed and the first home page is built from them; the home page renders.
                using (SqlConnection conn = new SqlConnection(server.ConnectionString))
                {
                    conn.Open();
                    Assert.Equal(4, (int)new SqlCommand("select count(*) from meta_template where themeid = 1", conn).ExecuteScalar());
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
                browser.Get("install/default.aspx");
                string page = Next(browser, "db_server", "127.0.0.1,1", "db_name", "meta", "db_login", "sa", "db_password", "sa");
                Assert.Contains("<b>数据库连接失败：</b>", page);
                Assert.Equal("4", browser.Cookie("__install_step"));
            }
        }
    }
}
