/*
 * Each test writes rows through one of the older static data classes (ChannelManager,
 * Enumerations, Individuation, FavoriteAccess, HotlinkAccess, the product and order managers) and
 * reads them back through the same class, checking parent links, order, paging and counts. All
 * tests share ProvidersFixture and sit in the "Data" collection, so xUnit runs them one after
 * another against the same database. Each test keys its rows by its own user id, group id or names
 * (user 7, user 5, group 4, user 9), so its Single and count assertions only see rows it wrote.
 */
using System;
using System.Linq;
using FendeVo;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.UC;
using Meta.Web.Common;
using Meta.Web.Links;
using FendeVo.Products;
using ShortcutMenu = Meta.Contents.ShortcutMenu;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The older generation's data through 013's SQL Server providers (meta.config providers), on the cms_ tables
    /// of the install script base.sql.
    /// </summary>
    [Collection("Data")]
    public class FendeVoProvidersTests : IClassFixture<ProvidersFixture>
    {
        [Fact]
        public void ChannelsAreWrittenAndReadThroughThePortalProvider()
        {
            // ParentId -1 makes a top-level channel. ChannelOperate returns the stored channel
            // with its assigned ChannelId, which the child below takes as its ParentId.
            Channel news = ChannelManager.ChannelOperate(new Channel { ChannelName = "old-news", ParentId = -1 }, Operate.Create);
            Channel local = ChannelManager.ChannelOperate(new Channel { ChannelName = "old-local", ParentId = news.ChannelId, ContentTemplate = "view.html" }, Operate.Create);
            // GetChannels takes a parent id and lists only that parent's direct children; news has
            // one.
            Assert.Equal(new[] { "old-local" }, ChannelManager.GetChannels(news.ChannelId).Select(c => c.ChannelName));

            // Deleting a channel moves its children up to its parent.
            ChannelManager.ChannelOperate(news, Operate.Delete);
            Assert.Null(ChannelManager.GetChannel(news.ChannelId));
            // The deleted channel's own ParentId was -1, so its child becomes top-level.
            Assert.Equal(-1, ChannelManager.GetChannel(local.ChannelId).ParentId);
            // A copy read before the delete still names the gone parent: its id path is its own id.
            Assert.Equal(local.ChannelId.ToString(), ChannelManager.GetPathIdString(new Channel { ChannelId = local.ChannelId, ParentId = news.ChannelId }, true, ","));
        }

        [Fact]
        public void EnumerationsAreWrittenAndReadThroughTheCommonProvider()
        {
            // The type is created first because each item names it by its Code in EnumType.
            Enumerations.EnumTypeAccess(new EnumType { Code = "oldcolor", Name = "colours" }, ObjectAction.Create);
            Enumerations.EnumItemAccess(new EnumItem { Code = "red", Text = "Red", Parent = -1, EnumType = "oldcolor" }, ObjectAction.Create);
            Enumerations.EnumItemAccess(new EnumItem { Code = "blue", Text = "Blue", Parent = -1, EnumType = "oldcolor" }, ObjectAction.Create);
            Assert.Equal("colours", Enumerations.GetEnumType("oldcolor").Name);
            // The items are expected in the order they were written: red, then blue.
            Assert.Equal(new[] { "red", "blue" }, Enumerations.GetEnums("oldcolor").Select(e => e.Code));
        }

        [Fact]
        public void ShortcutMenusAreWrittenAndReadThroughTheCmsProvider()
        {
            // The create call returns nothing here, so the test finds the new menu's Id through
            // GetUserMenus; Single requires user 7 to have no other menu.
            Individuation.ShortcutMenuCUD(new ShortcutMenu { UserId = 7, Caption = "channels", Url = "channellist.aspx", SortOrder = 1 }, ObjectAction.Create);
            ShortcutMenu menu = Individuation.GetUserMenus(7).Single();
            menu.Caption = "all channels";
            Individuation.ShortcutMenuCUD(menu, ObjectAction.Update);
            // Get takes the user id and the menu id and returns the stored, updated caption.
            Assert.Equal("all channels", Individuation.Get(7, menu.Id).Caption);
        }

        [Fact]
        public void FavoritesArePagedThroughTheUsersProvider()
        {
            // Each favorite is dated a minute later than the one before, so "page 3" is the
            // newest.
            for (int i = 1; i <= 3; i++)
                FavoriteAccess.AccessOperate(new Favorite { UserId = 5, Subject = "page " + i, Url = "/p" + i, CreateDate = DateTime.Now.AddMinutes(i) }, ObjectAction.Create);
            // User 5, page 2, two per page: three favorites give pages of two and one. The single
            // row left for page 2 is "page 1", the oldest, so the list comes newest first.
            ObjectSet second = FavoriteAccess.GetFavorites(5, 2, 2);
            Assert.Equal(3, second.TotalCount);
            Assert.Equal(new[] { "page 1" }, second.List.Cast<Favorite>().Select(f => f.Subject));
        }

        [Fact]
        public void LinksArePagedByGroupAndStateThroughTheModuleProvider()
        {
            // Written out of order (3, 1, 2) so that the result shows sorting by OrderSort rather
            // than by insertion.
            foreach (int sort in new[] { 3, 1, 2 })
                HotlinkAccess.Access(new Hotlink { Name = "link " + sort, Url = "/l" + sort, GroupId = 4, OrderSort = sort, State = ApproveState.Allow }, ObjectAction.Create);
            // The denied link has the lowest OrderSort, so it would come first if the state filter
            // were ignored.
            HotlinkAccess.Access(new Hotlink { Name = "denied", Url = "/d", GroupId = 4, OrderSort = 0, State = ApproveState.Deny }, ObjectAction.Create);
            // Group 4, Allow only, page 1 of size 2: the total counts the three allowed links and
            // the page holds the two with the lowest OrderSort.
            ObjectSet links = HotlinkAccess.GetHotlinks(4, ApproveState.Allow, 1, 2);
            Assert.Equal(3, links.TotalCount);
            Assert.Equal(new[] { "link 1", "link 2" }, links.List.Cast<Hotlink>().Select(l => l.Name));
        }

        [Fact]
        public void OrdersAreCountedByStateThroughTheContentProvider()
        {
            // Two orders share the number "n-Verifying"; both are expected to be stored, since the
            // counts below include them.
            foreach (OrderState state in new[] { OrderState.Verifying, OrderState.Verifying, OrderState.Success })
                ProductManager.Instance().OrderAccess(new Order { Number = "n-" + state, UserId = 9, ProductName = "pen", State = state, CreateDate = DateTime.Now }, ObjectAction.Create);
            // OrderState.None counts orders in every state: two Verifying plus one Success give 3.
            Assert.Equal(3, Orders.GetOrderToatl(OrderState.None));
            Assert.Equal(2, Orders.GetOrderToatl(OrderState.Verifying));
            // Page 2 of size 2 over user 9's three orders holds one order; it must be a Verifying
            // one, so the Success order, written last, is on page 1.
            ObjectSet last = Orders.GetOrders(9, 2, 2);
            Assert.Equal(3, last.TotalCount);
            Assert.Equal(OrderState.Verifying, last.List.Cast<Order>().Single().State);
        }
    }
}
