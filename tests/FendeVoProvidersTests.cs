using System;
using System.Linq;
using FendeVo;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.UC;
using Meta.Web.Common;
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
            Channel news = ChannelManager.ChannelOperate(new Channel { ChannelName = "old-news", ParentId = -1 }, Operate.Create);
            Channel local = ChannelManager.ChannelOperate(new Channel { ChannelName = "old-local", ParentId = news.ChannelId, ContentTemplate = "view.html" }, Operate.Create);
            Assert.Equal(new[] { "old-local" }, ChannelManager.GetChannels(news.ChannelId).Select(c => c.ChannelName));

            // Deleting a channel moves its children up to its parent.
            ChannelManager.ChannelOperate(news, Operate.Delete);
            Assert.Null(ChannelManager.GetChannel(news.ChannelId));
            Assert.Equal(-1, ChannelManager.GetChannel(local.ChannelId).ParentId);
        }

        [Fact]
        public void EnumerationsAreWrittenAndReadThroughTheCommonProvider()
        {
            Enumerations.EnumTypeAccess(new EnumType { Code = "oldcolor", Name = "colours" }, ObjectAction.Create);
            Enumerations.EnumItemAccess(new EnumItem { Code = "red", Text = "Red", Parent = -1, EnumType = "oldcolor" }, ObjectAction.Create);
            Enumerations.EnumItemAccess(new EnumItem { Code = "blue", Text = "Blue", Parent = -1, EnumType = "oldcolor" }, ObjectAction.Create);
            Assert.Equal("colours", Enumerations.GetEnumType("oldcolor").Name);
            Assert.Equal(new[] { "red", "blue" }, Enumerations.GetEnums("oldcolor").Select(e => e.Code));
        }

        [Fact]
        public void ShortcutMenusAreWrittenAndReadThroughTheCmsProvider()
        {
            Individuation.ShortcutMenuCUD(new ShortcutMenu { UserId = 7, Caption = "channels", Url = "channellist.aspx", SortOrder = 1 }, ObjectAction.Create);
            ShortcutMenu menu = Individuation.GetUserMenus(7).Single();
            menu.Caption = "all channels";
            Individuation.ShortcutMenuCUD(menu, ObjectAction.Update);
            Assert.Equal("all channels", Individuation.Get(7, menu.Id).Caption);
        }

        [Fact]
        public void FavoritesArePagedThroughTheUsersProvider()
        {
            for (int i = 1; i <= 3; i++)
                FavoriteAccess.AccessOperate(new Favorite { UserId = 5, Subject = "page " + i, Url = "/p" + i, CreateDate = DateTime.Now.AddMinutes(i) }, ObjectAction.Create);
            ObjectSet second = FavoriteAccess.GetFavorites(5, 2, 2);
            Assert.Equal(3, second.TotalCount);
            Assert.Equal(new[] { "page 1" }, second.List.Cast<Favorite>().Select(f => f.Subject));
        }
    }
}
