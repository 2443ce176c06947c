/*
 * Exercises the member centre of an installed site end to end through Browser sessions. It covers
 * registration and login, password reset, email and mobile binding, profile and avatar, friends
 * and messages, space feedback, favourites, online tracking, content wrap boxes and article
 * statistics. Mails decodes the messages the site drops into logs/mail, so tests can follow mailed
 * links. TagCall rebuilds the tag.ashx request that a template script would send, which drives
 * script-only features without a JavaScript engine. Some tests write small .aspx pages into the
 * site root to reach controls and APIs directly, and data are seeded and checked through
 * site.Scalar.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The member centre of an installed site (package user), used by members through its pages and template tags.
    /// </summary>
    [Collection("Data")]
    public class MemberSiteTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public MemberSiteTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>The bodies of the mails to a member, as delivered to the pickup folder that web.config names.</summary>
        private string[] Mails(string name)
        {
            // Each pickup file is one raw message, and only those addressed to name@ are kept. The
            // body is the text between the first and second blank line, decoded from base64 as
            // UTF-8, which assumes a single-part base64 body.
            return Directory.GetFiles(Path.Combine(site.Site.Root, "logs/mail")).Select(File.ReadAllText).Where(m => m.Contains("To: " + name + "@"))
                .Select(m => Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Split(m, "\r?\n\r?\n")[1]))).ToArray();
        }

        /// <summary>
        /// What the script of a tag on the page shown sends to tag.ashx when its function is called with the given
        /// (URL-encoded) values, with the page as referrer.
        /// </summary>
        private static string TagCall(Browser b, string function, params string[] values)
        {
            // The pattern expects the generated shape function f(a,b){ var data; data=...; var
            // url='/...'. Group 1 is the parameter list, group 2 the expression assigned to data
            // and group 3 the URL prefix.
            Match m = Regex.Match(b.Page, "function " + function + "\\(([^)]*)\\)\\{\\s*var data;\\s*data\\+?=(.*?);\\s*var url='/([^']*)'");
            string[] names = m.Groups[1].Value.Split(',');
            // Each +-separated piece is either a quoted literal, kept without its quotes, or a
            // parameter name, replaced by the value at that name's position. For example, f(id,t)
            // with data='&id='+id+'&t='+t and values "5","art" gives &id=5&t=art. A piece matching
            // neither makes IndexOf return -1 and the lookup throw.
            string data = string.Concat(m.Groups[2].Value.Split('+').Select(p => p.Trim()).Select(p => p.StartsWith("'") ? p.Trim('\'') : values[Array.IndexOf(names, p)]));
            // The Referer stays set on the browser for its later requests as well.
            b.Referer = "http://localhost/" + b.Url;
            return b.Send(m.Groups[3].Value + data, null);
        }

        [Fact]
        public void MembersRegisterLogOutAndLogInAgainWhileTakenNamesAndWrongPasswordsAreRefused()
        {
            Browser ann = site.Register("ann");
            // A successful registration answers with a script redirect to the profile page and
            // sends a welcome mail.
            Assert.Contains("window.location.href='/space-pro-profile.aspx'", ann.Page);
            Assert.Contains(Mails("ann"), m => m.StartsWith("ann，您好！"));
            Assert.Contains("has been registered", site.Register("ann").Page);
            Browser form = site.Browser();
            form.Get("member/register.aspx");
            // The register page's name check reports a taken name as 0|1 and a free one as 0|.
            Assert.Equal(new[] { "0|1", "0|" }, form.Callbacks("ann", "nobody"));

            // The member centre: the menus of userapp.config; anonymous visitors are sent to the login page.
            ann.Get("member/default.aspx");
            Assert.Contains("href='/space-pro-friends.aspx'>", ann.Page);
            // The logo src is relative to member/, so the part after ../ must exist under the site
            // root.
            Assert.True(File.Exists(Path.Combine(site.Site.Root, Regex.Match(ann.Page, "id=\"logo\" src=\"../([^\"]+)\"").Groups[1].Value)));
            // A postback of menu item 0 leads back to the centre.
            ann.Post("__EVENTTARGET", "menu", "__EVENTARGUMENT", "0");
            Assert.Equal("/member/default.aspx", ann.Location);
            ann.Get("logout.aspx");
            ann.Get("member/default.aspx");
            Assert.Equal("/login.aspx", ann.Location);

            Assert.Contains("Username or password wrong", site.LogIn(ann, "ann", "wrong"));
            // Passing "0" as the fourth argument gives a wrong security code while the password is
            // right.
            Assert.Contains("Securitycode error", site.LogIn(ann, "ann", "pass1234", "0"));
            Assert.Contains("window.location.href='/member/'", site.LogIn(ann, "ann", "pass1234"));
            ann.Get("member/default.aspx");
            Assert.Null(ann.Location);

            // The login box of a space page (mb:Login) posts to tag.ashx.
            Browser visitor = site.Browser();
            // view-user-{id}x0.aspx is the member's space page, which carries the login box.
            visitor.Get("view-user-" + site.UserId("ann") + "x0.aspx");
            visitor.Referer = "http://localhost/" + visitor.Url;
            string login = Regex.Match(visitor.Page, "action='/(tag.ashx[^']*)'").Groups[1].Value;
            Assert.Contains("登录失败", visitor.Send(login, "username=ann&password=wrong"));
            // Even on failure the answer links to a relative login target. An absolute external
            // target is not echoed.
            Assert.Contains("href='/member/ '", visitor.Send(login, "username=ann&password=wrong&login=/member/"));
            Assert.DoesNotContain("example.com", visitor.Send(login, "username=ann&password=wrong&login=http://example.com/"));
            // .MONOAUTH is the authentication cookie; here it appears only after the right
            // password is sent.
            Assert.Null(visitor.Cookie(".MONOAUTH"));
            visitor.Send(login, "username=ann&password=pass1234");
            Assert.NotNull(visitor.Cookie(".MONOAUTH"));
        }

        [Fact]
        public void AForgottenPasswordIsResetThroughTheMailedLink()
        {
            site.Register("bea");
            Browser b = site.Browser();
            b.Get("member/getpassword.aspx");
            // The address must match the account's mail, so another address is refused.
            Assert.Contains("输入的邮箱不正确", b.Submit("txtUsername", "bea", "txtEmial", "other@example.com", "btEmail", "send"));
            b.Submit("txtUsername", "bea", "txtEmial", "bea@example.com", "btEmail", "send");
            // Only one mail holds rspw.aspx; its link carries the verifystr token that opens the
            // reset form.
            b.Get(Regex.Match(Mails("bea").Single(m => m.Contains("rspw.aspx")), @"member/rspw\.aspx\?verifystr=[\w-]+").Value);
            // A new password that differs from its repetition is refused; the matching pair
            // succeeds and is proven by logging in with it.
            Assert.DoesNotContain("Set Passowrd Success", b.Submit("txtUser", "bea", "txtNew", "newpass1", "txtRnew", "newpass2", "btOk", "ok"));
            Assert.Contains("Set Passowrd Success", b.Submit("txtUser", "bea", "txtNew", "newpass1", "txtRnew", "newpass1", "btOk", "ok"));
            Assert.Contains("window.location.href=", site.LogIn(b, "bea", "newpass1"));
        }

        [Fact]
        public void AMemberChangesTheEmailBindsAMobileBySmsCodeAndSendsItATextMessage()
        {
            Browser cal = site.Register("cal");
            cal.Get("member/changeemail.aspx");
            Assert.Contains("密码不正确", cal.Submit("password", "wrong", "next", "next"));
            // Changing the email takes two steps: the right password opens the form that takes the
            // new address.
            cal.Submit("password", "pass1234", "next", "next");
            Assert.Contains("设置成功", cal.Submit("temail", "cal2@example.com", "next", "next"));
            Assert.Equal("cal2@example.com", site.Scalar("select Email from meta_users where UserName='cal'"));

            string sms = Path.Combine(site.Site.Root, "logs/sms.txt");
            cal.Get("member/binding.aspx");
            // A malformed number is refused before any text is sent.
            Assert.Contains("输入的手机号码不正确", cal.Submit("mob", "12345", "send", "send"));
            cal.Submit("mob", "13800000002", "send", "send");
            // Each line of logs/sms.txt is tab-separated, with the number in field 1 and the text,
            // here the code, in field 2. The last line is the one just sent.
            string[] text = File.ReadAllLines(sms).Last().Split('\t');
            Assert.Equal("13800000002", text[1]);
            // Entering that code binds the number, which the page then shows in the mym span.
            Assert.Contains("<span id=\"mym\">13800000002</span>", cal.Submit("code", text[2], "ok", "ok"));

            cal.Get("view-user-" + site.UserId("cal") + "x0.aspx");
            // The space page's sendsm script answers with a call to sent(), and the text goes to
            // the bound number.
            Assert.Equal("lormetia_fun:sent()", TagCall(cal, "sendsm", "hello"));
            Assert.EndsWith("13800000002\thello", File.ReadAllLines(sms).Last());
        }

        [Fact]
        public void AMemberEditsTheProfileAndAvatarThatTheSpaceAndTheDirectoryShow()
        {
            Browser dan = site.Register("dan");
            dan.Get("space-pro-profile.aspx");
            Assert.Contains("设置成功", dan.Submit("Name", "Dan D", "profile", "about dan", "ok", "save"));
            Assert.Contains("about dan", dan.Get());

            // The avatar: an image uploaded, then cropped to the area dragged on it.
            byte[] png;
            // A blank 60×40 PNG is built in memory, so the crop below fits inside it.
            using (Bitmap image = new Bitmap(60, 40))
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            dan.Get("space-pro-avatar.aspx");
            // The upload is stored as member/faces/{user id}.png and shown at once.
            Assert.Contains("src=\"/member/faces/" + site.UserId("dan") + ".png\"", dan.Upload("fileUpload", "me.png", png, "upload", "upload"));
            // avatar carries the dragged area, offset 10,5 and size 20,30. The saved face takes
            // that size, as the check below reads back.
            dan.Submit("avatar", "10,5,20,30");
            using (Bitmap face = new Bitmap(Path.Combine(site.Site.Root, "member/faces/" + site.UserId("dan") + ".png")))
                Assert.Equal(new Size(20, 30), face.Size);

            // An anonymous browser sees the saved name and profile on the member's space.
            string space = site.Browser().Get("view-user-" + site.UserId("dan") + "x0.aspx");
            Assert.Contains("<h1>Dan D</h1>", space);
            Assert.Contains("<p>about dan</p>", space);
            Assert.Contains("<a href=\"view-user-" + site.UserId("dan") + "x0.aspx\">dan</a>", dan.Get("space-pro-users.aspx"));

            // The member search of the member centre (template member/main.htm): members of type 1 by name.
            Match search = Regex.Match(dan.Get("member/default.aspx"), "var data = '([^']*)';\\s*var url = '/tag.ashx\\?p='\\+p\\+'(&s=\\d+&)'\\+document.getElementById\\('mq'\\).value\\+'(&key=[^']*)'");
            dan.Referer = "http://localhost/member/default.aspx";
            // The field value t=1&q=Dan asks for type-1 members matching Dan, answered as a link
            // to the member's space.
            Assert.Equal("<p><a href=\"/space/" + site.UserId("dan") + "/\">Dan D</a></p>", dan.Send("tag.ashx?p=1" + search.Groups[2].Value + "t=1&q=Dan" + search.Groups[3].Value + "&" + search.Groups[1].Value, null));
        }

        [Fact]
        public void MembersBecomeFriendsAndReadTheMessagesSentToThem()
        {
            Browser eve = site.Register("eve"), fin = site.Register("fin");
            eve.Get("member/addfriend.aspx?uid=" + site.UserId("fin"));
            // optNew creates the group pals and adds the friend, then closes the popup. optOld for
            // the same member is refused as already a friend.
            Assert.Contains("hidePopWin", eve.Submit("opt", "optNew", "txtGroup", "pals", "ok", "ok"));
            Assert.Contains("This user is your friend", eve.Submit("opt", "optOld", "ok", "ok"));
            eve.Get("space-pro-friends.aspx");
            Assert.Contains("<p>fin <a href=\"javascript:_delf(" + site.UserId("fin") + ")\">", eve.Page);
            Assert.Contains(">pals</option>", eve.Page);
            eve.Get("member/friendgroup.aspx?uid=" + site.UserId("fin"));
            eve.Submit("opt", "optNew", "txtGroup", "work", "ok", "ok");
            // Moving the friend into a new group, work, leaves that group selected when the page
            // is opened again.
            Assert.Contains("<option selected=\"selected\" value=\"" + site.Scalar("select GroupId from meta_groups where Name='work'") + "\">work</option>", eve.Get("member/friendgroup.aspx?uid=" + site.UserId("fin")));

            eve.Get("member/sendpm.aspx?uid=" + site.UserId("fin"));
            Assert.Contains("发送成功", eve.Submit("txtTitle", "hi fin", "txtBody", "hello from eve", "ok", "send"));
            Assert.Contains("用户不存在", eve.Submit("txtUser", "nobody", "txtTitle", "x", "txtBody", "x", "ok", "send"));
            string id = site.Scalar("select Id from meta_pm where Subject='hi fin'").ToString();
            Assert.Contains("<p id=\"p" + id + "\">eve: <a href=\"javascript:fun(" + id + ",0,'False')\">hi fin</a> <span id=\"s" + id + "\" style=\"display:none\">hello from eve</span> <a href=\"javascript:fun(" + id + ",1,'False')\">",
                fin.Get("space-pro-pm.aspx"));
            // The centre's unread count (mb:Pm in member/main.htm), before and after the message is read.
            string unread = Regex.Match(fin.Get("member/default.aspx"), "src='/(tag.ashx\\?tag=js[^']*)'").Groups[1].Value;
            fin.Referer = "http://localhost/member/default.aspx";
            Assert.Equal("document.write('1 new messages');", fin.Send(unread, null));
            fin.Get("space-pro-pm.aspx");
            // The callback argument is id-flag-isRead. Flag 0 opens the message and marks it read,
            // emptying the counter; flag 1 deletes it.
            fin.Callbacks(id + "-0-false");
            Assert.True(Convert.ToBoolean(site.Scalar("select IsRead from meta_pm where Id=" + id)));
            Assert.Equal("document.write('');", fin.Send(unread, null));
            fin.Callbacks(id + "-1-True");
            Assert.Null(site.Scalar("select Id from meta_pm where Id=" + id));
        }

        [Fact]
        public void VisitorsLeaveMessagesReviewsAndVotesOnASpaceAndItsOwnerReplies()
        {
            Browser gil = site.Register("gil"), hana = site.Register("hana");
            string space = "view-user-" + site.UserId("gil") + "x0.aspx?u=" + site.UserId("gil");
            hana.Get(space);
            hana.Referer = "http://localhost/" + space;
            // The page's first form action is skipped; the next two are the message board form and
            // the review form.
            string[] forms = Regex.Matches(hana.Page, "action='/([^']*)'").Cast<Match>().Select(m => m.Groups[1].Value).Skip(1).ToArray();
            Assert.Contains("提交成功", hana.Send(forms[0], "content=nice+space"));
            Assert.Contains("提交成功", hana.Send(forms[1], "userid=" + site.UserId("gil") + "&grade=5&body=good+member"));
            // A second vote from the same member on the same space is refused.
            Assert.Contains("已提交", TagCall(hana, "poll", "1"));
            Assert.Contains("你已投过票", TagCall(hana, "poll", "1"));

            Assert.Contains("hana: good member", gil.Get("space-pro-acts.aspx"));
            string board = site.Scalar("select Id from meta_board where Body='nice space'").ToString();
            Assert.Contains("<p>hana: nice space / ", gil.Get("space-pro-board.aspx"));
            // The reply form is disabled for the visitor and opens only for the space owner.
            Assert.Contains("disabled", hana.Get("member/boardreply.aspx?id=" + board));
            gil.Get("member/boardreply.aspx?id=" + board);
            gil.Submit("txtBody", "thanks", "btOk", "ok");
            Assert.Contains("<p>hana: nice space / thanks <a href=\"boardreply.aspx?id=" + board + "\">reply</a> <a href=\"javascript:_del(" + board + ")\">", gil.Get("space-pro-board.aspx"));
            // The board page's callback with the message id deletes it.
            gil.Callbacks(board);
            Assert.Null(site.Scalar("select Id from meta_board where Id=" + board));
        }

        [Fact]
        public void MembersKeepAndRemoveFavourites()
        {
            Browser ida = site.Register("ida");
            ida.Get("view-1000-1.aspx");
            string id = site.Scalar("select ContentId from meta_article where Id=1").ToString();
            Browser visitor = site.Browser();
            visitor.Get("view-1000-1.aspx");
            // addfav takes the content id and the type art; an anonymous visitor is told to log
            // in.
            Assert.Contains("登录用户才能执行此操作", TagCall(visitor, "addfav", id, "art"));
            Assert.Contains("操作成功", TagCall(ida, "addfav", id, "art"));
            Assert.Contains("target=\"_blank\">欢迎使用UECMS</a>", ida.Get("space-pro-fav.aspx"));
            // The op command on row 0 removes the favourite, so the returned page no longer lists
            // it.
            Assert.DoesNotContain("欢迎使用UECMS", ida.Submit("__EVENTTARGET", "gridView", "__EVENTARGUMENT", "op$0"));
        }

        [Fact]
        public void MemberPagesReportTheirVisitorsToTheOnlineList()
        {
            Browser joe = site.Register("joe");
            joe.Get("member/default.aspx");
            // Exactly one of the page's WebResource.axd scripts contains track.ashx; Single throws
            // if none or several do.
            string script = Regex.Matches(joe.Page, "src=\"/(WebResource\\.axd[^\"]*)\"").Cast<Match>().Select(m => joe.Send(m.Groups[1].Value.Replace("&amp;", "&"), null)).Single(s => s.Contains("track.ashx?url="));
            // The tracking request is sent by hand with the URL, title and empty referrer, and it
            // sets the anonymous-visitor cookie.
            joe.Send("track.ashx?url=http%3A%2F%2Flocalhost%2Fmember%2F&tit=centre&ref=", null);
            Assert.NotNull(joe.Cookie("META_ANONYMOUSUSER"));
            // The browser here sends no User-Agent; the visit is listed all the same.
            joe.Get("admin/login.aspx");
            // The same browser logs in as administrator to read the online list, which shows the
            // member's visit.
            joe.Submit("username", InstalledSite.Admin, "password", InstalledSite.AdminPassword, "authcode", site.Authcode(joe), "blogin", "登录");
            Assert.Contains("<p>joe ", joe.Get("admin/onlines.aspx"));
        }

        [Fact]
        public void AContentWrapBoxShowsItsContentToTheGroupsListed()
        {
            Browser hal = site.Register("hal");
            site.Scalar("insert into meta_article (ContentId, UserId, Subject, Dateline, SortOrder, State, ChannelId) values (newid(), 1, 'Boxed news', getdate(), 0, 2, 1)");
            object id = site.Scalar("select max(Id) from meta_article"), group = site.Scalar("select GroupId from meta_users where UserName='hal'");
            // Each page is named by the length of its group list. The member's group plus 99
            // gives, for example, wrap4.aspx for "3,99", while "99" alone gives wrap2.aspx, the
            // page the member may not see.
            foreach (string groups in new[] { group + ",99", "99" })
                File.WriteAllText(Path.Combine(site.Site.Root, "wrap" + groups.Length + ".aspx"), "<%@ Page Language=\"C#\" %><%@ Register TagPrefix=\"mm\" Namespace=\"Meta.Member.Controls\" Assembly=\"Meta.Member\" %>"
                    + "<mm:ContentWrapBox runat=\"server\" ContentType=\"art\" ContentId=\"" + id + "\" GroupIds=\"" + groups + "\"></mm:ContentWrapBox>");
            Assert.Contains("Boxed news", hal.Get("wrap" + (group + ",99").Length + ".aspx"));
            Assert.DoesNotContain("Boxed news", hal.Get("wrap2.aspx"));
        }

        [Fact]
        public void AMembersArticleStatisticsKeepToTheChannelAsked()
        {
            object other = site.Scalar("select max(ChannelId) from meta_channels");
            // All three articles belong to user 9000: one in channel 1 and two in the highest
            // channel id.
            foreach (object cid in new[] { 1, other, other })
                site.Scalar("insert into meta_article (ContentId, UserId, Subject, Dateline, SortOrder, State, ChannelId) values (newid(), 9000, 'in " + cid + "', getdate(), 0, 2, " + cid + ")");
            // Sta: the member's articles in the channel given; with no channel, in all.
            File.WriteAllText(Path.Combine(site.Site.Root, "sta.aspx"), "<%@ Page Language=\"C#\" %><% var t = new Meta.Member.UserProfile { UserId = 9000 }.Sta(Request[\"c\"], \"art\"); %><%= t.Count %>:<%= t.Last.Subject %>");
            Browser b = site.Browser();
            // The highest channel holds two of the articles, channel 1 one, and with no c all
            // three are counted.
            Assert.Equal("2:in " + other, b.Get("sta.aspx?c=" + other));
            Assert.Equal("1:in 1", b.Get("sta.aspx?c=1"));
            Assert.StartsWith("3:", b.Get("sta.aspx"));
        }
    }
}
