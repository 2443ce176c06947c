/*
 * Builds the admin console's tab menu from the current user's permissions. The constructor and
 * OnLoad both send users who are not logged-in admins to the login message page. OnLoad then adds
 * a home tab and one tab per area, each only when the user holds the matching permission.
 * Sub-links are added with Insert, and SetPageNavigateUrl points each tab at its first permitted
 * sub-page. ContentMenu and ModuleMenu hand out collections stored in the current MContext, so
 * every reader in a request shares the same instance.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using Meta.Portal.Channels;
using Meta.UC;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    /// <summary>
    /// 主菜单
    /// </summary>
    public class MainMenu : TabControl
    {
        public MainMenu()
        {
            MContext ctx = MContext.Current;
            // Redirects when the user is anonymous or their group is not an admin group; this
            // check runs at construction, and OnLoad repeats it with IsLoginAdminUser.
            if (!ctx.IsAuthenticated || !Validator.InAdminUserGroups(ctx.User.GroupId))
            {
                Messages.RedirectMessagePage("提示信息", "你还没有登录", this.ResolveUrl("~/admin/login.aspx"));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!Validator.IsLoginAdminUser())
            {
                Messages.RedirectMessagePage("提示信息", "你还没有登录", this.ResolveUrl("~/admin/login.aspx"));
            }
            {
                TabPage mainPage = new TabPage();

                //首页
                mainPage.Title = MContext.GetString("management_homepage");
                mainPage.NavigateUrl = Urls.GetUrl("admin");
                this.TabPages.Add(mainPage);

                // Records whether any channel-area link was granted; the channel tab is added only
                // then, so a user with none of these rights sees no empty tab.
                bool visibleOne = false;

                mainPage = new TabPage();
                //栏目管理
                mainPage.Title = MContext.GetString("management_channel");
                if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.ChannelAdmin))
                {
                    // Links that may be followed by another link in the same tab pass "|" as a
                    // third argument, and the last link of each group leaves it out.
                    mainPage.Insert(R("channel_manage"), Urls.GetUrl("channellist"), "|");
                    // Only the first granted link becomes the tab's own URL, because
                    // SetPageNavigateUrl ignores later calls; for example, a user with only
                    // comment and build rights gets a tab pointing to managecomments.
                    SetPageNavigateUrl(mainPage, Urls.GetUrl("channellist"));
                    visibleOne = true;
                }

                if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.SpecialAdmin))
                {
                    mainPage.Insert(R("channel_special"), Urls.GetUrl("speciallist"), "|");
                    SetPageNavigateUrl(mainPage, Urls.GetUrl("speciallist"));
                    visibleOne = true;
                }

                if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.CommentAdmin))
                {
                    mainPage.Insert(R("channel_comment"), Urls.GetUrl("managecomments"), "|");
                    SetPageNavigateUrl(mainPage, Urls.GetUrl("managecomments"));
                    visibleOne = true;
                }
                if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.HtmlAdmin))
                {
                    mainPage.Insert(R("channel_build"), Urls.GetUrl("build"), "|");
                    SetPageNavigateUrl(mainPage, Urls.GetUrl("build"));
                    visibleOne = true;
                }

                // Content registration needs Detail access to SystemConsole, unlike the other
                // channel links, which need Admin access to their own permission.
                if (Validator.Validate(PermissionAccess.Detail, ConsolePermissions.SystemConsole))
                {
                    mainPage.Insert(R("channel_contentreg"), Urls.GetUrl("contentreg"));
                    SetPageNavigateUrl(mainPage, Urls.GetUrl("contentreg"));
                    visibleOne = true;
                }

                if (visibleOne)
                {
                    TabPages.Add(mainPage);
                }

                //用户
                if (Validator.Validate(PermissionAccess.Admin, Meta.UC.Validator.MemberAdmin))
                {
                    // The member tab's permission comes from Meta.UC.Validator.MemberAdmin rather
                    // than ConsolePermissions, and the tab links straight to manageusers.
                    mainPage = new TabPage();
                    mainPage.Title = MContext.GetString("management_member");
                    mainPage.NavigateUrl = Urls.GetUrl("manageusers");
                    mainPage.Insert(R("member_manage"), Urls.GetUrl("manageusers"), "|");
                    mainPage.Insert(R("member_search"), Urls.GetUrl("usersearch"), "|");
                    mainPage.Insert(R("member_usercreate"), Urls.GetUrl("createuser"));

                    TabPages.Add(mainPage);
                }
                //模板管理
                if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.TemplateConsole))
                {
                    mainPage = new TabPage();
                    mainPage.NavigateUrl = Urls.FormatUrl("managetemplate", -1, -1);
                    mainPage.Title = MContext.GetString("management_template");

                    TabPages.Add(mainPage);

                    // With SystemConsole detail rights, the tag register link follows the template
                    // link; otherwise the template link stands alone and gets no separator.
                    if (Validator.Validate(PermissionAccess.Detail, ConsolePermissions.SystemConsole))
                    {
                        mainPage.Insert(R("manage_template"), Urls.FormatUrl("managetemplate", -1, -1), "|");
                        mainPage.Insert(R("manage_tags"), Urls.GetUrl("tagregister"));
                    }
                    else
                    {
                        mainPage.Insert(R("manage_template"), Urls.FormatUrl("managetemplate", -1, -1));
                    }
                }
                //模块管理
                if (Validator.Validate(PermissionAccess.Admin, ConsolePermissions.ModuleConsole))
                {
                    mainPage = new TabPage();
                    mainPage.Title = MContext.GetString("management_module");
                    // Module registration is offered only to users with SystemConsole detail
                    // rights.
                    if (Validator.Validate(PermissionAccess.Detail, ConsolePermissions.SystemConsole))
                    {
                        mainPage.Insert(R("modulereg"), Urls.GetUrl("modulereg"));
                        SetPageNavigateUrl(mainPage, Urls.GetUrl("modulereg"));
                    }
                    // When no registration link set a URL, the module tab falls back to the admin
                    // home page.
                    SetPageNavigateUrl(mainPage, Urls.GetUrl("admin"));
                    TabPages.Add(mainPage);
                }
                //系统
                if (Validator.Validate(PermissionAccess.Detail, ConsolePermissions.SystemConsole))
                {
                    mainPage = new TabPage();
                    mainPage.Title = MContext.GetString("management_system");
                    mainPage.NavigateUrl = Urls.GetUrl("siteinfo");
                    TabPages.Add(mainPage);
                }
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Sets the tab link only while it is still empty, so the first call for each tab wins.
        /// </summary>
        private void SetPageNavigateUrl(TabPage page, string url)
        {
            if (string.IsNullOrEmpty(page.NavigateUrl))
            {
                page.NavigateUrl = url;
            }
        }

        /// <summary>
        /// Shorthand for MContext.GetString, used for the sub-link captions.
        /// </summary>
        private string R(string name)
        {
            return MContext.GetString(name);
        }

        /// <summary>
        /// Creates the collection under "__ContentMenu" in the current MContext on first read and
        /// returns that same instance afterwards, so callers in one context share and add to it;
        /// nothing here clears it.
        /// </summary>
        public static NameValueCollection ContentMenu
        {
            get
            {
                MContext ctx = MContext.Current;

                NameValueCollection menus = ctx["__ContentMenu"] as NameValueCollection;
                if (menus == null)
                {
                    menus = new NameValueCollection();
                    ctx["__ContentMenu"] = menus;
                }

                return menus;
            }
        }

        /// <summary>
        /// Uses the same create-on-first-read pattern as ContentMenu, under the separate
        /// "__ModuleMenu" key.
        /// </summary>
        public static NameValueCollection ModuleMenu
        {
            get
            {
                MContext ctx = MContext.Current;

                NameValueCollection menus = ctx["__ModuleMenu"] as NameValueCollection;
                if (menus == null)
                {
                    menus = new NameValueCollection();
                    ctx["__ModuleMenu"] = menus;
                }

                return menus;
            }
        }
    }
}
