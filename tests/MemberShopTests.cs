using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Shops that members run in admin mode, and the order requests sent from content pages (installed site, package user).
    /// </summary>
    [Collection("Data")]
    public class MemberShopTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public MemberShopTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>Picks a shop on the switcher page (a postback of mm:Shops) and returns where it leads.</summary>
        private static string Enter(Browser b, object shop)
        {
            b.Get("space-app-shops.aspx");
            b.Post("__EVENTTARGET", "shops", "__EVENTARGUMENT", shop.ToString());
            return b.Location;
        }

        [Fact]
        public void AShopOwnerAndADelegateRunTheShopWhileOtherMembersCantEnterIt()
        {
            Browser sue = site.Register("sue"), tom = site.Register("tom"), eve = site.Register("eve");
            Guid content = Guid.NewGuid();
            site.Scalar("insert into meta_shop (ContentId, UserId, UserName, Subject, State, ChannelId, Tel) values ('" + content + "', " + site.UserId("sue") + ", 'sue', 'Sue Shop', 2, -1, '555-1')");
            object shop = site.Scalar("select Id from meta_shop where Subject='Sue Shop'");
            site.Scalar("insert into meta_comments (ContentId, ParentId, State, UserName, Content, ContentType) values ('" + content + "', 0, 1, 'ann', 'nice shop', 'shop')");
            object comment = site.Scalar("select Id from meta_comments where Content like 'nice shop'");

            Assert.Contains("Sue Shop", sue.Get("space-app-shops.aspx"));
            Assert.Equal("/space-app-shop.aspx", Enter(sue, shop));
            string page = sue.Get("space-app-shop.aspx");
            Assert.Contains("<h1>Sue Shop</h1><p> 555-1</p>", page);
            Assert.Contains("ann: nice shop", page);

            // A request sent from the shop's page is the shop's: its owner handles it in admin mode.
            Browser visitor = site.Browser();
            visitor.Referer = "http://localhost/shop.html";
            visitor.Send("tag.ashx?key=" + Meta.Generating.Tags.DynamicCreater.DESEncode(typeof(Meta.Member.Tags.IttPost).AssemblyQualifiedName), "type=shop&cid=" + content + "&uid=" + site.UserId("sue") + "&Consignee=Zed");
            Assert.Contains("1个订单未处理", sue.Get("space-app-intent.aspx"));
            Assert.Contains("Zed", sue.Get("space-app-iview.aspx?id=" + site.Scalar("select Id from meta_intent where Consignee='Zed'")));

            // The owner names a delegate, who then finds the shop among his own and replies to its comment.
            sue.Get("space-app-shopv.aspx");
            Assert.Contains(">tom</label>", sue.Submit("txtUser", "tom", "add", "add"));
            Assert.Contains("用户不合法", sue.Submit("txtUser", "nobody", "add", "add"));
            // A grant left over from a deleted shop is passed over.
            site.Scalar("insert into meta_authorize (TypeId, OwnerId, UserId, TypeCode) values (0, " + site.UserId("sue") + ", " + site.UserId("tom") + ", 'shop')");
            Assert.Contains("Sue Shop", tom.Get("space-app-shops.aspx"));
            Assert.Equal(new[] { "0|/space-app-shop.aspx" }, tom.Callbacks(shop.ToString()));
            tom.Get("member/boardreply.aspx?cid=" + comment);
            tom.Submit("txtBody", "thanks", "btOk", "ok");
            Assert.Contains("ann: nice shop", tom.Get("space-app-shop.aspx"));
            Assert.Contains(": thanks", tom.Page);
            // Only the owner manages delegates.
            Assert.Contains("没有权限执行此操作", tom.Get("space-app-shopv.aspx"));

            // Another member can neither switch to the shop nor reply to its comments.
            Assert.Null(Enter(eve, shop));
            Assert.Equal(new[] { "0|" }, eve.Callbacks(shop.ToString()));
            Assert.DoesNotContain("Sue Shop", eve.Get("space-app-shop.aspx"));
            Assert.Contains("disabled", eve.Get("member/boardreply.aspx?cid=" + comment));

            // Once the owner takes the grant back, the delegate can't enter the shop either.
            sue.Get("space-app-shopv.aspx");
            Assert.DoesNotContain(">tom</label>", sue.Submit("user$0", site.UserId("tom").ToString(), "del", "delete"));
            tom.Get("space-app-shops.aspx");
            Assert.Equal(new[] { "0|" }, tom.Callbacks(shop.ToString()));

            // The owner leaves admin mode.
            sue.Get("space-app-shop.aspx");
            sue.Post("__EVENTTARGET", "admin", "__EVENTARGUMENT", "");
            Assert.NotNull(sue.Location);
            Assert.DoesNotContain("Sue Shop", sue.Get("space-app-shop.aspx"));
        }

        [Fact]
        public void AVisitorSendsAnOrderRequestThatTheSiteAdministratorOrTheOwnerHandles()
        {
            // The article page carries the order form (mb:IttPost), which posts to tag.ashx.
            string article = Regex.Match(StarterSiteTests.Page(site, "news/index.html"), "<li><a href=\"(/news/[^\"]+)\">").Groups[1].Value;
            Match form = Regex.Match(StarterSiteTests.Page(site, article), "action='/(tag.ashx[^']*)'><input type=\"hidden\" name=\"type\" value=\"art\"/><input type=\"hidden\" name=\"cid\" value=\"([^\"]+)\"/>");
            string send = "type=art&cid=" + form.Groups[2].Value + "&Consignee=Ivy&tel=555-2&body=two+boxes&color=red";
            Browser ivy = site.Register("ivy");
            ivy.Referer = "http://localhost" + article;
            Assert.Contains("提交成功", ivy.Send(form.Groups[1].Value, send));
            Assert.Contains("预订信息不正确", ivy.Send(form.Groups[1].Value, "type=art&cid=" + Guid.NewGuid()));
            object id = site.Scalar("select Id from meta_intent where OwnerId=-1");

            // Requests with no owner are the site administrator's.
            Browser admin = site.AdminBrowser();
            Assert.Contains("href=\"/admin/adminintent.aspx\"", admin.Get("admin/left.aspx?l=6"));
            Assert.Contains("1个订单未处理", admin.Get("admin/adminintent.aspx"));
            Assert.Contains("<th>color</th><td>red</td>", admin.Get("admin/adminiview.aspx?id=" + id));
            admin.Submit("remark", "sent", "flag", "on", "ok", "ok");
            Assert.Equal("1 sent", site.Scalar("select cast(Flag as varchar) + ' ' + Remark from meta_intent where Id=" + id));
            Assert.DoesNotContain("gridView", ivy.Get("admin/adminintent.aspx"));

            // A request to a member is handled by that member alone.
            Browser ned = site.Register("ned");
            Assert.Contains("提交成功", ivy.Send(form.Groups[1].Value, send + "&uid=" + site.UserId("ned")));
            object mine = site.Scalar("select Id from meta_intent where OwnerId=" + site.UserId("ned"));
            Assert.Contains("1个订单未处理", ned.Get("space-app-intent.aspx"));
            Assert.Contains("555-2 two boxes", ned.Get("space-app-iview.aspx?id=" + mine));
            ned.Submit("remark", "called", "flag", "on", "ok", "ok");
            Assert.Equal("1 called", site.Scalar("select cast(Flag as varchar) + ' ' + Remark from meta_intent where Id=" + mine));
            Assert.Contains("数据不存在", ivy.Get("space-app-iview.aspx?id=" + mine));
        }
    }
}
