/*
 * Saves and reads plug-in content types through the data provider set up by ProvidersFixture.
 * Accessor.Access adds, updates and deletes contents, fires plug-in callbacks and keeps search in
 * step, and GeneratHtml writes pages from template files. The tests also cover the vote counting,
 * the article thumbnail and the image tags rendered by Generating.Template. The collector tests
 * read pages from PageServer, a small HttpListener site, either through a stored rule run by
 * CollectTask or directly with HttpWeb. Dispose clears the cached channel list after each test,
 * because the channels made here would otherwise stay cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Meta.Contents;
using Meta.Data;
using Meta.Plugin;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Plug-in content types (033) stored through the SQL Server provider in the stand-in database.
    /// </summary>
    [Collection("Data")]
    public class PluginTests : IClassFixture<ProvidersFixture>, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it after that test.
        /// </summary>
        public void Dispose()
        {
            // The channel cache outlives this database.
            MCache.Remove("MCACHE_CHANNELS");
        }

        [Fact]
        public void ArticleIsAddedPagedUpdatedAndDeletedThroughTheSqlServerProvider()
        {
            // ChannelAltering returns the stored channel, which now has its ChannelId.
            Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "articles", ContentType = 1000 }, ActionType.Add);
            List<string> hooked = new List<string>();
            int thread = Thread.CurrentThread.ManagedThreadId;
            // PlugProc.Instance() is shared by the whole process, so the callback records only
            // calls made on this test's thread. That also shows the save called it before
            // returning.
            PlugProc.Instance().RegistCallback(typeof(Accessor), "Access", delegate(PlugContext data) { if (Thread.CurrentThread.ManagedThreadId == thread) hooked.Add(((Content)data.OwnerData).Subject); });
            for (int i = 1; i <= 3; i++)
            {
                // Each article is dated one day later than the one before, so the newest is story
                // 3.
                Accessor.Access(new Article { ContentId = Guid.NewGuid(), Subject = "story " + i, Author = "bob", Body = "<p>text " + i + "</p>", ChannelId = cn.ChannelId, State = ApproveState.Approved, Dateline = new DateTime(2024, 1, i) }, ActionType.Add);
            }
            // A plug-in registered for saving is called by the save itself, unless the call asks to be async.
            Assert.Equal(new[] { "story 1", "story 2", "story 3" }, hooked);

            // Newest first: the second page of two holds the oldest.
            ObjectSet page = Accessor.GetContents("art", cn.ChannelId, ApproveState.Approved, 2, 2);
            // With two per page and newest first, page 1 holds stories 3 and 2, and page 2 holds
            // only story 1.
            Article first = (Article)Assert.Single(page.List);
            // TotalCount counts all three, not just the page.
            Assert.Equal(new object[] { 3, "story 1", "bob", "<p>text 1</p>" }, new object[] { page.TotalCount, first.Subject, first.Author, first.Body });

            // An approved article whose subject changes is indexed again for search.
            first.Subject = "renamed story";
            Accessor.Access(first, ActionType.Update);
            Assert.Equal("renamed story", Accessor.GetContent("art", first.ContentId).Subject);
            // The search matches both the new subject and the author.
            SearchQuery query = new SearchQuery { QueryText = "renamed", UserNamesToSearch = new[] { "bob" }, PageSize = 10, PageIndex = 1 };
            Assert.Equal(first.ContentId, ((SearchItem)Assert.Single(SearchIndexs.Search(query).List)).ContentId);

            Accessor.Access(first, ActionType.Delete);
            Assert.Null(Accessor.GetContent("art", first.ContentId));
        }

        [Fact]
        public void AContentOfEachPluginTypeIsSavedAndItsPageAndChannelListAreWrittenFromTemplates()
        {
            // A short random prefix keeps this run's templates, channel codes and generated
            // folders apart. The cleanup below finds them by it.
            string folder = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(MContext.MapPath("~/templets/" + folder));
            File.WriteAllText(MContext.MapPath("~/templets/" + folder + "/show.htm"), "<h1>{Subject}</h1>{ChannelName}");
            try
            {
                foreach (PluginItem item in ContentConfig.GetConfig().Items.Where(i => i.Enabled))
                {
                    // As the admin's content editor publishes one: a new content of the channel's type, approved.
                    string list = "~/templets/" + folder + "/" + item.Code + ".htm";
                    // Each type's channel lists its contents with a Clist tag of that type's code.
                    File.WriteAllText(MContext.MapPath(list), "<cms:Clist type=\"" + item.Code + "\">{Subject};</cms:Clist>");
                    // ChannelCode becomes the channel's folder, which is checked at its index.html
                    // and deleted at the end.
                    Channel cn = Channels.ChannelAltering(new Channel { ChannelName = item.Name, ChannelCode = folder + item.Code, ContentType = item.ID, ChannelTemplate = list, ContentTemplate = "~/templets/" + folder + "/show.htm" }, ActionType.Add);
                    // SqlHelper.GetType maps the type code to the content class that is created.
                    Content content = (Content)Activator.CreateInstance(SqlHelper.GetType(item.Code));
                    content.ContentId = Guid.NewGuid();
                    content.Subject = item.Code + " one";
                    content.ChannelId = cn.ChannelId;
                    content.State = ApproveState.Approved;
                    content.Dateline = DateTime.Now;
                    Accessor.Access(content, ActionType.Add);
                    // The content is read back before generating, so the page is written from
                    // stored data.
                    GeneratHtml.GeneratContent(Accessor.GetContent(item.Code, content.ContentId), cn);
                    // The channel is regenerated only after the content exists, so its list
                    // includes it.
                    GeneratHtml.GeneratChannelPage(Channels.GetChannel(cn.ChannelId));

                    // PageUrl is read only after generation, from the stored content.
                    Assert.Contains("<h1>" + item.Code + " one</h1>" + item.Name, File.ReadAllText(MContext.MapPath("~" + Accessor.GetContent(item.Code, content.ContentId).PageUrl)));
                    Assert.Contains(item.Code + " one;", File.ReadAllText(MContext.MapPath("~/" + folder + item.Code + "/index.html")));
                }
            }
            finally
            {
                // Removes every generated folder with the prefix, then the template folder.
                foreach (string dir in Directory.GetDirectories(MContext.MapPath("~/"), folder + "*").Concat(new[] { MContext.MapPath("~/templets/" + folder) }))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ArticleTitleImageIsAThumbnailOfTheChosenBodyImageFittedIntoTheSize()
        {
            Directory.CreateDirectory(MContext.MapPath("~/upload/"));
            // A 300×200 image that the article's body shows.
            using (Bitmap bmp = new Bitmap(300, 200))
                bmp.Save(MContext.MapPath("~/upload/photo.png"), ImageFormat.Png);
            // ThumbnailIndexOfImages 1 picks the body's only image. It is fitted into 60×60 with
            // its ratio kept: 300×200 scaled by 60/300 gives 60×40.
            Article article = new Article { Body = "<p><img src=\"/upload/photo.png\" /></p>", ThumbnailIndexOfImages = 1, ThumbnailWidth = 60, ThumbnailHeight = 60 };

            // Nothing else makes the thumbnail, so reading TitleImage produces it and gives its
            // attachment id.
            Attachment thumbnail = Attachments.GetAttachment(TypeParse.ToInt(article.TitleImage));
            using (Image image = Image.FromFile(MContext.MapPath("~/upload/" + thumbnail.FilePath)))
                Assert.Equal(new object[] { "photo.png", 60, 40 }, new object[] { thumbnail.FileName, image.Width, image.Height });
        }

        [Fact]
        public void VotingCountsTheTickedOptionsAndEachItemShowsItsShare()
        {
            // Results shorter than the options count as 0 for the missing ones.
            Vote vote = new Vote { Options = "a|b|c", Results = "2|0" };
            // "101" ticks the first and third options: 2+1=3, 0, and the missing third result
            // 0+1=1.
            vote.Voting("101");
            Assert.Equal("3|0|1", vote.Results);
            // Each share is its count over the total of 4: 3/4=75, 0, 1/4=25.
            Assert.Equal(new[] { 75, 0, 25 }, vote.Items.Select(item => item.Per));
            // Results of options since removed are left out.
            vote = new Vote { Options = "a|b", Results = "4|1|3" };
            // "01" ticks b: 4 stays, 1+1=2, and the third result 3 is dropped with its option.
            vote.Voting("01");
            Assert.Equal("4|2", vote.Results);
        }

        [Fact]
        public void ImageTagsShowTheChannelsArticlesThatHaveImages()
        {
            Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "photos", ContentType = 1000 }, ActionType.Add);
            Accessor.Access(new Article { ContentId = Guid.NewGuid(), Subject = "With image", Body = "<img src=\"/upload/a.jpg\" />", PageUrl = "http://example.com/it's.html", ChannelId = cn.ChannelId, State = ApproveState.Approved }, ActionType.Add);
            // Has no image in its body, so the image tags leave it out.
            Accessor.Access(new Article { ContentId = Guid.NewGuid(), Subject = "Text only", Body = "<p>x</p>", ChannelId = cn.ChannelId, State = ApproveState.Approved }, ActionType.Add);
            string folder = "~/templets/p" + Guid.NewGuid().ToString("N") + "/";
            Directory.CreateDirectory(MContext.MapPath(folder));
            File.WriteAllText(MContext.MapPath(folder + "page.htm"), "[<plugin:ImgArt pagesize=\"5\">{Subject}={ImageUrl};</plugin:ImgArt>]<plugin:Rotator id=\"r\" w=\"80\" h=\"60\" count=\"5\" len=\"20\" />");
            // The channelid attribute gives the tags this channel when they name none.
            Generating.Template template = new Generating.Template(folder + "page.htm");
            template.Attributes["channelid"] = cn.ChannelId.ToString();
            string html = template.Render();
            // The template folder is deleted before the checks, so a failing check leaves nothing
            // behind.
            Directory.Delete(MContext.MapPath(folder), true);
            Assert.Contains("[With image=%2fupload%2fa.jpg;]", html);
            // The page address keeps its quote inside the script string.
            Assert.Contains("ro.add('With image','/t.ashx?src=%2fupload%2fa.jpg&s=2&w=80&h=60','http://example.com/it\\u0027s.html');", html);
        }

        [Fact]
        public void ImportedCollectRuleRunByTheSchedulersTaskReadsTheListedPagesIntoArticles()
        {
            Channel cn = Channels.ChannelAltering(new Channel { ChannelName = "collected", ContentType = 1000 }, ActionType.Add);
            using (PageServer server = new PageServer("<a href=\"/a1.html\">1</a><a href=\"/a2.html\">2</a>", "Story"))
            {
                // The rule as the admin's import reads it from a file, and exported again.
                string xml = "<Collect><Name>news</Name><Listing>" + server.Url + "list.html</Listing><Pattern>&lt;a href=\"{href}\"&gt;</Pattern>"
                    + "<ContentPatterns>&lt;h1&gt;{subject}&lt;/h1&gt;&lt;div&gt;{body}&lt;/div&gt;</ContentPatterns><Fields>{[default][]}{[charset][utf-8]}</Fields><ContentType>1000</ContentType></Collect>";
                // GetCollect parses the rule as the admin's import does. Pattern's {href},
                // ContentPatterns' {subject} and {body}, and the {[name][value]} pairs in Fields
                // are its placeholders.
                CollectItem rule = CollectAccess.GetCollect(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
                rule.ChannelIds = cn.ChannelId.ToString();
                CollectAccess.Access(rule, ActionType.Create);
                // Assert.Single requires this to be the only stored rule at this point.
                rule = (CollectItem)Assert.Single(CollectAccess.GetCollects());
                // The indexer reads a named value from Fields.
                Assert.Equal("utf-8", rule["charset"]);
                Assert.Contains("<Fields>{[default][]}{[charset][utf-8]}</Fields>", Encoding.UTF8.GetString(CollectAccess.Export(rule).ToArray()));

                CollectTask task = new CollectTask();
                // The task is given the rule's id as a string, as the scheduler stores it.
                task.Deserialize(rule.Id.ToString());
                task.Execute(null);
                // Both listed pages become articles, titled from the h1 and given the div as their
                // body.
                Article story = (Article)Assert.Single(Accessor.GetContents("art", "Story 2"));
                Assert.Equal(new object[] { cn.ChannelId, "Text" }, new object[] { story.ChannelId, story.Body });
                Assert.Single(Accessor.GetContents("art", "Story 1"));

                // With the order "asc" the listed pages are read from the first on.
                HttpWeb web = new HttpWeb { Listing = server.Url + "list.html", Pattern = "<a href=\"(?<href>[^\"]+)\">" };
                web.Settings["order"] = "asc";
                string page = "", read = "";
                // Read fills page with each listed article's HTML in turn until none are left.
                // Substring(4, 7) skips "<h1>" and takes "Story 1" or "Story 2".
                while (web.Read(ref page))
                    read += page.Substring(4, 7) + ";";
                Assert.Equal("Story 1;Story 2;", read);
                // A link up from a page at the site's root stays on the site.
                Assert.Equal(server.Url + "a1.html", CollectHelper.AbsoluteUrl(server.Url + "list.html", "../a1.html"));
            }
            // A page whose next-page link leads to itself or back to an earlier page ends the article: each page is read once.
            using (PageServer server = new PageServer("<a href=\"/a1.html\">1</a><a href=\"/a2.html\">2</a>", "Paged"))
            {
                // Every article's page now ends with a "next" link to /a1.html.
                server.Body = "Text<a href=\"/a1.html\">next</a>";
                // nextpage appends the following pages to body, nexturl finds the next page's
                // link, and pagebreak joins the pages with "|".
                string xml = "<Collect><Name>paged</Name><Listing>" + server.Url + "list.html</Listing><Pattern>&lt;a href=\"{href}\"&gt;</Pattern><ContentPatterns>&lt;h1&gt;{subject}&lt;/h1&gt;&lt;div&gt;{body}&lt;/div&gt;</ContentPatterns>"
                    + "<Fields>{[nextpage][body]}{[nexturl][&lt;a href=\"{href}\"&gt;next]}{[pagebreak][|]}</Fields><ContentType>1000</ContentType></Collect>";
                CollectItem rule = CollectAccess.GetCollect(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
                rule.ChannelIds = cn.ChannelId.ToString();
                CollectAccess.Access(rule, ActionType.Create);
                CollectTask task = new CollectTask();
                // The rule is chosen by name because the first test's rule is also stored.
                task.Deserialize(CollectAccess.GetCollects().Cast<CollectItem>().Single(c => c.Name == "paged").Id.ToString());
                task.Execute(null);
                // The stored body has the link made absolute.
                string page = "Text<a href=\"" + server.Url + "a1.html\">next</a>";
                // Paged 1's next link leads to itself, so its body is one page.
                Assert.Equal(page, ((Article)Assert.Single(Accessor.GetContents("art", "Paged 1"))).Body);
                // Paged 2's next link leads to a1, which is read once and joined with "|". a1's
                // own link leads to a1, already read, which ends the article.
                Assert.Equal(page + "|" + page, ((Article)Assert.Single(Accessor.GetContents("art", "Paged 2"))).Body);
            }
        }
    }

    /// <summary>
    /// A web site on this machine for the collector to read: /list.html links the articles, /aN.html is article N
    /// ("{title} N" and the body), /p.png an image.
    /// </summary>
    public sealed class PageServer : IDisposable
    {
        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// The port is between 20000 and 29999, because Next excludes the upper bound.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + new Random().Next(20000, 30000) + "/";
        /// <summary>
        /// Read on each request, so a change after start applies to the next pages served.
        /// </summary>
        public string Body = "Text";

        public PageServer(string list, string title)
        {
            server.Prefixes.Add(Url);
            server.Start();
            System.Threading.Tasks.Task.Run(() =>
            {
                while (server.IsListening)
                {
                    // GetContext blocks until a request arrives. After Stop it throws, and that
                    // ends the loop's task.
                    HttpListenerContext context = server.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    // For "/aN.html", Substring(2, 1) takes N, so only single-digit article
                    // numbers are named correctly. For example, "/a2.html" gives "<h1>Story
                    // 2</h1>".
                    byte[] page = Encoding.UTF8.GetBytes(path == "/list.html" ? list : "<h1>" + title + " " + path.Substring(2, 1) + "</h1><div>" + Body + "</div>");
                    // The image path is answered with a 4×3 PNG in place of the page text.
                    if (path == "/p.png")
                        using (MemoryStream png = new MemoryStream())
                        using (Bitmap bmp = new Bitmap(4, 3))
                        {
                            bmp.Save(png, ImageFormat.Png);
                            page = png.ToArray();
                        }
                    context.Response.OutputStream.Write(page, 0, page.Length);
                    // Closing the response sends it and frees the listener for the next request.
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            // Stops listening, which ends the request loop.
            server.Stop();
        }
    }
}
