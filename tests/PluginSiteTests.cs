/*
 * Checks the plug-in tags on a site set up by the shared InstalledSite fixture. Each test stores
 * its data with direct SQL, writes a template of the default theme and requests a page drawn from
 * it. It then checks both the rendered HTML and what the page's scripts get back from tag.ashx.
 * Callback takes the last script call on the page, puts a chosen value in place of the script's
 * variable and sends it, just as the browser would. Group adds the dictionary items whose ids the
 * tags' gid attributes take.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The plug-ins of 033 on a site installed through the wizard: their tags in the site's templates (registered in
    /// tags.config as "plugin"), called back through tag.ashx.
    /// </summary>
    [Collection("Data")]
    public class PluginSiteTests : IClassFixture<InstalledSite>
    {
        /// <summary>
        /// One fixture instance serves the whole class, so rows and templates written by one test
        /// are still there for the tests that run after it.
        /// </summary>
        private readonly InstalledSite site;

        /// <summary>
        /// xUnit passes in the class fixture.
        /// </summary>
        public PluginSiteTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Writes a template of the default theme and shows it as a template page.
        /// </summary>
        private string Template(Browser browser, string name, string text, string page = "view-1005-1.aspx")
        {
            // The template overwrites the theme's file of that name. The default page is the one
            // these tests render with vt_show.htm, so a test that writes vt_show.htm needs no page
            // argument.
            File.WriteAllText(Path.Combine(site.Site.Root, "templets", "default", name), text);
            return browser.Get(page);
        }

        /// <summary>
        /// What the page's script asks tag.ashx for its dynamic tag (the last one on the page), with the script's
        /// variable (the ticked options, the page) set to the value given.
        /// </summary>
        private static string Callback(Browser browser, string value)
        {
            // RightToLeft makes Match return the last such script on the page, which is the last
            // dynamic tag. The data group is the literal data string, and the url group is
            // everything after "/tag.ashx?" up to the closing quote.
            Match call = Regex.Match(browser.Page, @"var data = '(?<data>[^']*)';\s*var url = '/tag.ashx\?(?<url>.*)';", RegexOptions.RightToLeft);
            // Each "'+name+'" in the url, where the script inserts a variable, is replaced by the
            // value. For example, "tag=v&val='+opt.value+'" with "0100" becomes "tag=v&val=0100".
            // The data string is then appended after "&". The null argument sends no body.
            return browser.Send("tag.ashx?" + Regex.Replace(call.Groups["url"].Value, @"'\+[\w.]+\+'", value) + "&" + call.Groups["data"].Value, null);
        }

        /// <summary>
        /// Adds an item to a dictionary of the site (as the admin's dictionary editor does) and gives its id.
        /// </summary>
        private int Group(string type, string code)
        {
            // ParentId -1 makes the item a top-level entry of the dictionary named by type.
            site.Scalar("insert into meta_EnumItem (Code, ParentId, EnumType) values ('" + code + "', -1, '" + type + "')");
            // The newest row's id is taken as the new item's id. This holds only because tests of
            // the "Data" collection do not run in parallel.
            return Convert.ToInt32(site.Scalar("select max(Id) from meta_EnumItem"));
        }

        [Fact]
        public void VisitorVotesOnceInTheInstalledPollAndSeesTheResults()
        {
            // The vote channel's content template as the installer ships it (other tests write their own).
            Browser browser = site.Browser();
            // Reads the shipped template from the web project, four folders above the test's base
            // directory.
            string page = Template(browser, "vt_show.htm", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/templets/default/vt_show.htm")));
            Assert.Contains("<h1>您是如何知道本站的？</h1>", page);
            Assert.Contains("onclick=\"votev('opt')\"", page);
            // An empty value ticks no option, so every option shows 0%.
            Assert.Contains("<input type=\"checkbox\" name=\"opt\" />报纸杂志 0%", Callback(browser, ""));
            // "0100" ticks the second of four options. As the only vote so far, it gets 100% and
            // the others 0%.
            Assert.EndsWith("报纸杂志 100%</label></p><p><label><input type=\"checkbox\" name=\"opt\" />宣传手册 0%</label></p><p><label><input type=\"checkbox\" name=\"opt\" />朋友介绍 0%</label></p><p>1</p>", Callback(browser, "0100"));
            // A second vote from the same browser is refused. The reply is a script instruction,
            // not HTML.
            Assert.Equal("lormetia_fun:alert('tip:你已投过票！')", Callback(browser, "0100"));
            // Results are stored as one count per option, joined by "|".
            Assert.Equal("0|1|0|0", site.Scalar("select results from meta_vote"));
        }
    
        [Fact]
        public void AdvertsOfAGroupAreShownByTheAdvertTags()
        {
            // Three adverts in one group. The one with Enable 0 must not show in any tag.
            int banner = Group("adgroup", "banner");
            site.Scalar("insert into meta_ads (Name, GroupId, Content, NavigateUrl, Enable) values ('first', " + banner + ", '<b>Buy</b>', 'http://shop.example/', 1)");
            site.Scalar("insert into meta_ads (Name, GroupId, Content, NavigateUrl, Enable) values ('second', " + banner + ", 'Sell', '', 1)");
            site.Scalar("insert into meta_ads (Name, GroupId, Content, NavigateUrl, Enable) values ('off', " + banner + ", 'Off', '', 0)");
            Browser browser = site.Browser();
            // SAD shows a single advert's name, Adg lists the group's enabled adverts in the order
            // the desc flag gives, and AD only writes a script tag that loads tag.ashx.
            string page = Template(browser, "vt_show.htm", "[<plugin:SAD gname=\"banner\">{Name}</plugin:SAD>][<plugin:Adg gname=\"banner\" desc=\"false\">{Content};</plugin:Adg>]<plugin:AD gid=\"" + banner + "\"/>");
            Assert.Contains("[first][<b>Buy</b>;Sell;]", page);
            // The two spaces after "<script" match the rendered markup exactly.
            string script = Regex.Match(page, "<script  src='/(tag.ashx[^']*)'").Groups[1].Value;
            // The advert with a NavigateUrl is written wrapped in a link that opens in a new
            // window.
            Assert.Equal("document.write(\"<a href='http://shop.example/' target='_blank'><b>Buy</b></a>\")", browser.Send(script, null));
            // Double quotes in an advert are escaped in the script's string.
            int side = Group("adgroup", "side");
            site.Scalar("insert into meta_ads (Name, GroupId, Content, NavigateUrl, Enable) values ('quoted', " + side + ", '<i title=\"x\">Sale</i>', '', 1)");
            page = Template(browser, "vt_show.htm", "<plugin:AD gid=\"" + side + "\"/>");
            // The first advert of the new group has quotes in its content. The backslashes keep
            // them inside the document.write string.
            Assert.Equal("document.write(\"<i title=\\\"x\\\">Sale</i>\")", browser.Send(Regex.Match(page, "<script  src='/(tag.ashx[^']*)'").Groups[1].Value, null));
        }

        [Fact]
        public void VisitorAppliesForALinkAndTheEnabledLinksCountTheirReferrals()
        {
            int friends = Group("linkgroup", "friends");
            // An enabled link in the group, with no traffic yet.
            site.Scalar("insert into meta_links (Title, Url, GroupId, SortOrder, Traffic, Enable) values ('Partner', 'http://partner.example/', " + friends + ", 0, 0, 1)");
            Browser browser = site.Browser();
            // AddLink renders the application form, and Links and GroupLinks both list the group's
            // enabled links.
            string page = Template(browser, "vt_show.htm", "<plugin:AddLink gid=\"" + friends + "\">x</plugin:AddLink>[<plugin:Links gIds=\"" + friends + "\">{Title};</plugin:Links>][<plugin:GroupLinks><ItemFormat>{Title};</ItemFormat></plugin:GroupLinks>]");
            Assert.Contains("[Partner;][Partner;]", page);
            // The form's action is HTML-decoded because "&" is written as "&amp;" inside the
            // attribute.
            string form = HttpUtility.HtmlDecode(Regex.Match(page, "action='/(tag.ashx[^']*)'").Groups[1].Value);
            // A title without an address is rejected.
            Assert.Contains("alert('必须填写网站名称和地址!')", browser.Send(form, "title=Mine"));
            Assert.Contains("alert('提交成功！')", browser.Send(form, "title=Mine&url=http%3A%2F%2Fmine.example%2F&des=hello"));
            // An applied link is saved disabled, with SortOrder -2, so it stays out of the lists
            // until enabled. "||" concatenates the two values in the query.
            Assert.Equal("0|-2", site.Scalar("select cast(Enable as int) || '|' || SortOrder from meta_links where Title = 'Mine'"));

            // The page's last dynamic script sends the given address. An address on the partner's
            // site adds one to that link's Traffic.
            Callback(browser, "http://partner.example/page.html");
            Assert.Equal(1, Convert.ToInt32(site.Scalar("select Traffic from meta_links where Title = 'Partner'")));
        }

        [Fact]
        public void VisitorPostsToTheGuestbookAndTheMessageListsShowItOnceApproved()
        {
            // Two message groups, of which only board will allow posting.
            int board = Group("msggroup", "board"), closed = Group("msggroup", "closed");
            // As the admin lets visitors (the anonymous user, id 0, as a Member) post to "board" only.
            int type = Convert.ToInt32(site.Scalar("select ID from meta_EnumType where Code = 'msggroup'"));
            // Puts the anonymous user, id 0, into role 3.
            site.Scalar("insert into meta_usersinroles (userid, roleid) values (0, 3)");
            // The permission row's id is 20000 plus the msggroup dictionary's id. Its allow string
            // grants only board; the bars around the id are ignored, as in PermissionSet.
            site.Scalar("insert into meta_permissions (id, roleid, allowstring) values (" + (20000 + type) + ", 3, '|" + board + "|')");
            Browser browser = site.Browser();
            string page = Template(browser, "vt_show.htm", "<plugin:Msg gid=\"" + closed + "\">x</plugin:Msg><plugin:Msg gid=\"" + board + "\"><input type=\"file\" name=\"photo\" /></plugin:Msg>");
            // The forms come back in page order, so forms[0] belongs to the closed group.
            MatchCollection forms = Regex.Matches(page, "action='/(tag.ashx[^']*)'");
            Assert.Contains("alert('你所在的用户组没有权限发留言!')", browser.Send(forms[0].Groups[1].Value, "name=ann&subject=Hi&content=Hello"));
            // With a photo, saved under upload/ and linked from the message.
            browser.Url = forms[1].Groups[1].Value;
            // Fields beyond name, subject and content, here city and the photo, are kept in the
            // message's Fields.
            Assert.Contains("alert('提交成功，感谢你的参与！')", browser.Upload("photo", "p.png", new byte[] { 1, 2, 3 }, "name", "ann", "subject", "Hi", "content", "Hello there", "city", "Rome"));
            // The saved photo lies under upload/ in a folder of the current year and month, with a
            // numeric file name.
            string photo = Regex.Match(site.Scalar("select Fields from meta_messages").ToString(), "<a href='/(upload/" + DateTime.Now.ToString("yyyyMM") + "/\\d+\\.png)'").Groups[1].Value;
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(site.Site.Root, photo)));
            // A new message has State 0, awaiting approval.
            int id = Convert.ToInt32(site.Scalar("select Id from meta_messages where GroupId = " + board + " and State = 0"));

            // Approved (as the admin's message list does), it is listed and shown.
            site.Scalar("update meta_messages set Display = 1, State = 1");
            // MsgList and MMsgList render in the page. DMsgs, the last dynamic tag, is paged
            // through tag.ashx.
            page = Template(browser, "vt_show.htm", "[<plugin:MsgList gid=\"" + board + "\" pagesize=\"5\">{Subject}:{Content};</plugin:MsgList>][<plugin:MMsgList pagesize=\"5\"><ItemFormat>{Name};</ItemFormat></plugin:MMsgList>]<plugin:DMsgs ID=\"d\" gid=\"" + board + "\"><ItemFormat>{Content};</ItemFormat><Pager><Pages>[{PageIndex}]</Pages></Pager></plugin:DMsgs>");
            Assert.Contains("[Hi:Hello there;][ann;]", page);
            // The value "1" asks for the first page of DMsgs.
            Assert.Equal("Hello there;", Callback(browser, "1"));
            // A keyword (the page's q) finds the messages whose subject or content has it.
            browser.Url = "guestbook.html?q=there";
            Assert.Equal("Hello there;", Callback(browser, "1"));
            browser.Url = "guestbook.html?q=nothing";
            Assert.Equal("", Callback(browser, "1"));
            // MsgView takes the message id from the page's query string.
            Template(browser, "vt_show.htm", "<plugin:MsgView ID=\"m\">{Subject}:{Content}{FieldsHtml}</plugin:MsgView>");
            browser.Url = "guestbook.html?id=" + id;
            // FieldsHtml renders each extra field as a table row. The photo's link is HTML-encoded
            // inside its cell.
            Assert.Equal("Hi:Hello there<tr><th>city</th><td>Rome</td></tr><tr><th>photo</th><td>" + HttpUtility.HtmlEncode("<a href='/" + photo + "' target='_blank'>/" + photo + "</a>") + "</td></tr>", Callback(browser, ""));
        }

        [Fact]
        public void ImageTagsShowTheNewsChannelsImagesAndAttachmentsOnAPicturesPageAndThroughTagAshx()
        {
            // The welcome article (news, channel 1) with an image in its body and an attachment; a picture and a
            // classified of the channel.
            site.Scalar("insert into meta_attachments (FileName, FilePath, Description) values ('a.jpg', '/upload/a.jpg', 'Cover')");
            // The new attachment's id is stored in both the article and the picture below.
            object att = site.Scalar("select max(Id) from meta_attachments");
            // Article 1 is marked as having an image and gets the attachment.
            site.Scalar("update meta_article set Body = '<img src=\"/upload/a.jpg\" />', HasImage = 1, Attachfiles = '" + att + "' where Id = 1");
            // The user name holds double quotes, to be checked in a script string further on.
            site.Scalar("insert into meta_picture (ContentId, Subject, ChannelId, State, TotalView, Images, UserName) values (newid(), 'Album', 1, 2, 0, '" + att + "', 'Kim \"K\" Lee')");
            // The page address holds an apostrophe, doubled to escape it in SQL.
            site.Scalar("insert into meta_classified (ContentId, Subject, ChannelId, State, Body, PageUrl) values (newid(), 'Bike', 1, 2, '<img src=\"/upload/b.jpg\" />', 'http://example.com/bike''s.html')");
            Browser browser = site.Browser();
            // The page is the new picture's own view page, rendered with art_show.htm.
            string page = Template(browser, "art_show.htm", "[<plugin:Pic>{Subject}{TotalView,tag='js'}:<ImagePage>{Title}={ImageUrl};</ImagePage></plugin:Pic>][<plugin:AttArt cids=\"1\" pagesize=\"5\">{Subject};</plugin:AttArt>]"
                + "<plugin:AttImgs id=\"a\" cid=\"1\" /><plugin:ClsRotator id=\"c\" cids=\"1\" /><plugin:Carousel id=\"k\" cids=\"1\" /><plugin:DRotator id=\"d\" cids=\"1\" />"
                + "<plugin:DImgArt ID=\"i\" cids=\"1\" pagesize=\"5\"><ItemFormat>{Subject}={ImageUrl};</ItemFormat></plugin:DImgArt>", "view-1001-" + site.Scalar("select max(Id) from meta_picture") + ".aspx");
            // The picture's view count is read (and counted) through tag.ashx.
            Assert.Contains(":Cover=/upload/a.jpg;][欢迎使用UECMS;]", page);
            // With tag='js', TotalView is written as a script. The script returns the count before
            // this view (0), and the stored count becomes 1.
            Assert.Equal("document.write(\"0\")", browser.Send(Regex.Match(page, "\\[Album<script  src='/(tag.ashx[^']*)'").Groups[1].Value, null));
            Assert.Equal(1, Convert.ToInt32(site.Scalar("select TotalView from meta_picture")));
            // A value with quotes stays inside the script's string.
            Assert.Equal("document.write(\"Kim \\\"K\\\" Lee\")", site.AdminBrowser().Send(Regex.Match(page, "\\[Album<script  src='/(tag.ashx[^']*)'").Groups[1].Value.Replace("get=TotalView", "get=UserName"), null));
            // AttImgs adds each attachment by its description, with the image path not encoded.
            Assert.Contains("ro.add('Cover','/t.ashx?src=/upload/a.jpg&s=2&w=240&h=160','');", page);
            // ClsRotator encodes the classified's image path.
            Assert.Contains("imgc1.src='/t.ashx?src=%2fupload%2fb.jpg&s=2&w=240&h=160';imgc1.title='Bike';", page);
            // The classified's page address keeps its quote inside the script string.
            Assert.Contains("urlc1.src='http://example.com/bike\\u0027s.html';", page);
            // The rotator entry for the welcome article, whose link goes on under /news/.
            string rotated = "ro.add('欢迎使用UECMS','/t.ashx?src=%2fupload%2fa.jpg&s=2&w=240&h=160','/news/";
            Assert.Contains(rotated, page);
            // The script loaded from tag.ashx?tag=js holds the same rotator entries.
            Assert.Contains(rotated, browser.Send(Regex.Match(page, "<script  src='/(tag.ashx\\?tag=js[^']*)'").Groups[1].Value, null));
            // The value "1" asks for DImgArt's first page. There ImageUrl is URL-encoded.
            Assert.Equal("欢迎使用UECMS=%2fupload%2fa.jpg;", Callback(browser, "1"));
        }

        [Fact]
        public void VisitorSearchesAChannelsContentByKeyword()
        {
            Browser browser = site.Browser();
            // CSearch is the only dynamic tag, so Callback reaches it.
            Template(browser, "vt_show.htm", "<plugin:CSearch ID=\"s\" cid=\"1\" pagesize=\"5\"><ItemFormat>{Subject};</ItemFormat><Pager><Pages>[{PageIndex}]</Pages></Pager></plugin:CSearch>");
            // Here the value is a whole query pair. The keyword matches the welcome article's
            // subject.
            Assert.Equal("欢迎使用UECMS;", Callback(browser, "q=UECMS"));
            Assert.Equal("", Callback(browser, "q=nothing"));
        }
    }
}
