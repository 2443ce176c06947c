/*
 * Drives the admin console's model and people screens of an installed site: dictionary types and
 * items, extension columns and model fields, entity editors and lists, users, role permissions,
 * themes, template files and system message templates. As in the other admin tests, a page is
 * fetched, a form is submitted as name/value pairs, and the result is checked in the returned
 * HTML, the database, or files and config under the site root. Dynamic grid field names are found
 * with regular expressions over the rendered page. Tests that need another login open a fresh
 * AdminBrowser with that user's name and password. The login-redirect script tells whether a login
 * still works.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Meta.Tests
{
    /// <summary>
    /// The admin console's models and people: dictionary, extension columns and fields, entity lists, users, role
    /// permissions, themes, template files and system message templates.
    /// </summary>
    [Collection("Data")]
    public class AdminModelTests : IClassFixture<InstalledSite>
    {
        /// <summary>
        /// The script that sends a signed-out visitor back to the login page; a page that contains
        /// it shows that the login was refused.
        /// </summary>
        private const string ToLogin = "window.top.location.href='/admin/login.aspx'";
        /// <summary>
        /// The one installed site that xUnit builds for this class and shares across all its tests.
        /// </summary>
        private readonly InstalledSite site;

        public AdminModelTests(InstalledSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Runs a query for a single value and converts it to int, so counts and ids compare as int
        /// whatever numeric type the database returns.
        /// </summary>
        private int Int(string sql)
        {
            return Convert.ToInt32(site.Scalar(sql));
        }

        [Fact]
        public void DictionaryTypeIsCreatedOnceAndGetsItems()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/typeeditor.aspx");
            // Saving a new type redirects to the list of types, which links the type's items by
            // its code.
            browser.Submit("Code", "size", "Name", "尺寸", "ok", "确定");
            Assert.Equal("/admin/enumtype.aspx", browser.Location);
            Assert.Contains("enumlist.aspx?code=size", browser.Get("admin/enumtype.aspx"));

            // A code that is taken is refused.
            browser.Get("admin/typeeditor.aspx");
            // The editor is opened again empty; the same code is answered with a message, and the
            // table still holds a single type with that code.
            Assert.Contains("There has been the same code data types", browser.Submit("Code", "size", "Name", "again", "ok", "确定"));
            Assert.Equal(1, Int("select count(*) from meta_EnumType where Code = 'size'"));

            browser.Get("admin/enumlist.aspx?code=size");
            // Items are added by code on the type's list page, and the type's popup lists the same
            // items.
            Assert.Contains("large", browser.Submit("txtCode", "large", "create", "添加"));
            Assert.Contains("large", browser.Get("admin/enumdialog.aspx?code=size"));
            Assert.Equal(1, Int("select count(*) from meta_EnumItem where EnumType = 'size' and Code = 'large'"));
        }

        [Fact]
        public void ExtensionColumnIsAddedAndResizedThenAModelFieldTakesIt()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/dbfields.aspx");
            // Adding a column named color with length 100 returns the grid with the new column.
            Assert.Contains(">color<", browser.Submit("txtName", "color", "txtLength", "100", "create", "添加"));
            // Edit$0 puts the first row into edit mode.
            browser.Submit("__EVENTTARGET", "fields$skin$gridView", "__EVENTARGUMENT", "Edit$0");
            // The row's ok link calls __doPostBack with its target HTML-encoded as &#39;...&#39;;
            // that target is captured, so posting it as __EVENTTARGET presses ok.
            string update = Regex.Match(browser.Page, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">ok<").Groups[1].Value;
            // The length box is found by its title attribute; a typed 300 comes back as 600 in the
            // grid, as the test expects.
            browser.Submit(Regex.Match(browser.Page, "name=\"([^\"]+)\" title=\"长度\"").Groups[1].Value, "300", "__EVENTTARGET", update);
            Assert.Contains(">600<", browser.Page);

            // The models are the items of the "property" dictionary, kept in its popup.
            browser.Get("admin/enumdialog.aspx?code=property");
            browser.Submit("txtCode", "car", "create", "添加");
            // A model is an item of the property dictionary, and its item Id is the id the field
            // and list pages take.
            int model = Int("select Id from meta_EnumItem where EnumType = 'property' and Code = 'car'");
            Assert.Contains("field.aspx?eid=" + model, browser.Get("admin/extendlist.aspx?id=" + model));
            // ret carries the address to return to; the outer query splits on &, so ret is read as
            // extendlist.aspx?id= plus the model id.
            browser.Get("admin/field.aspx?eid=" + model + "&ret=extendlist.aspx?id=" + model);
            browser.Submit("ExtendName", "颜色", "InputType", "TextBox", "ok", "确定");
            Assert.Equal("/admin/extendlist.aspx?id=" + model, browser.Location);
            // The new field takes the color column added above, with no column chosen on the form.
            Assert.Equal("color", site.Scalar("select FieldName from meta_ExtendField where DataType = " + model));
            Assert.Contains("颜色", browser.Get("admin/extendlist.aspx?id=" + model));

            // A second field, in a column of its own: an article's value of it shows again in its edit form.
            browser.Get("admin/dbfields.aspx");
            // A second column is added so that the second field can have one of its own.
            browser.Submit("txtName", "seats", "txtLength", "100", "create", "添加");
            browser.Get("admin/field.aspx?eid=" + model);
            browser.Submit("ExtendName", "座位", "InputType", "TextBox", "ok", "确定");
            browser.Get("admin/channeleditor.aspx");
            browser.Submit("ChannelName", "Cars", "ChannelCode", "cars", "ContentType", "1000", "ok", "确定");
            // The model is set on the channel directly in the database, since the channel editor
            // here is not given one.
            site.Scalar("update meta_channels set ExtendId = " + model + " where ChannelCode = 'cars'");
            // Saving another channel clears the cached channels, so Cars is read with its model.
            browser.Get("admin/channeleditor.aspx");
            browser.Submit("ChannelName", "Vans", "ChannelCode", "vans", "ContentType", "1000", "ok", "确定");
            int cars = Int("select ChannelId from meta_channels where ChannelCode = 'cars'");
            browser.Get("admin/contentedit.aspx?cid=" + cars);
            // The extension field is posted under a name built from its column, seats.
            browser.Submit("Subject", "Roadster", "editor$skin$seats", "2", "ok", "发布");
            Guid gid = (Guid)site.Scalar("select ContentId from meta_article where Subject = 'Roadster'");
            Assert.Contains("value=\"2\" name=\"editor$skin$seats\"", browser.Get("admin/contentedit.aspx?cid=" + cars + "&gid=" + gid));
        }

        [Fact]
        public void EntityListAndEditorCreateARoleAndAGroup()
        {
            Browser browser = site.AdminBrowser();
            // A group saved in the editor is in the group lists at once.
            Assert.DoesNotContain(">Editors<", browser.Get("admin/createuser.aspx"));
            browser.Get("admin/editor.aspx?t=ug");
            browser.Submit("GroupName", "Editors", "Description", "edits", "ok", "确定");
            Assert.Contains(">Editors</option>", browser.Get("admin/createuser.aspx"));

            Assert.Contains("editor.aspx?t=ro&amp;id=1", browser.Get("admin/simplelist.aspx?t=ro"));
            // ret sends the editor back to the role list after saving, as Location shows.
            browser.Get("admin/editor.aspx?t=ro&ret=/admin/simplelist.aspx?t=ro");
            browser.Submit("RoleName", "Auditor", "Description", "checks", "ok", "确定");
            Assert.Equal("/admin/simplelist.aspx?t=ro", browser.Location);
            Assert.Contains("Auditor", browser.Get("admin/simplelist.aspx?t=ro"));
            // Delete$0 acts on the first row, where the test expects the new role.
            browser.Submit("__EVENTTARGET", "list$skin$gridView", "__EVENTARGUMENT", "Delete$0");
            Assert.Equal(0, Int("select count(*) from meta_roles where RoleName = 'Auditor'"));
            // The group list links each group's role assignment with id and o=1.
            Assert.Contains("userroles.aspx?id=1&amp;o=1", browser.Get("admin/usergroup.aspx?t=ug"));
            // A record that is not there is told, not failed on.
            Assert.Contains("Data not exist", browser.Get("admin/editor.aspx?t=ro&id=999"));
        }

        [Fact]
        public void NoticeOfTheUsersMenuIsAddedInTheEntityEditor()
        {
            Browser browser = site.AdminBrowser();
            // Menu section 4 links the notice list, and the dashboard is checked first so that the
            // later match is new.
            Assert.Contains("href=\"/admin/simplelist.aspx?t=notice\"", browser.Get("admin/left.aspx?l=4"));
            Assert.DoesNotContain("Closed Sunday", browser.Get("admin/main.aspx"));
            browser.Get("admin/editor.aspx?t=notice");
            browser.Submit("Subject", "Closed Sunday", "Body", "maintenance", "ok", "确定");
            Assert.Equal("maintenance", site.Scalar("select Body from meta_notice where Subject = 'Closed Sunday'"));
            // The notice is stamped with its author and shown on the dashboard at once.
            Assert.Equal(InstalledSite.Admin, site.Scalar("select UserName from meta_notice where Subject = 'Closed Sunday' and CreateDate is not null"));
            Assert.Contains("Closed Sunday", browser.Get("admin/main.aspx"));
        }

        [Fact]
        public void CreatedUserLogsInUntilLocked()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/createuser.aspx");
            // A saved user sends the browser to the list of group 1, and the new login gets no
            // login-redirect script.
            browser.Submit("txtID", "bob", "txtPass", "bobpass1", "txtNick", "Bob", "txtEmail", "bob@example.com", "usertype", "0", "ok", "确定");
            Assert.Equal("/admin/userlist.aspx?gid=1", browser.Location);
            Assert.DoesNotContain(ToLogin, site.AdminBrowser("bob", "bobpass1").Get("admin/default.aspx"));

            // A user name that is taken is refused.
            browser.Get("admin/createuser.aspx");
            // The same user name with other details is refused with a message on the form.
            browser.Submit("txtID", "bob", "txtPass", "other1", "txtNick", "Bob2", "txtEmail", "bob2@example.com", "usertype", "0", "ok", "确定");
            Assert.Contains("用户名已被注册", browser.Page);

            browser.Get("admin/userlist.aspx");
            // The regex finds the name of the checkbox in the row whose name cell links the new
            // user, and the deny button locks that row's user.
            browser.Submit(Regex.Match(browser.Page, "name=\"([^\"]+\\$check)\" /></td><td[^>]*><a>bob<").Groups[1].Value, "on", "deny", "锁定");
            // After locking, the same credentials get the login-redirect script.
            Assert.Contains(ToLogin, site.AdminBrowser("bob", "bobpass1").Get("admin/default.aspx"));
            // A locked user is listed under the tab of locked users.
            Assert.Contains("<a>bob</a>", browser.Get("admin/userlist.aspx?s=2"));
            Assert.Contains("class='active'><a>Deny users", browser.Page);
        }

        [Fact]
        public void RolePermissionGrantsAUserTheUsersScreen()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/createuser.aspx");
            browser.Submit("txtID", "carl", "txtPass", "carlpass1", "txtNick", "Carl", "txtEmail", "carl@example.com", "usertype", "0", "ok", "确定");
            browser.Get("admin/userroles.aspx?id=" + Int("select UserId from meta_users where UserName = 'carl'") + "&o=0");
            // rolelist$1 with value 2 gives the new user role 2; the popup answers by closing
            // itself.
            Assert.Contains("hidePopWin", browser.Submit("rolelist$1", "2", "ok", "确定"));
            Browser carl = site.AdminBrowser("carl", "carlpass1");
            // Role 2 does not yet allow the users screen, so the page refuses it.
            Assert.Contains("You do not have permission to operate", carl.Get("admin/userlist.aspx"));

            browser.Get("admin/rolepermissions.aspx?sty=1");
            browser.Submit("rolelist", "2", "show", "查看");
            // Choosing a role redirects to the same page with rid set, and that address is fetched
            // to get the role's grid.
            Assert.Equal("/admin/rolepermissions.aspx?sty=1&rid=2", browser.Location);
            // The permission table is found by its title, 9004, the id under which the users
            // screen's permission is stored.
            string users = Regex.Match(browser.Get(browser.Location), "<table id=\"([^\"]+)\"[^>]* title=\"9004\"").Groups[1].Value;
            // Control ids use _ where form names use $, so a table id such as a_b_c becomes a$b$c,
            // and $0 addresses its first box, posted with value 1.
            browser.Submit(users.Replace('_', '$') + "$0", "1", "ok", "保存");
            Assert.Equal("1", site.Scalar("select allowstring from meta_permissions where id = 9004 and roleid = 2"));
            // Each test browser is an application of its own, with its own cache of permissions: a new login reads them.
            Assert.Contains("<a>carl</a>", site.AdminBrowser("carl", "carlpass1").Get("admin/userlist.aspx"));
        }

        [Fact]
        public void ThemeIsCreatedMadeTheDefaultAndDownloaded()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/themes.aspx");
            // Creating a theme makes a folder of that name under templets and adds a row to the
            // grid.
            Assert.Contains(">blue<", browser.Submit("code", "blue", "create", "新建"));
            Assert.True(Directory.Exists(Path.Combine(site.Site.Root, "templets", "blue")));
            // dodef$1 makes the second row, blue, the default, which rewrites the theme path in
            // generat.config.
            browser.Submit("__EVENTTARGET", "themes$skin$gridView", "__EVENTARGUMENT", "dodef$1");
            Assert.Contains("~/templets/blue/", File.ReadAllText(site.Site.Config("generat.config")));
            // The default theme is made the default again, so other tests sharing this site
            // generate pages from its templates.
            browser.Submit("__EVENTTARGET", "themes$skin$gridView", "__EVENTARGUMENT", "dodef$0");
            Assert.Contains("~/templets/default/", File.ReadAllText(site.Site.Config("generat.config")));

            // The theme's zip names its files from the theme's folder down.
            string zip = browser.Post("__EVENTTARGET", "themes$skin$gridView", "__EVENTARGUMENT", "down$0");
            Assert.Contains("member/main.htm", zip);
            // Paths start inside the theme's folder, so none of them carries the templets prefix.
            Assert.DoesNotContain("templets/", zip);
        }

        [Fact]
        public void InstalledThemesSubFolderIsATabWhoseScanListsItsTemplates()
        {
            Browser browser = site.AdminBrowser();
            // Each folder of the installed theme is a tab; the tab number of the member folder is
            // read from its link.
            string tab = Regex.Match(browser.Get("admin/templets.aspx"), "templets.aspx\\?t=(\\d+)'>member<").Groups[1].Value;
            browser.Get("admin/templets.aspx?t=" + tab);
            // Scanning the tab with the htm extension lists the template files found in that
            // folder.
            Assert.Contains("main.htm", browser.Submit("extension", "htm", "search", "扫描"));
        }

        [Fact]
        public void EditedTemplateChangesTheGeneratedPage()
        {
            Browser browser = site.AdminBrowser();
            // A template added without a theme goes to the default theme.
            browser.Get("admin/templet.aspx");
            // With no theme given, the editor redirects to tab 1, the default theme's templates.
            browser.Submit("Name", "about", "FileName", "about.htm", "StaticPage", "about.html", "Content", "<p>about one</p>", "ok", "确定");
            Assert.Equal("/admin/templets.aspx?t=1", browser.Location);
            string id = site.Scalar("select Id from meta_template where FileName = 'about.htm'").ToString();
            string page = Path.Combine(site.Site.Root, "about.html");
            // Builds this template's page from its row in the list; the row is recounted on every
            // call, because the list can change between calls.
            Action build = () =>
            {
                browser.Get("admin/templets.aspx?t=1");
                // Counts the edit links before this template's own, which gives its zero-based
                // row, e.g. two earlier rows give build$2; the closing quote keeps id 1 from
                // matching id 12.
                int row = Regex.Matches(browser.Page.Substring(0, browser.Page.IndexOf("templet.aspx?id=" + id + "\"")), "templet.aspx\\?id=").Count;
                browser.Submit("__EVENTTARGET", "templets$skin$gridView", "__EVENTARGUMENT", "build$" + row);
            };
            build();
            Assert.Contains("<p>about one</p>", File.ReadAllText(page));

            // The same template is edited and rebuilt, so the second check proves the page follows
            // the stored content.
            browser.Get("admin/templet.aspx?id=" + id);
            browser.Submit("Content", "<p>about two</p>", "ok", "确定");
            build();
            Assert.Contains("<p>about two</p>", File.ReadAllText(page));
        }

        [Fact]
        public void SystemMessageTemplateIsEdited()
        {
            Browser browser = site.AdminBrowser();
            browser.Get("admin/systemp.aspx");
            // Setting __EVENTTARGET to the dropdown replays its automatic postback, which loads
            // the chosen template into the form.
            Assert.Contains("成功注册", browser.Submit("temps", "regist", "__EVENTTARGET", "systemp$skin$temps"));
            // The [SiteName] placeholder is saved as typed, inside the template's Subject element
            // in template.config.
            browser.Submit("subject", "Welcome to [SiteName]", "enabled", "on", "ok", "确定");
            Assert.Contains("<Subject>Welcome to [SiteName]</Subject>", File.ReadAllText(site.Site.Config("template.config")));
        }
    }
}
