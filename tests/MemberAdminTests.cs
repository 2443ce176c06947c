using System;
using System.IO;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// Member administration of an installed site (package user): the member list (030 MemberList, with "log in as"
    /// and the member logout back to the admin) and the member types (030 ConfigEditor on member.config).
    /// </summary>
    [Collection("Data")]
    public class MemberAdminTests : IClassFixture<InstalledSite>
    {
        private readonly InstalledSite site;

        public MemberAdminTests(InstalledSite site)
        {
            this.site = site;
        }

        private string LogIn(string name, string password)
        {
            return site.LogIn(site.Browser(), name, password);
        }

        private object State(string name)
        {
            return site.Scalar("select p.State from meta_userProfile p join meta_users u on u.UserId = p.UserId where u.UserName = '" + name + "'");
        }

        [Fact]
        public void AnAdministratorFindsDeniesApprovesAndResetsAMemberThenLogsInAsTheMemberAndLeaves()
        {
            site.Register("fay");
            Browser admin = site.AdminBrowser();
            Assert.Contains("fay@example.com", admin.Get("admin/memberlist.aspx?s=2&t=1"));
            admin.Submit("check", "on", "deny", "deny");
            Assert.Equal(3, State("fay"));
            Assert.DoesNotContain("fay@example.com", admin.Get("admin/memberlist.aspx?s=2&t=1"));
            admin.Get("admin/memberlist.aspx?s=3&t=1");
            admin.Submit("check", "on", "allow", "allow");
            Assert.Equal(2, State("fay"));

            // The password reset that the list's edit page leads to (035 AdminPassword) is seen at the member's login.
            admin.Get("admin/password.aspx?uid=" + site.UserId("fay"));
            admin.Submit("txtNew", "newpass1", "txtNewr", "newpass1", "ok", "ok");
            Assert.Contains("Username or password wrong", LogIn("fay", "pass1234"));
            Assert.Contains("window.location.href=", LogIn("fay", "newpass1"));

            // Log in as the member; the member logout leaves that session back to the list, as the administrator.
            admin.Get("admin/memberlist.aspx?s=2&t=1");
            admin.Post("__EVENTTARGET", "gridView", "__EVENTARGUMENT", "agen$0");
            Assert.Equal("/member/", admin.Location);
            admin.Get("space-pro-profile.aspx");
            admin.Submit("Name", "Fay F", "ok", "save");
            Assert.Equal("Fay F", site.Scalar("select p.Name from meta_userProfile p join meta_users u on u.UserId = p.UserId where u.UserName = 'fay'"));
            Assert.Contains("history.back()", admin.Get("admin/memberlist.aspx"));
            admin.Get("logout.aspx");
            Assert.EndsWith("/admin/memberlist.aspx?s=2&t=1", admin.Location);
            Assert.Contains("fay@example.com", admin.Get("admin/memberlist.aspx?w=Fay"));
        }

        [Fact]
        public void MembersAreRefusedByTheMemberList()
        {
            Browser gus = site.Register("gus");
            Assert.Contains("history.back()", gus.Get("admin/memberlist.aspx"));
            Assert.DoesNotContain("gus@example.com", gus.Page);
        }

        [Fact]
        public void AnAdministratorAddsEditsAndRemovesAMemberType()
        {
            Browser admin = site.AdminBrowser();
            admin.Get("member/configeditor.aspx");
            admin.Submit("uname", "企业", "ucode", "ep", "groups", "2", "rootpath", "~/shop/", "ureview", "on", "addu", "add");
            Assert.Contains("UserGroup=\"2\" RootPath=\"~/shop/\" EntityCode=\"ep\" Id=\"2\" Name=\"企业\" Review=\"true\"", File.ReadAllText(site.Site.Config("member.config")));
            admin.Submit("list$ctl02$uname", "企业会员", "list$ctl02$ugs", "3", "list$ctl02$root", "~/ep/", "list$ctl02$upd", "update");
            admin.Submit("list$ctl02$temp", "member/shop.htm", "list$ctl02$file", "shop.html", "list$ctl02$add", "add");
            string config = File.ReadAllText(site.Site.Config("member.config"));
            Assert.Contains("UserGroup=\"3\" RootPath=\"~/ep/\" EntityCode=\"ep\" Id=\"2\" Name=\"企业会员\" Review=\"false\"", config);
            Assert.Contains("<PageTemplate Id=\"1\" Template=\"member/shop.htm\" Pagefile=\"shop.html\" />", config);
            admin.Submit("list$ctl02$rem", "remove");
            Assert.DoesNotContain("Id=\"2\"", File.ReadAllText(site.Site.Config("member.config")));

            // Users of type 0 (the administrator, and users the admin creates) have a member type: their profile opens.
            Assert.Contains("editor$skin$Name", admin.Get("admin/profile.aspx?uid=1"));
        }
    }
}
