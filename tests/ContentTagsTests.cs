/*
 * These tests render content tags from templates and check the starter site generated by
 * installation. ContentTagsTests points the "art" entity at Story for each test, adds a news
 * channel with the children local and world, and renders templates in a private folder with local
 * as the current channel. Dispose restores the entity's assembly, clears the channel cache and
 * removes the folder. AJAX tags are completed by asking tag.ashx in a site copy whose configs are
 * edited to match. StarterSiteTests and WatchedSiteTests share an InstalledSite fixture, wait for
 * the generated pages, then call tag.ashx or change files as a browser or editor would.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using System.Xml;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Passport;
using Xunit;
using Path = System.IO.Path;

namespace Meta.Tests
{
    /// <summary>
    /// The content type "art" (article table) while the tests run; its own class is in 033, outside the build.
    /// </summary>
    public class Story : Content
    {
        /// <summary>
        /// The code that links this class to the article entity swapped in by the tests'
        /// constructor.
        /// </summary>
        public override string ContentType { get { return "art"; } }

        public override bool AllowExtend { get { return false; } }
    }

    /// <summary>
    /// Content tags (024) in templates of the tag library registered as "cms", over the stand-in database made by the
    /// install script; the AJAX tags call back through tag.ashx of a site copy that uses the same database.
    /// </summary>
    [Collection("Data")]
    public class ContentTagsTests : IClassFixture<ProvidersFixture>, IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, so templates from different tests never mix.
        /// </summary>
        private readonly string folder = "~/templets/c" + Guid.NewGuid().ToString("N") + "/";
        private readonly Channel news, local;
        private readonly Entity art;
        private readonly string articleType;

        public ContentTagsTests()
        {
            Directory.CreateDirectory(MContext.MapPath(folder));
            art = EntityConfig.GetConfig().FindNode("art");
            // The configured assembly is saved here and put back in Dispose, because the entity
            // config object is shared and cached.
            articleType = art.Assembly;
            art.Assembly = typeof(Story).AssemblyQualifiedName;
            news = Channels.ChannelAltering(new Channel { ChannelName = "news", ContentType = 1000 }, ActionType.Add);
            // local is a child of news and is the channel that Render passes to each template.
            local = Channels.ChannelAltering(new Channel { ChannelName = "local", ParentId = news.ChannelId, ContentType = 1000 }, ActionType.Add);
            Channels.ChannelAltering(new Channel { ChannelName = "world", ParentId = news.ChannelId, ContentType = 1000 }, ActionType.Add);
        }

        public void Dispose()
        {
            art.Assembly = articleType;
            // The channel cache outlives this database.
            MCache.Remove("MCACHE_CHANNELS");
            Directory.Delete(MContext.MapPath(folder), true);
        }

        private string Render(string text)
        {
            // Overwrites the same page.htm on every call, so each render only sees the last text
            // written.
            File.WriteAllText(MContext.MapPath(folder + "page.htm"), text);
            Template t = new Template(folder + "page.htm");
            // Sets the template's current channel to local for tags that rely on it, such as Pcn
            // and Map.
            t.Attributes["channelid"] = local.ChannelId.ToString();
            return t.Render();
        }

        private Story Add(string subject)
        {
            Story story = new Story { ContentId = Guid.NewGuid(), Subject = subject, ChannelId = local.ChannelId, State = ApproveState.Approved, Dateline = DateTime.Now };
            // Access returns the numeric id that the View tag looks up by.
            story.Id = Accessor.Access(story, ActionType.Add);
            return story;
        }

        [Fact]
        public void ChannelTagsShowTheChildrenTheParentAndThePath()
        {
            string html = Render("[<cms:Cns cid=\"" + news.ChannelId + "\">{ChannelName},</cms:Cns>][<cms:Pcn>{ChannelName}</cms:Pcn>][<cms:Map bre=\"/\">{Text}</cms:Map>]");
            // Cns lists the children of news, Pcn names the parent of local, and Map joins the
            // path with "/".
            Assert.Contains("[local,world,][news][news/local]", html);
        }

        [Fact]
        public void ContentListAndViewShowTheChannelsContents()
        {
            Story story = Add("Hello");
            Add("World");
            string html = Render("[<cms:Clist type=\"art\" so=\"iddesc\" pagesize=\"5\">{Subject};</cms:Clist>][@total][<cms:View type=\"art\" ID=\"" + story.Id + "\">{Subject}</cms:View>][@subject]");
            // With "iddesc" the newest story comes first; @total and @subject are filled in by the
            // tags before them.
            Assert.Contains("[World;Hello;]2[Hello]Hello", html);
        }

        [Fact]
        public void AttachListCountsTheContentsOwnAttachmentsOfTheUser()
        {
            Story first = Add("First"), second = Add("Second");
            foreach (Story owner in new[] { first, second })
            {
                // Adds one ask item per story, tied to it through OwnerId.
                Accessor.Access(new Meta.Plugin.Ask { ContentId = Guid.NewGuid(), Subject = "on " + owner.Subject, OwnerId = owner.ContentId, ChannelId = local.ChannelId, UserId = 1, State = ApproveState.Approved, Dateline = DateTime.Now }, ActionType.Add);
            }
            // gid limits the count to the first story's item, giving 1.
            Assert.Contains("[1]", Render("[<cms:Alist type=\"ask\" gid=\"" + first.ContentId + "\" uid=\"1\">{TotalCount}</cms:Alist>]"));
        }

        /// <summary>
        /// Asks tag.ashx of a copy of the site, on the same database and with "art" as here, from a page.
        /// </summary>
        private static string Callback(string query)
        {
            using (Site site = new Site())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(site.Config("entity.config"));
                ((XmlElement)doc.SelectSingleNode("//Entity[@Code='art']")).SetAttribute("Assembly", typeof(Story).AssemblyQualifiedName);
                doc.Save(site.Config("entity.config"));
                doc.Load(Path.Combine(site.Root, "web.config"));
                XmlElement add = doc.CreateElement("add");
                add.SetAttribute("name", "metasql");
                add.SetAttribute("connectionString", ConfigurationManager.ConnectionStrings["metasql"].ConnectionString);
                doc.SelectSingleNode("//connectionStrings").AppendChild(add);
                doc.Save(Path.Combine(site.Root, "web.config"));
                RefererHost host = (RefererHost)ApplicationHost.CreateApplicationHost(typeof(RefererHost), "/", site.Root);
                // The Referer is where a successful login sends the visitor back.
                return host.Get("tag.ashx", query, "http://localhost/list.html");
            }
        }

        [Fact]
        public void AjaxListIsFilledThroughTagAshx()
        {
            // Without a Pager the list still writes its call.
            Assert.Contains("showlistn(1)", Render("<html><body><cms:DList ID=\"n\" type=\"art\">{Subject}</cms:DList></body></html>"));
            Add("Hello");
            Add("World");
            // A page size of 1 over two stories gives pages 1 and 2, with the current page shown
            // in red.
            string html = Render("<html><body><cms:DList ID=\"l\" type=\"art\" so=\"id\" re=\"-1\" uid=\"-1\" sid=\"-1\" pagesize=\"1\"><ItemFormat>{Subject};</ItemFormat><Pager><Pages>[{PageIndex}]</Pages></Pager></cms:DList></body></html>");
            Match call = Regex.Match(html, @"var data = '(?<data>[^']*)';\s*var url = '/tag.ashx\?(?<url>.*)';");
            Assert.Equal("Hello;[<font color='#ff0000'>1</font>][2]", Callback(call.Groups["url"].Value.Replace("'+p+'", "1") + "&" + call.Groups["data"].Value));
        }

        [Fact]
        public void VisitorLogsInThroughTheLoginFormTag()
        {
            UserCreateStatus status;
            Users.CreateUser("ann", "Ann", "secret", "ann@example.com", "q", "a", 0, 1, out status);
            string html = Render("<cms:Login>x</cms:Login>");
            // The query is the form's action plus the fields a visitor fills in; the password is
            // appended by each call.
            string query = Regex.Match(html, "action='/tag.ashx\\?(?<q>[^']*)'").Groups["q"].Value + "&username=ann&password=";
            // A correct password answers with a script that goes back to the referring page.
            Assert.Equal("<script>window.location.href='http://localhost/list.html';</script>", Callback(query + "secret"));
            Assert.Contains("alert('登录失败：用户名或密码错误!')", Callback(query + "wrong"));
        }

        [Fact]
        public void AttachmentPostFormTagPostsTheOwnerItsHandlerReads()
        {
            Guid owner = Guid.NewGuid();
            // The owner id appears in the rendered form's query.
            Assert.Contains("&oid=" + owner + "&", Render("<cms:AttPost cid=\"" + local.ChannelId + "\" oid=\"" + owner + "\">x</cms:AttPost>"));
        }
    }

    /// <summary>
    /// The starter site that the install wizard makes: the pages it generates from the starter templates, and the
    /// script tags asked through tag.ashx as those pages ask it.
    /// </summary>
    [Collection("Data")]
    public class StarterSiteTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public StarterSiteTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// A page that the wizard's site build writes, once it is there.
        /// </summary>
        internal static string Page(InstalledSite site, string url)
        {
            // Waits up to 300 × 100 ms, 30 seconds, for the file; if it is still missing,
            // ReadAllText throws.
            string file = Path.Combine(site.Site.Root, url.TrimStart('/'));
            for (int i = 0; i < 300 && !File.Exists(file); i++)
                System.Threading.Thread.Sleep(100);
            return File.ReadAllText(file);
        }

        [Fact]
        public void HomeChannelsAndContentsArePagesThatExist()
        {
            // List tags are stripped, so the two channel links sit next to each other.
            Assert.Contains("<a href=\"/news/\">新闻</a><a href=\"/vote/\">投票</a>", Page(site, "index.html").Replace("<li>", "").Replace("</li>", ""));
            Assert.Contains("您是如何知道本站的？", Page(site, "vote/index.html"));
            string article = Regex.Match(Page(site, "news/index.html"), "<li><a href=\"(/news/[^\"]+)\">欢迎使用UECMS</a></li>").Groups[1].Value;
            // The link in the news list is the page URL stored for the article.
            Assert.Equal(article, site.Scalar("select PageUrl from meta_article"));
            // The comment form posts the article's type.
            Assert.Contains("action='/tag.ashx?type=art&id=1&key=", Page(site, article));
        }

        [Fact]
        public void ScriptListsAnswerThroughTagAshx()
        {
            Page(site, "index.html");
            object id = site.Scalar("select ContentId from meta_article");
            // Only the approved comment (state 1) is listed; 0 waits, 2 is blocked.
            foreach (int state in new[] { 0, 1, 2 })
                site.Scalar("insert into meta_comments (ContentId, ParentId, State, UserName, Content, ContentType) values ('" + id + "', 0, " + state + ", 'ann', 'hi', 'art')");
            RefererHost host = (RefererHost)ApplicationHost.CreateApplicationHost(typeof(RefererHost), "/", site.Site.Root);
            // The key is the tag class's assembly-qualified name, DES-encoded the same way the
            // pages encode it.
            Func<Type, string, string> tag = (type, query) => host.Get("tag.ashx", "tag=js&key=" + DynamicCreater.DESEncode(type.AssemblyQualifiedName) + "&" + query, "http://localhost/news/index.html");
            Assert.Equal("document.write('<li><a href=\\\"" + site.Scalar("select PageUrl from meta_article") + "\\\">欢迎使用UECMS</a></li>');", tag(typeof(Meta.Contents.Tags.JList), "formatKey=list&p=1&s=20&t=art&c=1&r=-1&uid=-2&sid=-1"));
            // Only the comment with state 1 is written.
            Assert.Equal("document.write('<li>ann: hi</li>');", tag(typeof(Meta.Contents.Tags.JRev), "formatKey=rev&c=10&id=" + id));
        }
    }

    /// <summary>
    /// An installed site with the page watcher on (meta.config Watching/enableWatching).
    /// </summary>
    [Collection("Data")]
    public class WatchedSiteTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public WatchedSiteTests(InstalledSite site)
        {
            this.site = site;
        }

        [Fact]
        public void WatcherRestoresAChannelPageAndLeavesTemplatesAlone()
        {
            StarterSiteTests.Page(site, "index.html");
            string config = site.Site.Config("meta.config"), page = Path.Combine(site.Site.Root, "news", "index.html"), template = Path.Combine(site.Site.Root, "templets", "default", "index.html");
            // Turns watching on in meta.config before the first request starts the application.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"enableWatching\" value=\"0\"", "\"enableWatching\" value=\"1\""));
            // This request starts the application, and the watcher with it.
            site.Browser().Get("index.aspx");
            File.AppendAllText(page, "tampered");
            File.AppendAllText(template, "<!-- edited -->");
            // The watcher starts with the application and may not watch yet: the page is tampered with again.
            for (int i = 0; i < 12 && File.ReadAllText(page).Contains("tampered"); i++)
            {
                // Up to 12 waits of 5 seconds, 60 seconds in all, re-tampering each time in case
                // the watcher was not yet watching.
                System.Threading.Thread.Sleep(5000);
                if (File.ReadAllText(page).Contains("tampered"))
                    File.AppendAllText(page, " tampered");
            }
            // The page was written again from its template, and the edited template was left as it
            // is.
            Assert.Contains("<h1>新闻</h1>", File.ReadAllText(page));
            Assert.DoesNotContain("tampered", File.ReadAllText(page));
            Assert.EndsWith("<!-- edited -->", File.ReadAllText(template));
        }
    }
}
