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

        private Browser Register(string name)
        {
            Browser b = site.Browser();
            b.Get("member/register.aspx");
            b.Submit("usertype", "1", "username", name, "password", "pass1234", "password2", "pass1234", "email", name + "@example.com", "btnreg", "register");
            return b;
        }

        private int Id(string name)
        {
            return Convert.ToInt32(site.Scalar("select UserId from meta_users where UserName='" + name + "'"));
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
            Browser sue = Register("sue"), tom = Register("tom"), eve = Register("eve");
            Guid content = Guid.NewGuid();
            site.Scalar("insert into meta_shop (ContentId, UserId, UserName, Subject, State, ChannelId, Tel) values ('" + content + "', " + Id("sue") + ", 'sue', 'Sue Shop', 2, -1, '555-1')");
            object shop = site.Scalar("select Id from meta_shop where Subject='Sue Shop'");
            site.Scalar("insert into meta_comments (ContentId, ParentId, State, UserName, Content, ContentType) values ('" + content + "', 0, 1, 'ann', 'nice shop', 'shop')");
            object comment = site.Scalar("select Id from meta_comments where Content like 'nice shop'");

            Assert.Contains("Sue Shop", sue.Get("space-app-shops.aspx"));
            Assert.Equal("/space-app-shop.aspx", Enter(sue, shop));
            string page = sue.Get("space-app-shop.aspx");
            Assert.Contains("<h1>Sue Shop</h1><p> 555-1</p>", page);
            Assert.Contains("ann: nice shop", page);

            // The owner names a delegate, who then finds the shop among his own and replies to its comment.
            sue.Get("space-app-shopv.aspx");
            Assert.Contains(">tom</label>", sue.Submit("txtUser", "tom", "add", "add"));
            Assert.Contains("用户不合法", sue.Submit("txtUser", "nobody", "add", "add"));
            tom.Get("space-app-shops.aspx");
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

            // The owner leaves admin mode.
            sue.Get("space-app-shop.aspx");
            sue.Post("__EVENTTARGET", "admin", "__EVENTARGUMENT", "");
            Assert.NotNull(sue.Location);
            Assert.DoesNotContain("Sue Shop", sue.Get("space-app-shop.aspx"));
        }
    }
}
