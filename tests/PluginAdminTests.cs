/*
 * Drives the admin screens of an installed site as an administrator, seeding rows with site.Scalar
 * and reading the results back with the same call. Group adds an enum item under a type code and
 * returns its Id, which the tests use as advert, message and permission group ids. Command finds a
 * grid link's postback target in the current page and posts it. The collect test serves a listing,
 * an article and an image from a PageServer, so running the rule fetches them over HTTP.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The plug-ins' admin screens on an installed site: adverts and links in the entity editor, the guestbook's
    /// message list (msg.aspx), the collector's rules (collects.aspx) and their counts on the dashboard.
    /// </summary>
    [Collection("Data")]
    public class PluginAdminTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public PluginAdminTests(InstalledSite site)
        {
            this.site = site;
        }

        private int Group(string type, string code)
        {
            // max(Id), read right after the insert, is the item just added, since tests in the
            // collection do not run at the same time.
            site.Scalar("insert into meta_EnumItem (Code, ParentId, EnumType) values ('" + code + "', -1, '" + type + "')");
            return Convert.ToInt32(site.Scalar("select max(Id) from meta_EnumItem"));
        }

        /// <summary>
        /// Clicks a grid's link button (its command and row) on the page shown.
        /// </summary>
        private static string Command(Browser browser, string command)
        {
            // Quotes may be written as &#39;, so both forms match; group 1 is the event target and
            // group 2 the argument. The command is a pattern, so callers escape $ as in _del\$0.
            Match m = Regex.Match(browser.Page, "__doPostBack\\((?:'|&#39;)([^'&]+)(?:'|&#39;),(?:'|&#39;)(" + command + ")(?:'|&#39;)\\)");
            return browser.Post("__EVENTTARGET", m.Groups[1].Value, "__EVENTARGUMENT", m.Groups[2].Value);
        }

        [Fact]
        public void AdministratorAddsAnAdvertToAGroupInTheEntityEditor()
        {
            int banner = Group("adgroup", "banner");
            Browser browser = site.AdminBrowser();
            Assert.Contains(">banner</option>", browser.Get("admin/editor.aspx?t=ad"));
            browser.Submit("Name", "spring", "GroupId", banner.ToString(), "Content", "<b>Sale</b>", "NavigateUrl", "http://shop.example/", "Enable", "on", "ok", "确定");
            // Joins the name, group, enable flag and content with '|' so that the whole row is
            // checked in one value.
            Assert.Equal("spring|" + banner + "|1|<b>Sale</b>", site.Scalar("select Name || '|' || GroupId || '|' || cast(Enable as int) || '|' || Content from meta_ads"));
            Assert.Contains("value=\"http://shop.example/\"", browser.Get("admin/editor.aspx?t=ad&id=" + site.Scalar("select Id from meta_ads")));
        }

        [Fact]
        public void LinkApplicationIsPendingOnTheDashboardUntilApprovedInTheEditor()
        {
            // A link with Enable 0 and SortOrder -2 counts as a pending application on the
            // dashboard.
            site.Scalar("insert into meta_links (Title, Url, GroupId, SortOrder, Traffic, Enable) values ('Applicant', 'http://applicant.example/', 0, -2, 0, 0)");
            object id = site.Scalar("select max(Id) from meta_links");
            Browser browser = site.AdminBrowser();
            Assert.Contains("<a>链接申请1Unsettled</a>", browser.Get("admin/main.aspx"));
            Assert.Contains("value=\"Applicant\"", browser.Get("admin/editor.aspx?t=link&id=" + id));
            browser.Submit("SortOrder", "0", "Enable", "on", "ok", "确定");
            // Approving the link sets Enable to 1 and SortOrder to 0, and the pending entry leaves
            // the dashboard.
            Assert.Equal("1|0", site.Scalar("select cast(Enable as int) || '|' || SortOrder from meta_links where Id = " + id));
            Assert.DoesNotContain("链接申请", browser.Get("admin/main.aspx"));
        }

        [Fact]
        public void GuestbookMessagesAreCountedListedAnsweredAndDeletedByTheAdministrator()
        {
            // The administrators' role may moderate "board" (the msggroup type's ID + 20000), not "closed".
            int board = Group("msggroup", "board"), closed = Group("msggroup", "closed");
            int type = Convert.ToInt32(site.Scalar("select ID from meta_EnumType where Code = 'msggroup'"));
            // The permission row's id is 20000 plus the msggroup type's ID, and allowstring lists
            // only board's Id between pipes.
            site.Scalar("insert into meta_permissions (id, roleid, allowstring) values (" + (20000 + type) + ", 1, '|" + board + "|')");
            site.Scalar("insert into meta_messages (Name, Subject, Content, Fields, GroupId, State, Display, CreateDate, IPAddress, TotalView, UserId) values ('ann', 'Hi', '<b>Hello</b>', '', " + board + ", 0, 0, '2020-01-01', '10.0.0.9', 0, 0)");
            object id = site.Scalar("select max(Id) from meta_messages");
            Browser browser = site.AdminBrowser();
            Assert.Contains("href=\"/admin/msg.aspx\"", browser.Get("admin/left.aspx?l=6"));
            string main = browser.Get("admin/main.aspx");
            // The dashboard links board's single unsettled message, and closed does not appear.
            Assert.Contains("<a href='/admin/msg.aspx?gid=" + board + "'>(Message)board1Unsettled</a>", main);
            Assert.Contains("<a>board:1Unsettled</a>", main);
            Assert.DoesNotContain("closed", main);

            string list = browser.Get("admin/msg.aspx");
            Assert.Contains("<td>Hi</td>", list);
            Assert.Contains("href=\"editor.aspx?t=msg&amp;id=" + id + "\"", list);
            Assert.Contains("&lt;b&gt;Hello&lt;/b&gt;", browser.Get("admin/editor.aspx?t=msg&id=" + id));
            // Saving in the editor stores the reply, shows the message and sets State 1 while
            // leaving Content as it was.
            browser.Submit("Reply", "Thanks", "Display", "on", "State", "1", "ok", "确定");
            Assert.Equal("Thanks|1|1|<b>Hello</b>", site.Scalar("select Reply || '|' || cast(Display as int) || '|' || State || '|' || Content from meta_messages"));
            // State 1 takes the message out of the unsettled count.
            Assert.Contains("<a>board:0Unsettled</a>", browser.Get("admin/main.aspx"));

            browser.Get("admin/msg.aspx?gid=" + board);
            // Deletes row 0 of the grid for board.
            Command(browser, "_del\\$0");
            Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from meta_messages")));
            // The closed group is not in the role's allowstring, so its list is refused.
            Assert.Contains("You do not have permission to operate", browser.Get("admin/msg.aspx?gid=" + closed));
        }

        [Fact]
        public void CollectRuleIsEditedTestedRunCopiedExportedAndDeletedOnTheCollectScreen()
        {
            using (PageServer server = new PageServer("<a href=\"/a1.html\">1</a>", "Collected"))
            {
                // The article body is an image that points back at the same server.
                server.Body = "<img src=\"" + server.Url + "p.png\" />";
                Browser browser = site.AdminBrowser();
                Assert.Contains("href=\"/admin/collects.aspx\"", browser.Get("admin/left.aspx?l=6"));
                browser.Get("admin/editor.aspx?t=das");
                browser.Submit("Name", "news", "ContentType", "1000", "ChannelIds", "1", "Listing", server.Url + "list.html",
                    "Pattern", "<a href=\"{href}\">", "ContentPatterns", "<h1>{subject}</h1><div>{body}</div>", "Fields", "{[charset][utf-8]}", "ReplaceType", "1", "ok", "确定");
                // ReplaceType 1 must come back checked when the rule is reopened.
                Assert.Contains("value=\"1\" checked=\"checked\"", browser.Get("admin/editor.aspx?t=das&id=" + site.Scalar("select Id from meta_collects")));

                Assert.Contains(">news</td>", browser.Get("admin/collects.aspx"));
                // Testing the rule reports the subject of the collected article.
                Assert.Contains("Collected 1", Command(browser, "_test\\$0"));
                // The download returns the rule as XML.
                Assert.Contains("<Name>news</Name>", Command(browser, "_down\\$0"));
                Command(browser, "_copy\\$0");
                // Copying adds a second rule named news_copy.
                Assert.Equal("news,news_copy", site.Scalar("select group_concat(Name) from meta_collects"));
                Command(browser, "_exe\\$0");
                // The run finishes later, so the test polls up to 50 times at 100 ms, about five
                // seconds.
                for (int i = 0; i < 50 && Convert.ToInt32(site.Scalar("select count(*) from meta_article where Subject = 'Collected 1'")) == 0; i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Equal("1", site.Scalar("select ChannelId from meta_article where Subject = 'Collected 1'").ToString());
                // The article's image is saved under upload/ and shown from there.
                string image = Regex.Match(site.Scalar("select Body from meta_article where Subject = 'Collected 1'").ToString(), "^<img src=\"/(upload/" + DateTime.Now.ToString("yyyyMM") + "/\\d+\\.png)\" />$").Groups[1].Value;
                using (System.Drawing.Image saved = System.Drawing.Image.FromFile(System.IO.Path.Combine(site.Site.Root, image)))
                    Assert.Equal(4, saved.Width);

                // Importing with no file chosen asks for a selection.
                Assert.Contains("Please select a", browser.Submit("upload", "导入"));
                browser.Get("admin/collects.aspx");
                // Row 1 is news_copy, so deleting it leaves only news.
                Command(browser, "_del\\$1");
                Assert.Equal("news", site.Scalar("select group_concat(Name) from meta_collects"));
            }
        }
    }
}
