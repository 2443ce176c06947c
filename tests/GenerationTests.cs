/*
 * Tests of static page generation by hand through GeneratHtml, in the background through
 * AsyncTaskRuntime, and as scheduled tasks built from a TaskNode. The constructor saves the
 * template path, home page and theme of the GeneratConfig and SiteConfig objects, points them at a
 * prefix random per class, and writes four base templates; Dispose restores them. ClearCaches runs
 * on both sides, so each test reads channels, side pages, specials and themes from the database
 * rather than from another test's cache. Channel and special codes begin with the prefix, so their
 * pages land where Dispose's sweep removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Meta.Contents;
using Meta.Data;
using Meta.Generating;
using Meta.Plugin;
using Meta.Tasking;
using Xunit;
using Special = Meta.Contents.Special;

namespace Meta.Tests
{
    /// <summary>
    /// Static pages written from templates, by hand, by background tasks and by scheduled tasks; timed content states;
    /// themes and template pages. Data in the stand-in database; templates under ~/templets/{prefix}/ and every
    /// page written under ~/{prefix}…, all removed after each test.
    /// </summary>
    [Collection("Data")]
    public class GenerationTests : IClassFixture<ProvidersFixture>, IDisposable
    {
        /// <summary>
        /// Static, so every test of the class uses the same folder name; the theme that SearchTheme
        /// registers for that folder keeps its code, and the theme tests look it up by it.
        /// </summary>
        private static readonly string prefix = "g" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly GeneratConfig generat = GeneratConfig.GetConfig();
        private readonly SiteConfig site = SiteConfig.GetConfig();
        /// <summary>
        /// The original settings, restored in Dispose because the tests change them on the config
        /// objects.
        /// </summary>
        private readonly string templatePath;
        private readonly string homePage;
        private readonly int templateTheme;

        public GenerationTests()
        {
            ClearCaches();
            templatePath = generat.TemplatePath;
            homePage = site.HomePage;
            templateTheme = site.TemplateTheme;
            generat.TemplatePath = "~/templets/" + prefix + "/";
            // The home page becomes ~/{prefix}.html, which the file sweep in Dispose removes.
            site.HomePage = prefix + ".html";
            Directory.CreateDirectory(MContext.MapPath("~/templets/" + prefix));
            Template("list.htm", "<h1>{ChannelName}</h1>");
            Template("show.htm", "<div>{BodyRead}</div><meta:Pager><Pages>[{PageUrl}]</Pages></meta:Pager>");
            Template("print.htm", "<pre>{Subject}</pre>");
            Template("index.html", "<h1>home</h1>");
        }

        public void Dispose()
        {
            generat.TemplatePath = templatePath;
            site.HomePage = homePage;
            site.TemplateTheme = templateTheme;
            // Matches channel folders such as ~/{prefix}news and template folders such as
            // ~/templets/{prefix} and ~/templets/{prefix}new.
            foreach (string dir in Directory.GetDirectories(MContext.MapPath("~/"), prefix + "*").Concat(Directory.GetDirectories(MContext.MapPath("~/templets"), prefix + "*")))
                Directory.Delete(dir, true);
            foreach (string file in Directory.GetFiles(MContext.MapPath("~/"), prefix + "*"))
                File.Delete(file);
            ClearCaches();
        }

        private static void ClearCaches()
        {
            foreach (string key in new[] { "MCACHE_CHANNELS", "MCACHE_SIDEPAGES", "MCACHE_SPECIAL", "enum-theme" })
                MCache.Remove(key);
        }

        private static void Template(string name, string text)
        {
            File.WriteAllText(MContext.MapPath("~/templets/" + prefix + "/" + name), text);
        }

        private static string Page(string url)
        {
            string file = MContext.MapPath(url);
            // Null for a page never written, which keeps a missing page apart from an empty one.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        private static Channel AddChannel(string code, string contentTemplate)
        {
            // The prefixed ChannelCode puts the channel's pages under ~/{prefix}{code}.
            // ContentTemplate may list several comma-separated templates, as the pager test uses.
            return Channels.ChannelAltering(new Channel { ChannelName = code, ChannelCode = prefix + code, ContentType = 1000, ChannelTemplate = "list.htm", ContentTemplate = contentTemplate }, ActionType.Add);
        }

        private static Content AddArticle(Channel cn, string subject, string body = "text", DateTime dateline = default(DateTime))
        {
            // Without a dateline the article is dated now; callers pass a date to fix the order of
            // contents.
            Article article = new Article { ContentId = Guid.NewGuid(), Subject = subject, Body = body, ChannelId = cn.ChannelId, State = ApproveState.Approved, Dateline = dateline == default(DateTime) ? DateTime.Now : dateline };
            Accessor.Access(article, ActionType.Add);
            // Read back by the "art" type so the returned Content carries the stored fields.
            return Accessor.GetContent("art", article.ContentId);
        }

        private static string PageUrl(Content content)
        {
            // Re-read because PageUrl is stored when the page is generated, after the caller's
            // Content was loaded; an unbuilt content has "".
            return Accessor.GetContent("art", content.ContentId).PageUrl;
        }

        /// <summary>
        /// As the scheduler runs a task of tasks.config: the type named with its assembly, the comments handed to it.
        /// </summary>
        private static void RunTask(string type, string comments)
        {
            // TaskType is an assembly-qualified name in Meta.Contents of assembly Meta; Comments
            // carries the task's arguments, such as channel ids.
            new Task(new TaskNode { Name = type, TaskType = "Meta.Contents." + type + ", Meta", Enabled = true, Comments = comments }).ExecuteTask();
        }

        /// <summary>
        /// Registers the task as the admin screens do and waits for it and the tasks it starts.
        /// </summary>
        private static string RunInBackground(IAsyncTask task)
        {
            AsyncTask running = AsyncTaskRuntime.Instance().RegistTask(task, "test");
            // Polls at most 600 times 50 ms, about 30 seconds, while any task is still running,
            // which covers tasks the registered one starts.
            for (int i = 0; i < 600 && AsyncTaskRuntime.Instance().CurrentTasks.Count > 0; i++)
                Thread.Sleep(50);
            return running.TaskProgress();
        }

        [Fact]
        public void ContentChannelAndHomePagesAreWrittenFromTheirTemplates()
        {
            Channel news = AddChannel("news", "print.htm");
            Content article = AddArticle(news, "Hello");
            GeneratHtml.GeneratContent(article, news);
            // The channel is read again before its page is written, so it carries what storing the
            // content changed.
            GeneratHtml.GeneratChannelPage(Channels.GetChannel(news.ChannelId));
            GeneratHtml.GeneratIndexPage();

            // The address made from the channel's content path ({yyyyMM}) is stored with the content.
            string url = PageUrl(article);
            Assert.StartsWith("/" + prefix + "news/" + DateTime.Now.ToString("yyyyMM") + "/", url);
            Assert.Contains("<pre>Hello</pre>", Page(url));
            Assert.Contains("<h1>news</h1>", Page("~/" + prefix + "news/index.html"));
            Assert.Contains("<h1>home</h1>", Page("~/" + prefix + ".html"));
        }

        [Fact]
        public void EachBodyPageAndEachFurtherTemplateGetsAFileAndThePagerLinksThem()
        {
            // show.htm is the main content template and print.htm the first further template.
            Channel books = AddChannel("books", "show.htm,print.htm");
            // The marker splits the body into two pages.
            Content article = AddArticle(books, "Long", "<p>one</p><!--##page##--><p>two</p>");
            GeneratHtml.GeneratContent(article, books);

            // Page p is written with "-p" before the dot, the i-th further template with i.
            string url = PageUrl(article);
            string second = url.Replace(".html", "-2.html");
            // On each page the pager shows javascript:void(0) for the current page and the real
            // address for the other.
            Assert.Contains("<p>one</p></div>[javascript:void(0);][" + second + "]", Page(url));
            Assert.Contains("<p>two</p></div>[" + url + "][javascript:void(0);]", Page(second));
            // The first further template's page has "1" before ".html", with no dash.
            Assert.Contains("<pre>Long</pre>", Page(url.Replace(".html", "1.html")));
        }

        [Fact]
        public void ChildItemIsWrittenUnderItsChildTypeWithThatTemplate()
        {
            Channel shelf = AddChannel("shelf", "show.htm");
            Channels.ChildContentAccess(new ChildContent { ChannelId = shelf.ChannelId, Name = "Chapter", Code = "chap", ContentType = 1000, Template = "print.htm" }, ActionType.Add);
            ChildContent type = Channels.GetChildContents(shelf.ChannelId).Single();
            Content book = AddArticle(shelf, "Book");
            // ChildId names the child type and ParentId the book, which makes the chapter a child
            // item of the book.
            Article chapter = new Article { ContentId = Guid.NewGuid(), Subject = "Chapter one", Body = "c", ChannelId = shelf.ChannelId, ChildId = type.Id, ParentId = book.ContentId, State = ApproveState.Approved, Dateline = DateTime.Now };
            Accessor.Access(chapter, ActionType.Add);

            // Generating the book also writes its child item under the child type's code, chap.
            GeneratHtml.GeneratContent(book, shelf);
            string url = PageUrl(chapter);
            Assert.StartsWith("/" + prefix + "shelf/chap/", url);
            Assert.Contains("<pre>Chapter one</pre>", Page(url));
        }

        [Fact]
        public void ChannelIndexTaskWritesASpecialAndItsChildrenInTheBackground()
        {
            Template("special.htm", "<h3>{SpecialName}</h3>");
            Specials.SpecialAltering(new Special { SpecialName = "Expo", SpecialCode = prefix + "expo", SpecialTemplate = "special.htm", SpecialPage = "index.html" }, ActionType.Add);
            // Filtered by code, because specials from other tests may also be on the page.
            Special expo = Specials.GetSpecials(-1, 1, 10).List.Cast<Special>().Single(s => s.SpecialCode == prefix + "expo");
            // Hall's code has no prefix; as a child of Expo its page goes under Expo's folder.
            Specials.SpecialAltering(new Special { SpecialName = "Hall", SpecialCode = "hall", SpecialTemplate = "special.htm", SpecialPage = "index.html", ParentId = expo.SpecialId }, ActionType.Add);

            Assert.Equal("任务已完成", RunInBackground(new TaskGeneratCnIndex(new List<IChannel> { expo }, true)));
            Assert.Contains("<h3>Expo</h3>", Page("~/" + prefix + "expo/index.html"));
            Assert.Contains("<h3>Hall</h3>", Page("~/" + prefix + "expo/hall/index.html"));
        }

        [Fact]
        public void ContentTaskWritesTheNewestTopCountPages()
        {
            Channel many = AddChannel("many", "print.htm");
            // Twelve articles dated 1 to 12 January 2024, so n12 is the newest and n1 the oldest.
            List<Content> contents = Enumerable.Range(1, 12).Select(i => AddArticle(many, "n" + i, "b", new DateTime(2024, 1, i))).ToList();
            // A channel of a single page that has no side page yet is passed over.
            Channel single = Channels.ChannelAltering(new Channel { ChannelName = "single", ChannelCode = prefix + "single", ContentType = 1000, ChannelTemplate = "list.htm", OnlyIndex = true, PageId = -1 }, ActionType.Add);

            // The single-page channel is listed first, so the test also shows that passing it over
            // does not stop the next channel. Eleven is the count of newest contents to write.
            RunInBackground(new TaskGeneratContents(new List<Channel> { Channels.GetChannel(single.ChannelId), Channels.GetChannel(many.ChannelId) }, 11, DateTime.MinValue, DateTime.MinValue));
            // Eleven: one page of ten and one more item; the oldest stays unwritten.
            Assert.Equal(contents.Skip(1).Select(c => c.Subject), contents.Where(c => PageUrl(c) != "").Select(c => c.Subject));
        }

        [Fact]
        public void SiteTaskWritesContentsChannelsTemplatePagesSidePagesAndTheHomePage()
        {
            Channel daily = AddChannel("daily", "print.htm");
            Content article = AddArticle(daily, "Daily");
            // Leading "_" plus a name makes the index page of folder ~/{prefix}about/.
            Template("_" + prefix + "about.htm", "<p>about</p>");
            // SearchTheme registers the template folder as a theme, the site is switched to it,
            // and Search registers that theme's .htm pages so the site task writes them.
            Templates.SearchTheme();
            site.TemplateTheme = Dictionarys.GetDDEnums("theme").Single(e => e.Code == prefix).Id;
            Templates.Search("htm", site.TemplateTheme);
            Template("side.htm", "<h2>{Subject} {tempvalue}</h2>");
            // {tempvalue} takes each value of Param in turn.
            Channels.SidepageAltering(new Sidepage { Name = "Area", Template = "side.htm", FileName = prefix + "area.html", ContentType = -1, ParamType = PageParamType.ValueList, Param = "north,south" }, ActionType.Add);

            RunTask("SiteGenerator", "");
            Assert.Contains("<pre>Daily</pre>", Page(PageUrl(article)));
            Assert.Contains("<h1>daily</h1>", Page("~/" + prefix + "daily/index.html"));
            Assert.Contains("<p>about</p>", Page("~/" + prefix + "about/index.html"));
            // A side page with a list of values is written once a value: the first under its name, then _1, _2…
            Assert.Contains("<h2>Area north</h2>", Page("~/" + prefix + "area.html"));
            Assert.Contains("<h2>Area south</h2>", Page("~/" + prefix + "area_1.html"));
            Assert.Contains("<h1>home</h1>", Page("~/" + prefix + ".html"));
        }

        [Fact]
        public void ContentsTaskWritesOnlyUnbuiltPagesOfTheListedChannels()
        {
            Channel listed = AddChannel("listed", "print.htm");
            Channel other = AddChannel("other", "print.htm");
            Content built = AddArticle(listed, "built");
            GeneratHtml.GeneratContent(built, listed);
            // Overwriting the built page lets the test see whether the task writes it again.
            File.WriteAllText(MContext.MapPath(PageUrl(built)), "kept");
            Content fresh = AddArticle(listed, "fresh");
            Content elsewhere = AddArticle(other, "elsewhere");

            // Ids that are no number are dropped.
            RunTask("ContentsGenerator", listed.ChannelId + ",x");
            Assert.Equal("kept", Page(PageUrl(built)));
            Assert.Contains("<pre>fresh</pre>", Page(PageUrl(fresh)));
            // The other channel's content was never written, so its stored address is still empty.
            Assert.Equal("", PageUrl(elsewhere));
        }

        [Fact]
        public void StateTaskUndoesDueTimedStatesAndKeepsTheOthers()
        {
            Channel cn = AddChannel("state", "print.htm");
            Article article = new Article { ContentId = Guid.NewGuid(), Subject = "pinned", Body = "b", ChannelId = cn.ChannelId, State = ApproveState.Approved, Dateline = DateTime.Now, Recommends = "|5|7|" };
            Accessor.Access(article, ActionType.Add);
            // Pinned (state 0) and recommended as 5 until an hour ago; recommended as 7 for five more hours.
            Accessor.PropertiesUpdate("art", article.ContentId, new[] { "SortOrder" }, new object[] { 1 });
            Content content = Accessor.GetContent("art", article.ContentId);
            Assert.Equal(1, content.SortOrder);
            ContentStateManager.Set(content, 0, -1, false);
            ContentStateManager.Set(content, 5, -1, false);
            ContentStateManager.Set(content, 7, 5, false);

            RunTask("AdminContentState", "");
            content = Accessor.GetContent("art", article.ContentId);
            // Both due states are undone: SortOrder goes back to 0 and 5 leaves Recommends, while
            // 7 stays.
            Assert.Equal(new object[] { 0, "|7|" }, new object[] { content.SortOrder, content.Recommends });
            Assert.Null(ContentStateManager.GetState(content, 0));
            Assert.Null(ContentStateManager.GetState(content, 5));
            // The state not yet due keeps its five hours.
            Assert.Equal(5, ContentStateManager.GetState(content, 7).Hours);
        }

        [Fact]
        public void TemplateFolderSearchRegistersItsFilesAndSubFolders()
        {
            Templates.SearchTheme();
            int theme = Dictionarys.GetDDEnums("theme").Single(e => e.Code == prefix).Id;
            // Besides the base templates: an index page, a dotted page, and two files without the
            // .htm extension that Search skips.
            Template("_" + prefix + "news.htm", "");
            Template(prefix + ".faq.htm", "");
            Template("notes.txt", "");
            Template("README", "");
            Directory.CreateDirectory(MContext.MapPath("~/templets/" + prefix + "/blue"));
            // Adding a template page also writes its Content to a file in the theme's folder.
            Templates.Access(new TemplatePage { Name = "new", FileName = "new.htm", ThemeId = theme, Content = "<b>new</b>" }, ActionType.Add);
            Assert.Equal("<b>new</b>", File.ReadAllText(MContext.MapPath("~/templets/" + prefix + "/new.htm")));

            Assert.True(Templates.Search("htm", theme));
            // A leading _ names a folder's index page, more dots a nested page; a sub-folder is a child theme.
            Dictionary<string, string> pages = Templates.GetTemplatePages(theme).ToDictionary(p => p.FileName, p => p.StaticPage);
            // Ordinal order; the .txt file and README are absent.
            Assert.Equal(new[] { "_" + prefix + "news.htm", prefix + ".faq.htm", "list.htm", "new.htm", "print.htm", "show.htm" }, pages.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal("/" + prefix + "news/index.html", pages["_" + prefix + "news.htm"]);
            // Each dot before the extension becomes a folder: {prefix}.faq.htm becomes
            // /{prefix}/faq.html.
            Assert.Equal("/" + prefix + "/faq.html", pages[prefix + ".faq.htm"]);
            Assert.Equal("blue", Dictionarys.GetChilds("theme", theme).Single().Code);

            // A record whose file is gone is dropped by the next search; removing a record deletes its file.
            File.Delete(MContext.MapPath("~/templets/" + prefix + "/list.htm"));
            Templates.Search("htm", theme);
            Templates.Access(Templates.GetTemplatePages(theme).Single(p => p.FileName == "new.htm"), ActionType.Remove);
            // Six pages less list.htm, whose file is gone, and new.htm, which was removed, leave
            // 4.
            Assert.Equal(4, Templates.GetTemplatePages(theme).Count);
            Assert.False(File.Exists(MContext.MapPath("~/templets/" + prefix + "/new.htm")));
        }

        [Fact]
        public void ThemeSearchKeepsThemesWithAFolderAndAddsANewFolderOnce()
        {
            Templates.SearchTheme();
            int id = Dictionarys.GetDDEnums("theme").Single(e => e.Code == prefix).Id;
            Directory.CreateDirectory(MContext.MapPath("~/templets/" + prefix + "new"));
            // Run twice, so the single assertion below shows that a new folder is added only once
            // and the existing theme keeps its id.
            Templates.SearchTheme();
            Templates.SearchTheme();

            List<EnumItem> themes = Dictionarys.GetDDEnums("theme");
            Assert.Equal(id, themes.Single(e => e.Code == prefix).Id);
            Assert.Single(themes, e => e.Code == prefix + "new");
        }
    }
}
