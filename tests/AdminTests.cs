/*
 * Checks the admin console's entry points on an installed site: the guard that turns away visitors
 * and wrong passwords, the frame with its menus and dashboard figures, the password change, and
 * logout. Each test uses the fixture's browsers, logging in afresh, so one test's session does not
 * leak into another.
 */
using System;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The admin console (web/admin/) of an installed site: login, guard, frame and menus, dashboard, password
    /// change and logout.
    /// </summary>
    [Collection("Data")]
    public class AdminTests : IClassFixture<InstalledSite>
    {
        /// <summary>
        /// The guard's script that moves the whole frameset, not one frame, to the login page.
        /// </summary>
        private const string ToLogin = "window.top.location.href='/admin/login.aspx'";
        private readonly InstalledSite site;

        public AdminTests(InstalledSite site)
        {
            this.site = site;
        }

        [Fact]
        public void GuardSendsVisitorsWhoAreNotAdministratorsToTheLogin()
        {
            Browser browser = site.Browser();
            Assert.Contains(ToLogin, browser.Get("admin/default.aspx"));
            // The guarded frame must not render its menu links for a visitor.
            Assert.DoesNotContain("left.aspx?l=0", browser.Page);
            browser.Get("admin/password.aspx");
            Assert.Equal("/admin/login.aspx", browser.Location);

            // A wrong password is refused at the login.
            Browser wrong = site.AdminBrowser(InstalledSite.Admin, "wrong");
            // The login page stays up with its error element instead of redirecting.
            Assert.Contains("wrongshow", wrong.Page);
            Assert.Contains(ToLogin, wrong.Get("admin/default.aspx"));
        }

        [Fact]
        public void AdministratorOpensTheFrameMenusAndDashboard()
        {
            site.Scalar("insert into meta_notice (Subject, Body, BeginDate, EndDate, GroupId) values ('maintenance', 'tonight', '2000-01-01', '2100-01-01', 0)");
            Browser browser = site.AdminBrowser();
            // A good login answers with a script sending the browser to the frame page.
            Assert.Contains("window.location.href='default.aspx'", browser.Page);

            // The frame's top menu and toolbar, the left menu of a section and the channel tree.
            string frame = browser.Get("admin/default.aspx");
            Assert.DoesNotContain(ToLogin, frame);
            Assert.Contains("href=\"left.aspx?l=2\" target=\"leftFrame\"", frame);
            Assert.Contains("href=\"contentlist--1.aspx?t=1000\" target=\"mainFrame\"", frame);
            // The frame answers its dialogs' calls to the frame that opened them.
            Assert.Contains("function popback() {", frame);
            Assert.Contains("function callback(js) {", frame);
            Assert.Contains("function bodyreload() {", frame);
            Assert.Contains("href=\"/admin/channellist.aspx\" target=\"mainFrame\"", browser.Get("admin/left.aspx?l=2"));
            Assert.Contains("href=\"contentlist-1.aspx\" target=\"mainFrame\"", browser.Get("admin/left.aspx?l=3"));
            Assert.Contains("window.parent.mainFrame.location.href ='/admin/main.aspx'", browser.Get("admin/left.aspx"));

            // The dashboard's figures from the database, the notice and the site size on demand.
            string main = browser.Get("admin/main.aspx");
            Assert.Contains("<a href=\"password.aspx\">", main);
            Assert.Contains("Users:1&nbsp;&nbsp;New User:admin", main);
            Assert.Contains("文章:1(0Unsettled)", main);
            Assert.Contains("maintenance", main);
            // The notice callback is keyed by the notice's id; the newest id is the one inserted
            // above.
            Assert.Contains("<p>tonight</p>", browser.Callbacks(site.Scalar("select max(Id) from meta_notice").ToString())[0]);
            // The site size is computed only when this callback asks for it.
            Assert.Contains("文件大小:", browser.Post("__CALLBACKID", "statistic", "__CALLBACKPARAM", "0"));
        }

        [Fact]
        public void AdministratorChangesThePasswordAndLogsInWithTheNewOne()
        {
            Browser browser = site.AdminBrowser();
            Assert.Contains(InstalledSite.Admin, browser.Get("admin/password.aspx"));
            Assert.Contains("hidePopWin", browser.Submit("txtNew", "changed1!", "txtNewr", "changed1!", "ok", "确定"));
            // The default login now uses the old password, so it must be refused.
            Assert.Contains("wrongshow", site.AdminBrowser().Page);

            Browser again = site.AdminBrowser(InstalledSite.Admin, "changed1!");
            Assert.DoesNotContain(ToLogin, again.Get("admin/default.aspx"));
            again.Get("admin/password.aspx");
            // Restores the fixture's password so later tests logging in by default still succeed.
            again.Submit("txtNew", InstalledSite.AdminPassword, "txtNewr", InstalledSite.AdminPassword, "ok", "确定");
        }

        [Fact]
        public void LogoutEndsTheAdministratorsSession()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/logout.aspx");
            // Logout redirects to the site root, and the next admin page request hits the guard
            // again.
            Assert.Equal("/", browser.Location);
            Assert.Contains(ToLogin, browser.Get("admin/default.aspx"));
        }
    }
}
