/*
 * Each test drives an installed site through an administrator browser and member browsers, then
 * reads the database through the shared fixture's Scalar to see what the pages stored. Channel
 * sets up the ground for most tests: it creates a channel with the editor, looks up its id, and
 * grants the channel's permissions before returning that id. Members come from site.Register, and
 * their postings go through the member editor (space-app-content.aspx), the post form tags, or the
 * member's content lists. The approval level given to Channel decides the State an item is saved
 * with, and several tests check that state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Members' own content from the member centre of an installed site (package user): channels an administrator
    /// opens to the Member role, the generic editor with the skins of web/member/controls/, the member's lists.
    /// </summary>
    [Collection("Data")]
    public class MemberContentTests : IClassFixture<InstalledSite>
    {
        /// <summary>
        /// Shared by every test class instance; registrations made by earlier tests stay in its
        /// database.
        /// </summary>
        private readonly InstalledSite site;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own signed-in
        /// administrator browser.
        /// </summary>
        private readonly Browser admin;

        /// <summary>
        /// Runs before each test, so the admin browser is ready for the Channel helper.
        /// </summary>
        public MemberContentTests(InstalledSite site)
        {
            this.site = site;
            admin = site.AdminBrowser();
        }

        /// <summary>A channel of the content type, with the approval level given, where the Member role may list, view and publish.</summary>
        private string Channel(string code, string type, string approval)
        {
            // The editor page is fetched first so Submit posts with that page's hidden fields.
            admin.Get("admin/channeleditor.aspx");
            admin.Submit("ChannelName", code, "ChannelCode", code, "ContentType", type, "Approval", approval, "ContentTemplate", "art_show.htm", "ok", "确定");
            // The id is looked up by code, so codes must differ between tests sharing the fixture.
            string cid = site.Scalar("select ChannelId from meta_channels where ChannelCode='" + code + "'").ToString();
            // The permissions page is parsed rather than posted blind, because the box names
            // depend on the rows it renders.
            string page = admin.Get("admin/channelpermissions.aspx?cid=" + cid);
            var form = new List<string>();
            // Group 1 is the box name, group 2 the row digit, group 3 the checked marker and group
            // 4 the box value; already checked boxes are re-posted so they stay set, and in row
            // ctl02 the boxes whose value occurs in "013" are added.
            foreach (Match box in Regex.Matches(page, "name=\"(permissions\\$skin\\$list\\$ctl0(\\d)\\$permset\\$\\d)\"( checked=\"checked\")? value=\"(\\d+)\""))
                if (box.Groups[3].Success || box.Groups[2].Value == "2" && "013".Contains(box.Groups[4].Value))
                    form.AddRange(new[] { box.Groups[1].Value, box.Groups[4].Value });
            // The OK button's name and caption must be in the post for the page to save.
            form.AddRange(new[] { "ok", "确定" });
            admin.Submit(form.ToArray());
            // Returned as text because callers splice it into URLs and form values.
            return cid;
        }

        [Fact]
        public void MemberPublishesAnArticleThatWaitsInTheAdministratorsApprovalInbox()
        {
            admin.Get("admin/appflowedit.aspx");
            // Builds an approval flow named Check with system role 1, then saves it; its Id is the
            // approval level given to the channel below.
            admin.Submit("name", "Check", "sysroles", "1", "add", "&gt;");
            admin.Submit("ok", "确定");
            string cid = Channel("posts", "1000", site.Scalar("select Id from meta_appflow where Name='Check'").ToString());

            Browser ann = site.Register("ann");
            ann.Get("space-app-post.aspx?t=1000&p=3");
            Assert.Contains("<option value=\"" + cid + "\">posts</option>", ann.Page);
            // Channel 1 was not opened to members, so it must not appear in the selector.
            Assert.DoesNotContain("<option value=\"1\">", ann.Page);
            Assert.Contains("/space-app-content.aspx?cid=" + cid, ann.Submit("selector", cid, "ok", "ok"));

            // The ret parameter is the URL-encoded /member/mycons.aspx?t=1000 that the editor
            // redirects to after saving.
            ann.Get("space-app-content.aspx?cid=" + cid + "&ret=%2fmember%2fmycons.aspx%3ft%3d1000");
            ann.Submit("Subject", "My first post", "Body", "hello", "ok", "ok");
            Assert.Equal("/member/mycons.aspx?t=1000", ann.Location);
            // State 1 is the waiting state given by a channel with an approval flow; the channels
            // with level -1 below give 2.
            Assert.Equal(1, Convert.ToInt32(site.Scalar("select State from meta_article where Subject='My first post'")));
            Assert.Equal(site.Scalar("select UserId from meta_users where UserName='ann'"), site.Scalar("select UserId from meta_article where Subject='My first post'"));
            Assert.Contains("My first post", ann.Get("member/mycons.aspx?t=1000&c=" + cid + "&s=1"));
            // A search keeps to the channel shown.
            ann.Submit("txtKey", "first post", "btSearch", "search");
            // The search keeps c and s from the current list and adds w, with the space encoded as
            // +.
            Assert.Equal("/member/mycons.aspx?t=1000&c=" + cid + "&s=1&w=first+post", ann.Location);
            ann.Get(ann.Location);
            // An item waiting for approval is deleted only with the channel's delete permission, which members lack here.
            Assert.Contains("you do not have permission to operate:posts:My first post", ann.Submit("gridView$ctl02$check", "on", "btDelete", "delete"));
            Assert.Equal(1, Convert.ToInt32(site.Scalar("select count(*) from meta_article where Subject='My first post'")));

            // The waiting item shows up in the administrator's inbox count.
            Assert.Contains(">Wait approve[1]</a>", admin.Get("admin/main.aspx"));
        }

        [Fact]
        public void MyContentsTabsAndTheMemberListNameApprovalStatesByTheResourceFile()
        {
            Browser gil = site.Register("gil");
            // The tab names come from the resource file, not from the enum member names.
            Assert.Contains("<li class='menuon'><a href='javascript:void(0)'>等待审核</a></li>", gil.Get("member/mycons.aspx?t=1000&s=1"));
            Assert.Contains(">草稿</a></li>", gil.Page);
            // The member's state, Allow, is named by a synonym of the enum; its text goes by value.
            Assert.Matches(">gil</th>.*>通过</th>", admin.Get("admin/memberlist.aspx?t=1"));
        }

        [Fact]
        public void MembersPostOnlyInChannelsOpenToThemAndReadTheCommentsOnTheirOwnItemsAlone()
        {
            // Approval -1 means no approval, so posts are stored with State 2 at once.
            string cid = Channel("open", "1000", "-1");
            Browser cat = site.Register("cat");
            Assert.Contains("you do not have permission to operate", cat.Get("space-app-content.aspx?cid=1"));
            // The refused page must not have saved anything in channel 1.
            Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from meta_article where ChannelId=1 and UserName='cat'")));

            // In a channel without approval the item is published at once; the administrator comments on its page.
            cat.Get("space-app-content.aspx?cid=" + cid);
            cat.Submit("Subject", "Open post", "Body", "hello", "ok", "ok");
            Assert.Equal(2, Convert.ToInt32(site.Scalar("select State from meta_article where Subject='Open post'")));
            string id = site.Scalar("select Id from meta_article where Subject='Open post'").ToString();
            // The comment form's action is HTML-encoded in the page and is decoded before posting;
            // the regex leaves out the leading slash.
            string action = System.Web.HttpUtility.HtmlDecode(Regex.Match(admin.Get("view-1000-" + id + ".aspx"), "action='/([^']+)'").Groups[1].Value);
            admin.Send(action, "content=Well+said");

            string comments = "space-app-comments.aspx?t=art&gid=" + site.Scalar("select ContentId from meta_article where Id=" + id);
            Assert.Contains("<td>Well said</td>", cat.Get(comments));
            // Another member opening the same comments page gets the not-found message instead of
            // the comments.
            Assert.Contains("你访问的信不存在", site.Register("dan").Get(comments));
        }

        [Fact]
        public void PostFormTagsKeepTheStateTheChannelGivesWhenTheFormHasAStateFieldOfItsOwn()
        {
            // Approval level 0 is used here; the checks below expect State 2 from it.
            string cid = Channel("forms", "1000", "0"), asks = Channel("askforms", "1004", "0");
            Browser hal = site.Register("hal");
            // The forms carry a field of their own, an address's state, named like the content's approval state.
            Func<Type, string, string> post = (tag, form) => hal.Send("tag.ashx?key=" + Meta.Generating.Tags.DynamicCreater.DESEncode(tag.AssemblyQualifiedName), form);
            Assert.Contains("提交成功", post(typeof(Meta.Contents.Tags.Post), "cid=" + cid + "&Subject=Form post&State=Ohio"));
            // The posted State=Ohio must not overwrite the approval state, which stays 2.
            Assert.Equal(2, Convert.ToInt32(site.Scalar("select State from meta_article where Subject='Form post' and UserName='hal'")));
            Assert.Contains("提交成功", post(typeof(Meta.Contents.Tags.AttPost), "cid=" + asks + "&oid=" + Guid.NewGuid() + "&Subject=Form ask&State=Ohio"));
            // AttPost also needs an oid, here a fresh Guid.
            Assert.Equal(2, Convert.ToInt32(site.Scalar("select State from meta_ask where Subject='Form ask' and UserName='hal'")));
        }

        [Fact]
        public void MemberPublishesACouponAndAnEventThroughTheSameEditor()
        {
            string coupons = Channel("coupons", "1009", "-1"), events = Channel("events", "1008", "-1");
            Browser eve = site.Register("eve");
            eve.Get("space-app-content.aspx?cid=" + coupons);
            eve.Submit("Subject", "Spring sale", "Discount", "20%", "Exptime", "2030-06-30", "Body", "one per member", "ok", "ok");
            // The State=2 filter confirms the coupon was published without approval.
            Assert.Equal("20%", site.Scalar("select Discount from meta_coupon where Subject='Spring sale' and UserName='eve' and State=2"));
            // The posted date string is read back as a DateTime.
            Assert.Equal(new DateTime(2030, 6, 30), site.Scalar("select Exptime from meta_coupon where Subject='Spring sale'"));
            Assert.Contains("Spring sale", eve.Get("member/mycons.aspx?t=1009&s=2"));

            eve.Get("space-app-content.aspx?cid=" + events);
            eve.Submit("Subject", "Picnic", "Address", "Park", "Regsdate", "2030-05-01", "Actdate", "2030-05-02", "Actedate", "2030-05-03", "ok", "ok");
            Assert.Equal("Park", site.Scalar("select Address from meta_activity where Subject='Picnic' and UserName='eve' and State=2"));
            // Actdate, the middle of the three dates, is the one checked.
            Assert.Equal(new DateTime(2030, 5, 2), site.Scalar("select Actdate from meta_activity where Subject='Picnic'"));
        }

        [Fact]
        public void EditorsFillTheFormOfEachContentTypeAndAMemberOpensAShop()
        {
            // Type, table, a column and the value it should hold, then the fields of web/admin/skins/plugin/{type}.ascx.
            var forms = new[] {
                new[] { "1005", "vote", "Options", "Pizza|Sushi", "Subject", "Lunch?", "Options", "Pizza\r\nSushi", "Mode", "1", "EndDate", "2030-01-02" },
                new[] { "1001", "picture", "Images", "7,8", "Subject", "Gallery", "TitleImage", "7", "Images", "7,8" },
                new[] { "1002", "product", "Unit", "pc", "Subject", "Phone", "Price", "199.5", "Unit", "pc", "Body", "new" },
                new[] { "1003", "classified", "Tel", "555", "Subject", "Room to let", "Name", "Ann", "Tel", "555", "ValidityDate", "2030-03-04" },
                new[] { "1004", "ask", "Body", "because", "Subject", "Why?", "Reward", "5", "Body", "because" },
                new[] { "1011", "brand", "HomePage", "http://acme.example/", "Subject", "Acme", "HomePage", "http://acme.example/", "Logofile", "acme.gif" },
                new[] { "1010", "good", "Code || '|' || BrandId || '|' || Price", "R-1|1|9.5", "Subject", "Rocket", "Code", "R-1", "Price", "9.5", "BrandId", "1", "ExpiryDate", "2030-05-06" } };
            foreach (string[] f in forms)
            {
                // Each type gets its own channel coded from its table name, for example "votes"
                // for vote.
                admin.Get("admin/contentedit.aspx?cid=" + Channel(f[1] + "s", f[0], "-1"));
                var form = new List<string>(f);
                // Drops type, table, column and expected value; for the vote row the form starts
                // at Subject, Lunch?, so f[5] is always the subject.
                form.RemoveRange(0, 4);
                form.AddRange(new[] { "ok", "发布" });
                admin.Submit(form.ToArray());
                // For vote this runs select Options from meta_vote where Subject='Lunch?' and
                // expects Pizza|Sushi, the posted lines joined by |.
                Assert.Equal(f[3], site.Scalar("select " + f[2] + " from meta_" + f[1] + " where Subject='" + f[5] + "'"));
            }

            // A member opens a shop through the member editor (web/member/controls/shop.ascx), then finds it among his shops.
            string shops = Channel("shops", "1007", "-1");
            // A fresh registration, so this test does not rely on one made by another test.
            Browser fay = site.Register("fay");
            fay.Get("space-app-content.aspx?cid=" + shops);
            fay.Submit("Subject", "Fay Shop", "Address", "1 High St", "Tel", "555-1", "Hours", "9-5", "ok", "ok");
            // The shop is saved under the member's name with State 2, since its channel has no
            // approval.
            Assert.Equal("1 High St", site.Scalar("select Address from meta_shop where Subject='Fay Shop' and UserName='fay' and State=2"));
            // The member's shop list shows the new shop.
            Assert.Contains("Fay Shop", fay.Get("space-app-shops.aspx"));
        }
    }
}
