/*
 * Runs site copies as the web server would and checks what their pages and handlers send back.
 * SiteTests uses fresh, uninstalled copies, edited file by file before their first request.
 * InstalledSiteTests switches a copy to installed, points it at the shared database and adds a
 * channel and an article through the program's classes before each test. The data is written from
 * the test's own domain and read by the site's domain, so both must use the same connection
 * string.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Xml;
using Meta.Contents;
using Meta.Data;
using Meta.Plugin;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The site as the host runs it: web.config's modules and handlers, the pages under web/ and the templates.
    /// </summary>
    public class SiteTests
    {
        private static void Edit(string file, string xpath, string attribute, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            ((XmlElement)doc.SelectSingleNode(xpath)).SetAttribute(attribute, value);
            doc.Save(file);
        }

        [Fact]
        public void FreshSiteSendsTheHomePageAndUnknownPagesToTheInstaller()
        {
            using (Site site = new Site())
            {
                // Without the install flag, an existing page and an unknown page both answer with
                // a redirect to /install/, whose body ASP.NET writes as "Object moved".
                Assert.Contains("Object moved to <a href=\"/install/\">", site.Get("index.aspx"));
                Assert.Contains("Object moved to <a href=\"/install/\">", site.Get("nosuch.aspx"));
            }
        }

        [Fact]
        public void AspxNamedLikeATemplateFileIsServedFromTheTemplateFolder()
        {
            using (Site site = new Site())
            {
                // A page written into templets/default is reached by its bare name at the root,
                // and x is read from the query string.
                File.WriteAllText(Path.Combine(site.Root, "templets", "default", "hello.aspx"), "<%@ Page Language=\"C#\" %>[<%= Request.QueryString[\"x\"] %>]");
                Assert.Equal("[42]", site.Get("hello.aspx", "x=42"));
            }
        }

        [Fact]
        public void UnhandledErrorIsShownOnTheMessagePageWithTheFirstLineOnly()
        {
            using (Site site = new Site())
            {
                // The exception message spans two lines, and only the first one reaches the
                // message page.
                File.WriteAllText(Path.Combine(site.Root, "boom.aspx"), "<%@ Page Language=\"C#\" %><% throw new Meta.MException(\"broken\\ndetail\"); %>");
                string html = site.Get("boom.aspx");
                Assert.Contains("<p>broken</p>", html);
                Assert.DoesNotContain("detail", html);
            }
        }

        [Fact]
        public void SchedulerStartsWithTheSiteWhenTasksAreEnabled()
        {
            using (Site site = new Site())
            {
                File.WriteAllText(Path.Combine(site.Root, "started.aspx"), "<%@ Page Language=\"C#\" %><%= Meta.Tasking.TaskRuntime.Instance().Started %>");
                // Enabled is set before the first Get, so the site reads it when its domain
                // starts.
                Edit(site.Config("tasks.config"), "/Tasks", "Enabled", "true");
                Assert.Equal("True", site.Get("started.aspx"));
            }
        }

        [Fact]
        public void ThumbnailIsMadeFromASiteImage()
        {
            using (Site site = new Site())
            using (Bitmap image = new Bitmap(200, 100))
            {
                // A 200×100 image is written at the root so t.ashx can load it by its site path.
                image.Save(Path.Combine(site.Root, "picture.png"), System.Drawing.Imaging.ImageFormat.Png);
                // The binary reply is read as text, and a PNG file's signature contains the
                // letters PNG.
                Assert.Contains("PNG", site.Get("t.ashx", "src=/picture.png&w=50&h=50&s=3"));
                // A missing source gives an empty body, not an error page.
                Assert.Equal("", site.Get("t.ashx", "src=/nosuch.png&w=50&h=50"));
            }
        }
    }

    /// <summary>
    /// An installed site (install flag on, connection string to the stand-in holding the install script's tables)
    /// serving its dynamic pages; the data is added here through the program's own classes.
    /// </summary>
    [Collection("Data")]
    public class InstalledSiteTests : IClassFixture<ProvidersFixture>, IDisposable
    {
        /// <summary>
        /// xUnit builds this class for each test, so every test gets its own copy.
        /// </summary>
        private readonly Site site = new Site();
        private readonly Channel news;
        private readonly int article;

        public InstalledSiteTests()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(site.Root, "web.config"));
            XmlElement add = doc.CreateElement("add");
            add.SetAttribute("name", "metasql");
            add.SetAttribute("connectionString", ConfigurationManager.ConnectionStrings["metasql"].ConnectionString);
            // Adds the same metasql connection string this process uses, so the data added below
            // is what the site reads.
            doc.SelectSingleNode("//connectionStrings").AppendChild(add);
            doc.Save(Path.Combine(site.Root, "web.config"));
            string meta = site.Config("meta.config");
            // The exact text must match, or the site stays uninstalled and redirects to the
            // installer.
            File.WriteAllText(meta, File.ReadAllText(meta).Replace("<add key=\"install\" value=\"0\" />", "<add key=\"install\" value=\"1\" />"));
            string general = site.Config("general.config");
            File.WriteAllText(general, File.ReadAllText(general).Replace("<AspxPage>false</AspxPage>", "<AspxPage>true</AspxPage>"));

            news = Channels.ChannelAltering(new Channel { ChannelName = "News", ContentType = 1000, ChannelTemplate = "art_list.htm", ContentTemplate = "art_show.htm" }, ActionType.Add);
            // Access returns the new article's id, which the view and show URLs use.
            article = Accessor.Access(new Article { ContentId = Guid.NewGuid(), Subject = "Welcome", Body = "<p>first</p>", ChannelId = news.ChannelId, State = ApproveState.Approved, Dateline = DateTime.Now }, ActionType.Add);
        }

        public void Dispose()
        {
            site.Dispose();
        }

        [Fact]
        public void HomePageRendersTheHomeTemplate()
        {
            // The home template links each channel as list-{id}.aspx.
            Assert.Contains("<li><a href=\"/list-" + news.ChannelId + ".aspx\">News</a></li>", site.Get("index.aspx"));
        }

        [Fact]
        public void RewrittenChannelContentAndTemplatePagesAreRendered()
        {
            // The expected output "About /" shows that the [#u:-1] tag renders as nothing here.
            File.WriteAllText(Path.Combine(site.Root, "templets", "default", "about.htm"), "<h2>About [#u:-1]/</h2>");
            // The test expects this first template page to get id 1, so it is served as
            // page-1.aspx.
            Meta.Contents.ContentDataProvider.Instance().TemplateAccess(new TemplatePage { Name = "about", FileName = "about.htm" }, ActionType.Add);

            Assert.Contains("<h1>News</h1>", site.Get("list-" + news.ChannelId + ".aspx"));
            // Extra dash-separated fields in a list URL still reach the same channel page.
            Assert.Contains("<h1>News</h1>", site.Get("list-" + news.ChannelId + "-0-0-0-2.aspx"));
            // Both view-{type}-{id} and show_{type}_{id} reach the article, and the view page also
            // links back to its channel.
            string view = site.Get("view-1000-" + article + ".aspx");
            Assert.Contains("<a href=\"/list-" + news.ChannelId + ".aspx\">News</a>", view);
            Assert.Contains("<h1>Welcome</h1>", view);
            Assert.Contains("<h1>Welcome</h1>", site.Get("show_1000_" + article + ".aspx"));
            Assert.Contains("<h2>About /</h2>", site.Get("page-1.aspx"));
            // An id one past the article's gives the not-found text instead of an error.
            Assert.Contains("<p>not found</p>", site.Get("view-1000-" + (article + 1) + ".aspx"));
        }

        [Fact]
        public void StarterChannelTemplateListsTheChannelsOwnArticles()
        {
            // A second channel with its own article shows that each list holds only the articles
            // of its own channel.
            Channel sport = Channels.ChannelAltering(new Channel { ChannelName = "Sport", ContentType = 1000, ChannelTemplate = "art_list.htm", ContentTemplate = "art_show.htm" }, ActionType.Add);
            Accessor.Access(new Article { ContentId = Guid.NewGuid(), Subject = "Kickoff", Body = "<p>k</p>", ChannelId = sport.ChannelId, State = ApproveState.Approved, Dateline = DateTime.Now }, ActionType.Add);
            Assert.Contains(">Kickoff</a>", site.Get("list-" + sport.ChannelId + ".aspx"));
            string list = site.Get("list-" + news.ChannelId + ".aspx");
            Assert.Contains(">Welcome</a>", list);
            Assert.DoesNotContain(">Kickoff</a>", list);
        }

        [Fact]
        public void ChannelFeedListsItsArticles()
        {
            // rss.ashx takes the channel id and lists that channel's articles as RSS items.
            Assert.Contains("<item><title>Welcome</title>", site.Get("rss.ashx", "id=" + news.ChannelId));
        }
    }
}
