using System.IO;
using System.Threading;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The member centre's administration on an installed site: its menus, apps, navigation and theme
    /// (userapp.config, admin/appcenter.aspx), and the members' space pages built from the generation screen.
    /// </summary>
    [Collection("Data")]
    public class MemberCentreAdminTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public MemberCentreAdminTests(InstalledSite site)
        {
            this.site = site;
        }

        private string Apps()
        {
            return File.ReadAllText(site.Site.Config("userapp.config"));
        }

        private string SitePath(string path)
        {
            return Path.Combine(site.Site.Root, path);
        }

        [Fact]
        public void AdministratorEditsTheMemberCentreMenusAppsNavigationAndTheme()
        {
            Browser admin = site.AdminBrowser();
            Assert.Contains("~/space-app-voucher.aspx</span>", admin.Get("admin/appcenter.aspx"));

            // An app added to the first group of the first menu, one of its apps switched off, a navigation link added.
            admin.Submit("atit", "相册", "aurl", "~/space-pro-album.aspx", "aadd", "add app");
            Assert.Contains("Name=\"相册\" Command=\"\" Url=\"~/space-pro-album.aspx\"", Apps());
            admin.Submit("__EVENTTARGET", "mlist$ctl00$glist$ctl00$alist$ctl00$st");
            Assert.Contains("Url=\"~/space-pro-profile.aspx\" CommandUrl=\"\" ImageUrl=\"\" Enabled=\"false\"", Apps());
            admin.Submit("ntit", "论坛", "nurl", "~/bbs/", "nadd", "add navigation");

            // A group needs a title and a code: without its code it is refused and not saved.
            Assert.Contains("必须设置组名称和编码", admin.Submit("gtit", "店铺", "gadd", "add group"));
            Assert.DoesNotContain("店铺", Apps());

            // The theme is one of the folders of ~/[memberpath]/styles/.
            Directory.CreateDirectory(SitePath("member/styles/blue"));
            admin.Get("admin/appcenter.aspx");
            admin.Submit("theme", "blue", "themesave", "save theme");
            Assert.Contains("Theme=\"blue\"", Apps());

            // A member's centre lists what the administrator set.
            string centre = site.Register("max").Get("member/default.aspx");
            Assert.Contains("<a href=\"/bbs/\">论坛</a>", centre);
            Assert.Contains("href='/space-pro-album.aspx'>相册</a>", centre);
            Assert.Contains("href='/space-app-voucher.aspx'>充值</a>", centre);
            Assert.DoesNotContain("space-pro-profile.aspx", centre);
        }

        [Fact]
        public void AdministratorBuildsTheSpacePagesOfARangeOfMembers()
        {
            site.Register("kim");
            site.Register("lou");
            string kim = site.UserId("kim").ToString();
            string lou = site.UserId("lou").ToString();

            // The member generator of meta.config (tab 4) queues the pages of the members of a type whose ids are in the range.
            Browser admin = site.AdminBrowser();
            Assert.Contains("<option value=\"1\">个人会员</option>", admin.Get("admin/generator.aspx?g=4"));
            Assert.Contains("更新会员页面开始执行", admin.Post("__CALLBACKID", "ctl00", "__CALLBACKPARAM", "&s=" + kim + "&e=" + kim + "&t=1"));
            for (int i = 0; i < 300 && !admin.Post("__CALLBACKID", "progress", "__CALLBACKPARAM", "").Contains("有0个任务在执行"); i++)
                Thread.Sleep(100);
            Assert.Contains("sendpm.aspx?uid=" + kim + "\"", File.ReadAllText(SitePath("space/" + kim + "/index.html")));
            Assert.False(File.Exists(SitePath("space/" + lou + "/index.html")));

            // The same page is served dynamically for any member; a page number past the type's pages shows its first.
            Assert.Contains("sendpm.aspx?uid=" + lou + "\"", site.Browser().Get("view-user-" + lou + "x5.aspx"));
        }
    }
}
