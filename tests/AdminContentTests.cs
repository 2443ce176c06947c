/*
 * Drives the admin console's channel and content screens of an installed site through a scripted
 * Browser, then checks both the returned HTML and the database through the fixture's Scalar query.
 * Each test signs in with site.AdminBrowser, fetches a page, and then submits name/value pairs
 * that include the pressed button's name and caption; a redirect's target is read from Location.
 * All tests in the class share one InstalledSite, and the "Data" collection keeps them from
 * running in parallel. Each test therefore creates rows with its own names and codes, and relies
 * on seeded rows such as channels 1 and 2 and article 1. Work that the site does in the background
 * is awaited by polling up to 100 times at 100 ms, roughly ten seconds, before the final
 * assertion.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The admin console's channel and content screens (web/admin/) on an installed site: channels, single pages,
    /// specials, contents, approval flows and comments.
    /// </summary>
    [Collection("Data")]
    public class AdminContentTests : IClassFixture<InstalledSite>
    {
        /// <summary>
        /// The one installed site that xUnit builds for this class and hands to every test, so rows
        /// and files written by one test are seen by the next.
        /// </summary>
        private readonly InstalledSite site;

        public AdminContentTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Runs a query for a single value and converts it with Convert.ToInt32, so ids and
        /// count(*) results compare as int whatever numeric type the database returns.
        /// </summary>
        private int Id(string sql)
        {
            return Convert.ToInt32(site.Scalar(sql));
        }

        [Fact]
        public void AdministratorAddsEditsMovesOrdersAndDeletesChannels()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/channellist.aspx");
            // Pressing the list's create button does not save anything: it only redirects to the
            // empty editor, which the test then opens itself.
            browser.Submit("btCreate", "新建");
            Assert.Equal("/admin/channeleditor.aspx", browser.Location);
            browser.Get("admin/channeleditor.aspx");
            // Top-level channel with its own code; the same ContentType value is used for every
            // article channel in these tests.
            browser.Submit("ChannelName", "Sports", "ChannelCode", "sports", "ContentType", "1000", "ok", "确定");
            Assert.Equal("/admin/channellist.aspx", browser.Location);
            int sports = Id("select ChannelId from meta_channels where ChannelCode='sports'");
            // The list links each channel to the folder named after its code, here /sports/.
            Assert.Contains("<a href=\"/sports/\" target=\"_blank\">Sports</a>", browser.Get("admin/channellist.aspx"));

            // A child channel, then the parent's settings changed.
            browser.Get("admin/channeleditor.aspx?pid=" + sports);
            // The pid query value makes the new channel a child of Sports, and after saving the
            // editor returns to that parent's list rather than the top level.
            browser.Submit("ChannelName", "Football", "ChannelCode", "football", "ok", "确定");
            Assert.Equal("/admin/channellist.aspx?pid=" + sports, browser.Location);
            int football = Id("select ChannelId from meta_channels where ChannelCode='football'");
            Assert.Equal(sports, Id("select ParentId from meta_channels where ChannelId=" + football));
            // Opening the editor with cid loads the existing channel, so the next Submit changes
            // only Comment and leaves the other loaded fields as they were.
            Assert.Contains("Sports", browser.Get("admin/channeleditor.aspx?cid=" + sports));
            browser.Submit("Comment", "all sports", "ok", "确定");
            Assert.Equal("all sports", site.Scalar("select Comment from meta_channels where ChannelId=" + sports));

            // Moving a channel under its own child is ignored; moving it to the top level is done.
            browser.Get("admin/channeltransfer.aspx?id=" + sports);
            // Football is Sports' own child, so the page still answers with its frame-reload
            // script but leaves Sports where it was; ParentId -1 is what a top-level channel
            // carries.
            Assert.Contains("parent.bodyreload()", browser.Submit("channels", football.ToString(), "ok", "确定"));
            Assert.Equal(-1, Id("select ParentId from meta_channels where ChannelId=" + sports));
            browser.Get("admin/channeltransfer.aspx?id=" + football);
            // Channel 1 is the seeded channel, so Football ends up beside the news channel's other
            // children, which the export at the end relies on.
            browser.Submit("channels", "1", "ok", "确定");
            Assert.Equal(1, Id("select ParentId from meta_channels where ChannelId=" + football));

            // The sort order typed into the list's second row (vote) moves it to the end, after Sports.
            browser.Get("admin/channellist.aspx");
            // GridView rows are named from ctl02 for the first data row, so ctl03 is the second
            // row; the top level now holds news, vote and Sports, because Football has moved under
            // news.
            browser.Submit("gridView$ctl03$sortorder", "9", "btSortorder", "排序");
            // Channel 2 is the seeded vote channel that sat in that second row.
            Assert.Equal(9, Id("select SortOrder from meta_channels where ChannelId=2"));
            // With sort order 9 the vote row is rendered as ctl04, the third row, which shows that
            // the list is ordered by SortOrder.
            Assert.Contains("value=\"9\" name=\"list$skin$gridView$ctl04$sortorder\"", browser.Page);

            // Deleting Sports (now the second row) leaves its former child in place.
            browser.Submit("__EVENTTARGET", "list$skin$gridView", "__EVENTARGUMENT", "Delete$1");
            // The row is gone from the table, and the page returned by the postback no longer
            // links it; Football was moved away earlier, so deleting Sports cannot touch it.
            Assert.Equal(0, Id("select count(*) from meta_channels where ChannelId=" + sports));
            Assert.DoesNotContain(">Sports</a>", browser.Page);

            // The children of news exported, then imported back beside the first: the quotes of each field go.
            browser.Get("admin/channellist.aspx?pid=1");
            // The export button's response is the CSV text itself; it is turned back into UTF-8
            // bytes so that it can be uploaded as a file to the same list's import button.
            byte[] csv = System.Text.Encoding.UTF8.GetBytes(browser.Post("export", "导出"));
            browser.Upload("upload", "channels.csv", csv, "input", "导入");
            // Two matching rows mean the original plus the imported copy; the ContentType subquery
            // checks that the copy carries Football's content type and not just its name.
            Assert.Equal(2, Id("select count(*) from meta_channels where ParentId=1 and ChannelName='Football' and ContentType=(select ContentType from meta_channels where ChannelId=" + football + ")"));
        }

        [Fact]
        public void AdministratorSetsChannelParametersPermissionsAndChildModels()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/channelparams.aspx?cid=2");
            // Adding a parameter returns the same page with the new value listed in its own cell,
            // and the value is stored per channel and parameter code.
            Assert.Contains("<td>red</td>", browser.Submit("paramSrc", "color", "paramValue", "red", "btOk", "添加"));
            Assert.Equal("red", site.Scalar("select ParamValue from meta_channelParams where ChannelId=2 and ParamCode='color'"));

            // The editor role gets the first operation on channel 2; the administrator keeps all.
            string page = browser.Get("admin/channelpermissions.aspx?cid=2");
            var form = new System.Collections.Generic.List<string>();
            // Group 1 is the full checkbox name, group 2 the role row digit in ctl0N, group 3 the
            // operation index and group 4 the value; a box is kept when it lies in the first
            // role's row or is the first operation of any row, e.g. ctl00$permset$3 and
            // ctl01$permset$0 are kept, ctl01$permset$2 is dropped.
            foreach (Match box in Regex.Matches(page, "name=\"(permissions\\$skin\\$list\\$ctl0(\\d)\\$permset\\$(\\d))\"(?: checked=\"checked\")? value=\"(\\d+)\""))
                if (box.Groups[2].Value == "0" || box.Groups[3].Value == "0")
                    form.AddRange(new[] { box.Groups[1].Value, box.Groups[4].Value });
            // Only the kept boxes are sent, ticked or not, so every box left out of the form is
            // saved as unticked.
            form.AddRange(new[] { "ok", "确定" });
            browser.Submit(form.ToArray());
            Assert.Equal("0", site.Scalar("select allowstring from meta_permissions where id=2 and roleid=2"));
            // The stored allowstring joins the ticked values with "|" in the order the page lists
            // them, which is why the administrator's string is not in numeric order.
            Assert.Equal("0|1|3|2|4|5|6", site.Scalar("select allowstring from meta_permissions where id=2 and roleid=1"));

            // A child content model of the channel.
            browser.Get("admin/childcontents.aspx?cid=2");
            // As with channels, the create button only redirects to the editor for this channel's
            // child models.
            browser.Submit("btCreate", "新建");
            Assert.Equal("/admin/childeditor.aspx?cid=2", browser.Location);
            browser.Get("admin/childeditor.aspx?cid=2");
            browser.Submit("Name", "Chapters", "Code", "chap", "ContentType", "1000", "ok", "确定");
            Assert.Contains(">Chapters</td>", browser.Get("admin/childcontents.aspx?cid=2"));
            // The child model is stored against channel 2 with the code typed into the editor.
            Assert.Equal("chap", site.Scalar("select Code from meta_childcontent where ChannelId=2"));
        }

        [Fact]
        public void EditorPublishesAnArticleSeesItOnItsPageAndChangesAFieldOfTheChannel()
        {
            Browser browser = site.AdminBrowser();
            // The form for a new article in channel 1 names the upload handler, its scripts and
            // the image picker it opens.
            string form = browser.Get("admin/contentedit.aspx?cid=1");
            Assert.Contains("upload_url: \"/a.ashx\"", form);
            // The upload control's scripts (the SWFUpload stand-in and the page's handlers) are in the site where the form names them.
            Assert.Contains("<script type=\"text/javascript\" src=\"/admin/data/swfupload.js\">", form);
            // The scripts are read from disk under the site root, so the test fails if the form
            // names files that the installed site lacks.
            Assert.Contains("function SWFUpload(settings)", File.ReadAllText(Path.Combine(site.Site.Root, "admin/data/swfupload.js")));
            Assert.Contains("function uploadSuccess(", File.ReadAllText(Path.Combine(site.Site.Root, "admin/data/handlers.js")));
            // The c value names the form field that the picker fills, the same value the image
            // picker test checks.
            Assert.Contains("/admin/images.aspx?c=editor_skin_TitleImage", form);
            // The attachment row is inserted directly, and max(id) gives its id, which the form's
            // hidden valueid field then hands to the new article.
            site.Scalar("insert into meta_attachments (FileName, FilePath, OwnerId) values ('doc.pdf', 'upload/doc.pdf', 1)");
            string att = site.Scalar("select max(id) from meta_attachments").ToString();
            string channel = Path.Combine(site.Site.Root, "news", "index.html");
            // The channel page's write time is taken before publishing, so a later time can only
            // come from the rebuild that publishing starts.
            DateTime built = File.GetLastWriteTimeUtc(channel);
            // The rich text body is posted under the editor's generated field name, and the button
            // caption chosen here publishes instead of merely saving.
            browser.Submit("Subject", "Match report", "Author", "ann", "editor$skin$ctl00", "<p>We won</p>", "valueid", att, "ok", "发布");
            int id = Id("select id from meta_article where Subject='Match report'");
            Assert.Equal(att, site.Scalar("select Attachfiles from meta_article where id=" + id));
            // State 2 is what the publish button leaves on the article.
            Assert.Equal(2, Id("select State from meta_article where id=" + id));

            // site.Browser() is an anonymous visitor, and the public page address is made of the
            // content type and the article id.
            string view = site.Browser().Get("view-1000-" + id + ".aspx");
            Assert.Contains("<h1>Match report</h1>", view);
            Assert.Contains("<div><p>We won</p></div>", view);
            // Its channel's page is built again in the background.
            for (int i = 0; i < 100 && File.GetLastWriteTimeUtc(channel) == built; i++)
                Thread.Sleep(100);
            Assert.NotEqual(built, File.GetLastWriteTimeUtc(channel));

            // The author of the channel's articles (the list's filter: none), changed by a background task.
            browser.Get("admin/resetf.aspx?c=1");
            // The popup answers by closing itself while the change runs in the background, so the
            // loop below polls the article row until the new author arrives.
            Assert.Contains("parent.hidePopWin(false)", browser.Submit("fields", "Author", "cvalue", "Bob", "ok", "确定"));
            for (int i = 0; i < 100 && !"Bob".Equals(site.Scalar("select Author from meta_article where id=" + id)); i++)
                Thread.Sleep(100);
            Assert.Equal("Bob", site.Scalar("select Author from meta_article where id=" + id));

            // The edit form shows the article and its attachment.
            Guid gid = (Guid)site.Scalar("select ContentId from meta_article where id=" + id);
            // The edit form is addressed by the article's ContentId Guid, not its numeric id, and
            // links the stored attachment through a.ashx with its id.
            Assert.Contains("<a href='a.ashx?d=" + att + "'>doc.pdf</a>", browser.Get("admin/contentedit.aspx?cid=1&gid=" + gid));

            // Its link button's popup keeps an address as an attachment and answers the form's function through the frame.
            browser.Get("admin/utility/attach.aspx?call=fileuploadSuccessAttachfiles&att=0");
            // The popup named by call is answered with a URL instead of an upload; the new
            // attachment row takes the file's name, and the answer calls the named form function
            // with that row's id through top.callback.
            string answer = browser.Submit("url", "http://example.com/files/map.pdf", "ok", "确定");
            Assert.Contains("top.callback('fileuploadSuccessAttachfiles(" + site.Scalar("select Id from meta_attachments where FileName='map.pdf'") + ")')", answer);
        }

        [Fact]
        public void ContentListsAndMyContentsRefuseWithoutALicence()
        {
            Browser browser = site.AdminBrowser();
            // Both content lists render the site's error text instead of a list when no licence is
            // installed.
            Assert.Contains("系统错误", browser.Get("admin/contentlist-1.aspx"));
            Assert.Contains("系统错误", browser.Get("admin/mycontents.aspx?s=-1"));
            // The first file in the site's logs folder holds the exception; GetFiles throws if
            // that folder is missing, and [0] fails if it holds no log.
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(site.Site.Root, "logs"), "*.log")[0]);
            Assert.Contains("LicenseException", log);
            // The logged stack trace names the control method where the licence check failed.
            Assert.Contains("at Meta.Web.UI.MyContents.AttachChildControls", log);
        }

        [Fact]
        public void EditorSetsTimedFlagsAndRelatesContents()
        {
            Browser browser = site.AdminBrowser();
            // Article 1 is the seeded welcome article; the state, relate and editor pages address
            // it by its ContentId Guid.
            Guid welcome = (Guid)site.Scalar("select ContentId from meta_article where id=1");

            // Sticky for five hours.
            browser.Get("admin/stateset.aspx?id=" + welcome + "&t=art");
            // The first flag row is ticked with a duration of five hours; that flag raises the
            // article's SortOrder to 1 and records the hours against the content.
            browser.Submit("states$ctl00$check", "on", "states$ctl00$hour", "5", "states$ctl00$btset", "设置");
            Assert.Equal(1, Id("select SortOrder from meta_article where id=1"));
            Assert.Equal(5, Id("select Hours from meta_contentstate where ContentId='" + welcome + "'"));
            // The page posted back shows the flag's box ticked again, read from the stored state.
            Assert.Matches("name=\"states\\$ctl00\\$check\"[^>]*checked", browser.Page);

            // The search lists the vote channel's votes; its welcome vote is related to the article.
            Guid vote = (Guid)site.Scalar("select ContentId from meta_vote");
            // The editor opens it from the content's form, which it returns to.
            browser.Referer = "http://localhost/admin/contentedit.aspx?cid=1&gid=" + welcome;
            browser.Get("admin/relate.aspx?gid=" + welcome + "&t=art");
            browser.Referer = null;
            // An empty search word with the vote type lists every vote as an option whose value is
            // its ContentId.
            browser.Submit("typelist", "vote", "word", "", "search", "搜索");
            Assert.Contains("<option value=\"" + vote + "\">", browser.Page);
            // Moving the vote to the chosen list and then confirming are two separate postbacks;
            // only the confirm stores the meta_relate row.
            browser.Submit("src", vote.ToString(), "btAdd", "&gt;");
            browser.Submit("ok", "确定");
            Assert.Equal(vote, (Guid)site.Scalar("select RelateId from meta_relate where ContentId='" + welcome + "'"));
        }

        [Fact]
        public void EditorsOpenWithoutAReferrerAndTellOfAMissingEntry()
        {
            Browser browser = site.AdminBrowser();
            Guid welcome = (Guid)site.Scalar("select ContentId from meta_article where id=1");
            // Shown again as a typed address: no referrer.
            browser.Get("admin/relate.aspx?gid=" + welcome + "&t=art");
            // The page is opened again with no referrer, and it still renders its search form
            // instead of the error text.
            Assert.Contains("typelist", browser.Get());
            Assert.DoesNotContain("系统错误", browser.Page);
            // Each editor is given an id that no row has, and each must render without the site's
            // error text.
            foreach (string missing in new[] { "specialeditor.aspx?sid=9999", "sidepageeditor.aspx?sid=9999", "channelparams.aspx?cid=9999" })
                Assert.DoesNotContain("系统错误", browser.Get("admin/" + missing));
        }

        [Fact]
        public void AdministratorManagesSinglePagesAndTheirContent()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/sidepageeditor.aspx");
            // A single page is saved with its template, output file name and content type, and the
            // editor returns to the list of pages.
            browser.Submit("Name", "About", "Template", "art_show.htm", "FileName", "about.html", "ContentType", "1000", "ok", "确定");
            Assert.Equal("/admin/sidepagelist.aspx", browser.Location);
            int page = Id("select PageId from meta_sidepages where Name='About'");
            string list = browser.Get("admin/sidepagelist.aspx");
            // The page's content lives in a channel whose id is 5000 plus the page id, e.g. PageId
            // 3 gives cid=5003; the link is found with its HTML-encoded &amp; and decoded before
            // it is followed.
            string edit = Regex.Match(list, "href=\"(contentedit.aspx\\?cid=" + (5000 + page) + "&amp;gid=[^\"]+)\"").Groups[1].Value;
            Assert.NotEmpty(edit);

            // The page's content, kept as an article of the page's channel.
            browser.Get("admin/" + edit.Replace("&amp;", "&"));
            // Publishing on that form stores the content as an article of the page's channel.
            browser.Submit("Subject", "About us", "editor$skin$ctl00", "<p>Who we are</p>", "ok", "发布");
            Assert.Equal("About us", site.Scalar("select Subject from meta_article where ChannelId=" + (5000 + page)));
            // Once the page has content, its editor renders at least one control disabled, which
            // ASP.NET marks with the aspNetDisabled class.
            Assert.Contains("class=\"aspNetDisabled\"", browser.Get("admin/sidepageeditor.aspx?sid=" + page));
            // The public address of a single page uses its channel id, not the page id.
            Assert.Contains("<h1>", site.Browser().Get("page-" + (5000 + page) + ".aspx"));

            browser.Get("admin/sidepagelist.aspx");
            // Delete$0 deletes the first row, where the test expects About; deleting a page also
            // removes its content article.
            browser.Submit("__EVENTTARGET", "list$skin$gridView", "__EVENTARGUMENT", "Delete$0");
            Assert.Equal(0, Id("select count(*) from meta_sidepages where PageId=" + page));
            Assert.Equal(0, Id("select count(*) from meta_article where ChannelId=" + (5000 + page)));
        }

        [Fact]
        public void AdministratorManagesSpecialsAndIndexesContentsIntoAClass()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/specialeditor.aspx");
            // A top-level special attached to channel 1; the code is used to look its id up
            // afterwards.
            browser.Submit("SpecialName", "Olympics", "SpecialCode", "oly", "ChannelId", "1", "ok", "确定");
            int special = Id("select SpecialId from meta_specials where SpecialCode='oly'");
            Assert.Contains(">Olympics</a>", browser.Get("admin/speciallist.aspx"));
            // pid makes the second special a child of Olympics, so the only special whose parent
            // is Olympics is Day one.
            browser.Get("admin/specialeditor.aspx?pid=" + special);
            browser.Submit("SpecialName", "Day one", "ok", "确定");
            int day = Id("select SpecialId from meta_specials where ParentId=" + special);
            // In the child's list, a special's name links to its index screen rather than to its
            // editor.
            Assert.Contains("<a href=\"specialindexs.aspx?sid=" + day + "\">", browser.Get("admin/speciallist.aspx?pid=" + special));

            // The search adds the matching articles to the class, as approved entries.
            browser.Get("admin/specialindexs.aspx?sid=" + day + "&s=1");
            // With s=1 the page searches; every article whose text matches the key word, here the
            // seeded welcome article, is added to the special with State 1.
            browser.Submit("contenttypes", "1000", "txtKey", "UECMS", "search", "搜索");
            Assert.Equal(1, Id("select State from meta_specialIndexs where SpecialId=" + day));
            browser.Get("admin/specialindexs.aspx?sid=" + day);
            Assert.Contains("target=\"_blank\">欢迎使用UECMS</a>", browser.Page);
            // ctl02 is the first grid row, i.e. the only index entry, which is ticked and deleted.
            browser.Submit("gridView$ctl02$check", "on", "delete", "删除");
            Assert.Equal(0, Id("select count(*) from meta_specialIndexs where SpecialId=" + day));
            // An unknown special id shows a message instead of failing.
            Assert.Contains("data not exist", browser.Get("admin/specialindexs.aspx?sid=999"));
        }

        [Fact]
        public void WholeSiteUpdateWritesASpecialsPageAndTheHomePage()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/specialeditor.aspx");
            // The special's code becomes its folder, so the whole-site update is expected to write
            // expo/index.html beside the home page.
            browser.Submit("SpecialName", "Expo", "SpecialCode", "expo", "ChannelId", "1", "SpecialTemplate", "index.html", "SpecialPage", "index.html", "ok", "确定");
            string home = Path.Combine(site.Site.Root, "index.html"), special = Path.Combine(site.Site.Root, "expo", "index.html");
            // The home page is deleted first, so its reappearance can only come from the update
            // started below.
            File.Delete(home);
            // The whole-site tab with only its specials and home page boxes ticked.
            browser.Get("admin/generator.aspx?g=3");
            // The tab's work is started by an ASP.NET client callback instead of a postback; the
            // callback parameter carries one flag per box, and only specials and the home page are
            // true.
            browser.Post("__CALLBACKID", "ctl00", "__CALLBACKPARAM", "&gcontent=false&gchannel=false&gsp=true&gside=false&gindex=true");
            for (int i = 0; i < 100 && !(File.Exists(home) && File.Exists(special)); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(home));
            Assert.True(File.Exists(special));
        }

        [Fact]
        public void AdministratorDefinesAnApprovalFlow()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/appflowedit.aspx");
            // Each press of the add button appends the chosen role to the flow in order, role 2
            // first and then role 1.
            browser.Submit("name", "Two steps", "sysroles", "2", "add", "&gt;");
            browser.Submit("sysroles", "1", "add", "&gt;");
            browser.Submit("ok", "确定");
            Assert.Equal("/admin/appflowlist.aspx", browser.Location);
            // Roles are stored as their ids joined with "|" in the order they were added.
            Assert.Equal("2|1", site.Scalar("select Roles from meta_appflow where Name='Two steps'"));
            // The list spells the flow out with role names in that same order.
            Assert.Contains("<td>-&gt; Editor -&gt; Administrator -&gt; </td>", browser.Get("admin/appflowlist.aspx"));

            browser.Submit("__EVENTTARGET", "list$skin$gridView", "__EVENTARGUMENT", "Delete$0");
            // Counting every flow, not just this one, expects this to have been the only flow on
            // the site.
            Assert.Equal(0, Id("select count(*) from meta_appflow"));
        }

        [Fact]
        public void ModeratorApprovesRepliesToAndDeletesAComment()
        {
            Browser browser = site.AdminBrowser();
            // The admin browser reads article 1's public page as a visitor would, to find its
            // comment form.
            string view = browser.Get("view-1000-1.aspx");
            // The form's action is taken without its leading slash and HTML-decoded, so &amp; in
            // its query turns back into &.
            string action = System.Web.HttpUtility.HtmlDecode(Regex.Match(view, "action='/([^']+)'").Groups[1].Value);
            // Send posts the raw form-encoded body; the + decodes to a space, so the stored text
            // is "Nice site".
            Assert.Contains("评论已提交", browser.Send(action, "content=Nice+site"));
            int comment = Id("select id from meta_comments where Content='Nice site'");
            // A new comment waits with State 0 until a moderator approves it.
            Assert.Equal(0, Id("select State from meta_comments where id=" + comment));

            Assert.Contains("<td>Nice site</td>", browser.Get("admin/commentlist.aspx"));
            // The grid command app$0 approves the comment in row 0, which moves its State to 1.
            browser.Submit("__EVENTTARGET", "list$skin$gridView", "__EVENTARGUMENT", "app$0");
            Assert.Equal(1, Id("select State from meta_comments where id=" + comment));
            // Once approved, the row offers the opposite action's link.
            Assert.Contains(">屏蔽</a>", browser.Page);

            browser.Get("admin/commentlist.aspx?pid=" + comment);
            // With pid set, the list shows that comment's replies, and a reply posted there is
            // stored with the comment as its parent.
            Assert.Contains("<td>Thanks</td>", browser.Submit("txtbody", "Thanks", "btpost", "回复"));
            Assert.Equal(comment, Id("select ParentId from meta_comments where Content='Thanks'"));

            browser.Get("admin/commentlist.aspx");
            // ctl02 is the first grid row, which holds the comment being deleted.
            browser.Submit("gridView$ctl02$check", "on", "delete", "删除");
            Assert.Equal(0, Id("select count(*) from meta_comments where id=" + comment));
        }

        [Fact]
        public void ImagePickerListsCreatesFoldersAndDeletesImages()
        {
            // Two 20 by 10 PNG files are written into the upload folder, one of them with an
            // upper-case extension.
            string folder = Path.Combine(site.Site.Root, "upload");
            Directory.CreateDirectory(folder);
            using (var bitmap = new System.Drawing.Bitmap(20, 10))
            {
                bitmap.Save(Path.Combine(folder, "red.png"), System.Drawing.Imaging.ImageFormat.Png);
                bitmap.Save(Path.Combine(folder, "Photo.PNG"), System.Drawing.Imaging.ImageFormat.Png);
            }

            Browser browser = site.AdminBrowser();
            // cif names the folder under the site root to list, and c names the form field that a
            // double click fills.
            string page = browser.Get("admin/images.aspx?cif=upload&c=editor_skin_TitleImage");
            // Each image is shown at its own pixel size, read from the file.
            Assert.Contains("<img src=\"/upload/red.png\" unselectable=\"on\" width=\"20\" height=\"10\"", page);
            Assert.Contains("ondblclick=\"app(&#39;editor_skin_TitleImage&#39;)\"", page);
            // An extension in upper case is an image too.
            Assert.Contains("<img src=\"/upload/Photo.PNG\"", page);
            // The page defines what its images call: a click selects, a double click fills the form's field.
            Assert.Contains("function divClick(e,name)", page);
            // A click puts the file's name in the selectFile field, which the delete button below
            // uses.
            Assert.Contains("document.getElementById('selectFile').value=name", page);
            Assert.Contains("function app(c)", page);

            // The new folder is created inside the folder being listed.
            browser.Submit("txtfolder", "pics", "createFolder", "新建文件夹");
            Assert.True(Directory.Exists(Path.Combine(folder, "pics")));
            browser.Submit("selectFile", "red.png", "delete", "删除");
            // Deleting acts on the name in selectFile, relative to the listed folder.
            Assert.False(File.Exists(Path.Combine(folder, "red.png")));

            // A folder outside the site is refused.
            browser.Submit("txtfolder", "../../outside", "createFolder", "新建文件夹");
            // Combined with the upload folder, ../../outside would land beside the site root, and
            // no folder may be created there.
            Assert.False(Directory.Exists(Path.Combine(site.Site.Root, "..", "outside")));
        }
    }
}
