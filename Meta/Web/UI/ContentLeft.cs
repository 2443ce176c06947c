/*
 * Builds the admin left-hand menu for one section, chosen by a number in the query string. Each
 * section's entries are filtered by the user's permissions and read from content and plugin
 * configuration. Every case of OnLoad adds FlexItem groups made by CreateItem and records a
 * landing url and caption, normally the first link the user may open. After the switch, when the
 * site config opens the main page, a startup script loads that url in a new tab through
 * top.createtab or in the frame named by Target. The default case writes its redirect script
 * directly and returns early. Section numbers above 100 run the plugin main-menu case.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Collections.Generic;

using Meta.Contents;
using Meta.Controls;
using Meta.Passport;
using Meta.Platform;
using Meta.Platform.ComponentModel;

namespace Meta.Web.UI
{
    public class ContentLeft : FlexMenu
    {
        /// <summary>
        /// Query-string key whose integer value selects the section. It is kept in ViewState so it
        /// survives postbacks, and falls back to "l" when never set.
        /// </summary>
        public string QueryKey
        {
            get {
                object r = this.ViewState["QueryKey"] ;
                return r == null ? "l" : (string)r;
            }
            set {this.ViewState["QueryKey"] = value;}
        }

        /// <summary>
        /// Name of the parent frame that receives menu links and the landing page. Empty when
        /// unset, and it is also passed on to the channel tree.
        /// </summary>
        public string Target
        {
            get
            {
                object v = this.ViewState["Target"];
                return v == null ? "" : (string)v;
            }
            set {this.ViewState["Target"] = value;}
        }

        /// <summary>
        /// Passes its words to ResourceLoader.GetString to build localized captions, as in
        /// C("Manage"," channels").
        /// </summary>
        string C(params string[] s)
        {
            return ResourceLoader.GetString(s);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Users who are not logged-in admins get an empty menu and no landing script.
            if (! Validator.IsLoginAdminUser()) {
                return ;
            }
            string url = "";
            string name = "";
            // typ picks the case and rt keeps the raw number. With l=105, typ is clamped to 100
            // while GetMenu(105) still receives the original value.
            int typ = MContext.GetIntFromQueryString(QueryKey);
            int rt = typ;
            if (typ > 100) {
                typ = 100;
            }
            FlexItem item = null;
            switch (typ)
            {
                 // Channels section: each flag of permission 9001 adds one link. The landing page
                 // is the first one granted, checked in the order channels, single pages,
                 // specials. The group is added even when no flag passes.
                 case (2):
                    item = CreateItem(C("Manage"," channels"),"");
                    if (Permissions.Validate(9001,1)) {
                        item.ChildItems.Add(CreateItem(C("Channels"," manage"),ResolveUrl(Urls.GetUrl("channellist"))));
                        url = ResolveUrl(Urls.GetUrl("channellist"));
                        name = C("Channels"," manage");
                    }

                    if (Permissions.Validate(9001,3)) {
                        item.ChildItems.Add(CreateItem(C("Singlepage"," manage"),ResolveUrl(Urls.GetUrl("sidepagelist"))));
                        if (string.IsNullOrEmpty(url)) {
                            url = ResolveUrl(Urls.GetUrl("sidepagelist"));
                            name = C("Singlepage"," manage");
                        }
                    }

                    if (Permissions.Validate(9001,2)) {
                        item.ChildItems.Add(CreateItem(C("Special"," manage"),ResolveUrl(Urls.GetUrl("speciallist"))));
                        if (string.IsNullOrEmpty(url)) {
                            url = ResolveUrl(Urls.GetUrl("speciallist"));
                            name = C("Special"," manage");
                        }
                    }

                    this.Items.Add(item);

                     // Holders of flag 1 also get a settings group: extended properties, approval
                     // flow, and the menu entries of every content plugin, skipping null plugins
                     // and plugins without menus.
                     if (Permissions.Validate(9001,1)) {
                        List<PluginItem> models = ContentConfig.GetConfig().Items;
                        item = CreateItem("管理设置","");
                        item.ChildItems.Add(CreateItem(C("Property"," expand"),ResolveUrl(Urls.GetUrl("Extendlist"))));
                        item.ChildItems.Add(CreateItem("审核流程",ResolveUrl(Urls.GetUrl("appflowlist"))));
                        foreach(PluginItem m in models) {
                             if (m != null && m.HasMenu) {
                                 foreach(PluginMenu  menu in m.ChildMenus) {
                                     item.ChildItems.Add(CreateItem(ResourceLoader.Replace(menu.Name),ResolveUrl(menu.Url)));
                                 }
                             }
                        }
                        this.Items.Add(item);
                     }

                    break;
                case (3):
                    // Content section. plugins is read once and reused by the fallback landing url
                    // further down.
                    List<PluginItem> plugins = ContentConfig.GetConfig().Items;
                    // Users without 9001 flag 1 get a personal group instead. It lists each
                    // enabled, visible content type they may post in, and the first such type
                    // becomes the landing page.
                    if (!Permissions.Validate(9001,1)) {
                        item = CreateItem(C("My"," contents"),"");
                        foreach(PluginItem c in plugins) {
                            if (c.Enabled && Validator.PostInType(c.ID) && c.Visible) {
                                item.ChildItems.Add(CreateItem(C("My")+ResourceLoader.Replace(c.Name),ResolveUrl(Urls.FormatUrl("mycontents",c.ID,1))));
                                if (string.IsNullOrEmpty(url)) {
                                    url = ResolveUrl(Urls.FormatUrl("mycontents",c.ID,1));
                                    name = C("My"," contents");
                                }
                            }
                        }
                        this.Items.Add(item);
                    }
                    item = CreateItem(C("Manage"," contents"),"");
                    // The channel tree is rendered as the group's template, so the group has no
                    // child links. It is added only when the tree has nodes.
                    ChannelTree tree = ChannelTree.Instance();
                    tree.Target = Target;
                    if (tree.Nodes.Count > 0) {
                        item.ContentTemplate = tree;
                        this.Items.Add(item);
                    }
                    if (Permissions.Validate(9003,2)) {
                        item = CreateItem(C("Manage"," comment"),"");
                        item.ChildItems.Add(CreateItem(C("Comment"," manage"),ResolveUrl(Urls.GetUrl("commentlist"))));
                        // Comments become the landing page only when the tree is empty. With a
                        // non-empty tree and no personal link, control falls to the content-list
                        // fallback below.
                        if (string.IsNullOrEmpty(url) && tree.Nodes.Count == 0) {
                            url = ResolveUrl(Urls.GetUrl("commentlist"));
                            name = C("Manage"," comment");
                        }
                        this.Items.Add(item);
                    }
                    if  (string.IsNullOrEmpty(url)) {
                        // Fallback landing: the content list for channel -1, filtered to the first
                        // content plugin's ID through the t parameter.
                        url = ResolveUrl(Urls.FormatUrl("contentlist",-1) + "?t=" +  plugins[0].ID);
                        name = C("Manage"," contents");
                    }

                    break;
                case (4):
                    // Users section: one group holding user management links under flag 1 of 9004.
                    // When that flag passes, the landing page is always the user list.
                    item = CreateItem(C("Manage"," user"),"");
                    if (Permissions.Validate(9004,1)) {
                        item.ChildItems.Add(CreateItem(C("Manage"," users"),ResolveUrl(Urls.GetUrl("userlist"))));
                        item.ChildItems.Add(CreateItem(C("New"," user"),ResolveUrl(Urls.GetUrl("createuser"))));
                        item.ChildItems.Add(CreateItem(C("Manage"," user","group"),ResolveUrl(Urls.FormatUrl("usergroup","ug"))));
                        this.Items.Add(item);

                        item.ChildItems.Add(CreateItem(C("User"," notice"),ResolveUrl(Urls.GetUrl("notice"))));
                        this.Items.Add(item);

                        	//添加会员中心
                        if(MetaConfig.GetSection("appsettings").GetInt("member") == 1){
                            // Reached only when the appsettings section's "member" value is
                            // exactly 1, which adds the member-center link.
                            item.ChildItems.Add(CreateItem(C("Member","Center"),ResolveUrl(Urls.GetUrl("membercenter"))));
                            this.Items.Add(item);
                        }
                        url = ResolveUrl(Urls.GetUrl("userlist"));
                        name = C("Manage"," users");
                    }
                    if (Permissions.Validate(9004,1)) {
                        // Permissions group: role list plus the rolepermissions pages 1 to 4, for
                        // system, channels, defined and expand permissions.
                        item = CreateItem(C("Permissions"," manage"),"");
                        item.ChildItems.Add(CreateItem(C("Role"," manage"),ResolveUrl(Urls.FormatUrl("simplelist","ro"))));
                        item.ChildItems.Add(CreateItem(C("System"," permissions"),ResolveUrl(Urls.FormatUrl("rolepermissions",1))));
                        item.ChildItems.Add(CreateItem(C("Channels"," permissions"),ResolveUrl(Urls.FormatUrl("rolepermissions",2))));
                        item.ChildItems.Add(CreateItem(C("Define"," permissions"),ResolveUrl(Urls.FormatUrl("rolepermissions",3))));
                        item.ChildItems.Add(CreateItem(C("Expand"," permissions"),ResolveUrl(Urls.FormatUrl("rolepermissions",4))));
                        this.Items.Add(item);
                        if (string.IsNullOrEmpty(url)) {
                            url = ResolveUrl(Urls.FormatUrl("simplelist","ro"));
                            name = C("Role"," manage");
                        }
                    }
                    break;
                 case (5):
                    // Templates section, with no permission checks. The default-template link
                    // points at the site's current TemplateTheme, and the landing page is theme
                    // management.
                    item = CreateItem(C("Templets"),"");
                    item.ChildItems.Add(CreateItem(C("Theme"," manage"),ResolveUrl(Urls.GetUrl("themes"))));
                    item.ChildItems.Add(CreateItem(C("Default"," template"),ResolveUrl(Urls.FormatUrl("templets",SiteConfig.GetConfig().TemplateTheme))));
                    this.Items.Add(item);
                    url = ResolveUrl(Urls.GetUrl("themes"));
                    name = C("Theme"," manage");
                    break;
                case (6):
                    // Plugins section. Each enabled plugin becomes a group, even if it has no
                    // menus. A menu entry is shown when the plugin has no HasOperate flag or the
                    // user passes Validate(PermissionId, menu flag). The first entry shown becomes
                    // the landing page.
                    List<PluginItem> modules = PluginConfig.GetConfig().Items;
                    foreach(PluginItem module in modules) {
                        if (module.Enabled) {
                            item = CreateItem(ResourceLoader.Replace(module.Name),"");
                            if (module.HasMenu) {
                                foreach(PluginMenu menu in module.ChildMenus) {
                                    if (! module.HasOperate || Permissions.Validate(module.PermissionId,menu.PermissionFlag)) {
                                        item.ChildItems.Add(CreateItem(ResourceLoader.Replace(menu.Name),ResolveUrl(menu.Url)));
                                        if (string.IsNullOrEmpty(url)) {
                                            url = ResolveUrl(menu.Url);
                                            name = ResourceLoader.Replace(menu.Name);
                                        }
                                    }
                                }
                            }
                            this.Items.Add(item);
                        }
                    }
                    break;
                case (7):
                    // Apps section: same filtering as the plugin section, applied to the Apps
                    // list.
                    List<PluginItem> apps = PluginConfig.GetConfig().Apps;
                    foreach(PluginItem app in apps) {
                        if (app.Enabled) {
                            item = CreateItem(ResourceLoader.Replace(app.Name),"");
                            if (app.HasMenu) {
                                foreach(PluginMenu menu in app.ChildMenus) {
                                    if (! app.HasOperate || Permissions.Validate(app.PermissionId,menu.PermissionFlag)) {
                                        item.ChildItems.Add(CreateItem(ResourceLoader.Replace(menu.Name),ResolveUrl(menu.Url)));
                                        if (string.IsNullOrEmpty(url)) {
                                            url = ResolveUrl(menu.Url);
                                            name = ResourceLoader.Replace(menu.Name);
                                        }
                                    }
                                }
                            }
                            this.Items.Add(item);
                        }
                    }
                    // App install links come from AppServer.GetClass, with null treated as an
                    // empty set. The group is added only if it has children.
                    if (Permissions.Validate(9002,2)) {
                        item = CreateItem("应用管理","");
                        Dictionary<int,AppClass> apps2 = AppServer.GetClass() ?? new Dictionary<int,AppClass>();
                        foreach(AppClass app in apps2.Values) {
                            item.ChildItems.Add(CreateItem(app.Name,ResolveUrl(Urls.FormatUrl("installapp",app.Id))));
                        }
                        if (item.ChildItems.Count > 0) {
                            this.Items.Add(item);
                            if (string.IsNullOrEmpty(url)) {
                                // Taking NavigateUrl from the first child means that, with tabs
                                // on, the landing url is the javascript createtab string built by
                                // CreateItem rather than a plain address.
                                url = item.ChildItems[0].NavigateUrl;
                                name = "应用管理";
                            }
                        }
                    }
                    break;
                 case (1):
                    // System section. If each earlier group is present, the landing page is chosen
                    // in order: site info, tasks, base data, theme management, then a blank page.
                    // The Expand group lands on tasks, not on its first link.
                    if (Permissions.Validate(9002,1)) {
                        item = CreateItem(C("Config"),"");
                        item.ChildItems.Add(CreateItem(C("Site","info"),ResolveUrl(Urls.GetUrl("siteinfo"))));
                        item.ChildItems.Add(CreateItem(C("Contact","info"),ResolveUrl(Urls.GetUrl("contact"))));
                        item.ChildItems.Add(CreateItem(C("Run","params"),ResolveUrl(Urls.GetUrl("settings"))));
                        item.ChildItems.Add(CreateItem(C("Resources"," config"),ResolveUrl(Urls.GetUrl("resources"))));
                        item.ChildItems.Add(CreateItem(C("User"," register"),ResolveUrl(Urls.GetUrl("regset"))));
                        item.ChildItems.Add(CreateItem(C("Email"," config"),ResolveUrl(Urls.GetUrl("email"))));
                        item.ChildItems.Add(CreateItem(C("Attachment"," config"),ResolveUrl(Urls.GetUrl("watermark"))));
                        this.Items.Add(item);
                        url = ResolveUrl(Urls.GetUrl("siteinfo"));
                        name = C("Site","info");
                    }

                    if (Permissions.Validate(9002,2)) {
                        item = CreateItem(C("Expand"),"");
                        item.ChildItems.Add(CreateItem(C("Score"," manage"),ResolveUrl(Urls.GetUrl("adminscore"))));
                        item.ChildItems.Add(CreateItem(C("Tasks"),ResolveUrl(Urls.GetUrl("admintasks"))));
                        item.ChildItems.Add(CreateItem(C("Passport"),ResolveUrl(Urls.GetUrl("adminpassport"))));
                        item.ChildItems.Add(CreateItem(C("Payment"),ResolveUrl(Urls.GetUrl("adminpay"))));
                        this.Items.Add(item);
                        if (string.IsNullOrEmpty(url)) {
                            url = ResolveUrl(Urls.GetUrl("admintasks"));
                            name = C("Tasks");
                        }
                    }

                    if (Permissions.Validate(9002,3)) {
                        item = CreateItem(C("Data"),"");
                        item.ChildItems.Add(CreateItem(C("Base","data"),ResolveUrl(Urls.GetUrl("enumtype"))));
                        item.ChildItems.Add(CreateItem("扩展字段",ResolveUrl(Urls.GetUrl("dbfields"))));
                        item.ChildItems.Add(CreateItem(C("File"," manage"),ResolveUrl(Urls.GetUrl("sitefiles"))));
                        item.ChildItems.Add(CreateItem(C("Data"," security"),ResolveUrl(Urls.GetUrl("admindb"))));
                        item.ChildItems.Add(CreateItem("系统模版",ResolveUrl(Urls.GetUrl("systemp"))));
                        this.Items.Add(item);
                        if (string.IsNullOrEmpty(url)) {
                            url = ResolveUrl(Urls.GetUrl("enumtype"));
                            name = C("Base","data");
                        }
                    }

                    // Templates are shown here through HasPermission(9005) rather than a
                    // flag-specific Validate call.
                    if (Permissions.HasPermission(9005)) {
                        item = CreateItem(C("Templets"),"");
                        item.ChildItems.Add(CreateItem(C("Theme"," manage"),ResolveUrl(Urls.GetUrl("themes"))));
                        item.ChildItems.Add(CreateItem(C("Default"," template"),ResolveUrl(Urls.FormatUrl("templets",SiteConfig.GetConfig().TemplateTheme))));
                        this.Items.Add(item);
                        if (string.IsNullOrEmpty(url)) {
                            url = ResolveUrl(Urls.GetUrl("themes"));
                            name = C("Theme"," manage");
                        }
                    }

                    if (string.IsNullOrEmpty(url)) {
                        // With no permitted group, the frame is pointed at a blank page instead of
                        // the admin home.
                        url = "about:blank";
                        name = "空白页";
                    }
                    break;
                case (100):
                    // Plugin main-menu section: GetMenu receives the unclamped number rt.
                    PluginConfig config = PluginConfig.GetConfig();
                    MainMenuItem menus = config.GetMenu(rt);
                    foreach(MenuGroup m in menus.Groups) {
                        // A group appears when HasMenuPermission finds at least one child the user
                        // may validate.
                        if (HasMenuPermission(m,menus.PermissionId)) {
                            item = CreateItem(ResourceLoader.Replace(m.Name),"");
                            foreach(PluginMenu menu in m.Childs) {
                                // Inside a shown group, entries are still filtered one by one
                                // unless the main menu has no HasOperate flag.
                                if (! menus.HasOperate || Permissions.Validate(menus.PermissionId,menu.PermissionFlag)) {
                                    item.ChildItems.Add(CreateItem(ResourceLoader.Replace(menu.Name),ResolveUrl(menu.Url)));
                                    if (string.IsNullOrEmpty(url)) {
                                        url = ResolveUrl(menu.Url);
                                        name = ResourceLoader.Replace(menu.Name);
                                    }
                                }
                            }
                            this.Items.Add(item);
                        }
                    }
                    break;
                default:
                    // Covers 0, negatives, 8 to 99 and a missing key: a shortcut group with Home,
                    // followed by the user's personal shortcuts.
                    item = CreateItem(C("Shortcut"),"");
                    // Home uses CreateItem2, so it always opens in the Target frame and never as a
                    // tab.
                    item.ChildItems.Add(CreateItem2(C("Home"),ResolveUrl(Urls.GetUrl("adminmain"))));
                    if (string.IsNullOrEmpty(url)) {
                        url = ResolveUrl(Urls.GetUrl("adminmain"));
                    }
                    List<ShortcutMenu> items = Personals.GetUserMenus();
                    int i = 0;
                    foreach(ShortcutMenu itemMenu in items) {
                        item.ChildItems.Add(CreateItem(itemMenu.Caption,ResolveUrl(itemMenu.Url)));
                        i++ ;
                        // i is incremented before the test, so the loop stops after the 13th
                        // shortcut is added. The group then holds at most 14 links including Home.
                        if (i > 12) {
                            break;
                        }
                    }
                    this.Items.Add(item);
                    // The redirect is written straight into the response and the method returns,
                    // skipping the Openmainpage handling below.
                    Page.Response.Write("<script>window.parent." + this.Target + ".location.href ='" + url + "'</script>");
                    return;
            }

            // Shared tail for every case except the default: it decides whether and where to open
            // the landing page.
            SiteConfig siteConfig = SiteConfig.GetConfig();
            if (siteConfig.Openmainpage) {
                // A section that set no url, such as the channels section with none of its flags,
                // lands on the admin home.
                if (string.IsNullOrEmpty(url)) {
                    url = ResolveUrl(Urls.GetUrl("adminmain"));
                }
                if (siteConfig.ShowTab) {
                    // The tab is opened with the section's landing caption as its title. Both
                    // branches register under the key "_left", so one script is registered per
                    // page.
                    Page.ClientScript.RegisterStartupScript(this.GetType(),"_left", "<script>javascript:top.createtab('" + name + "','" + url + "');</script>");
                }
                else {
                    Page.ClientScript.RegisterStartupScript(this.GetType(),"_left", "<script>window.parent." + this.Target + ".location.href ='" + url + "'</script>");
                }
            }


        }

        /// <summary>
        /// Returns true as soon as any child menu passes Validate for the given permission id. A
        /// group with no children yields false.
        /// </summary>
        public bool HasMenuPermission(MenuGroup group, int id)
        {
            foreach(PluginMenu menu in group.Childs) {
                if (Permissions.Validate(id,menu.PermissionFlag)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With ShowTab on and a url not containing "javascript:", the link becomes a createtab
        /// call titled with text and no Target is set. Otherwise it is a plain link into the Target
        /// frame.
        /// </summary>
        private FlexItem CreateItem(string text, string url)
        {
            FlexItem item = new FlexItem();
            item.Text = text;
            // Group headers pass "", for which IndexOf returns -1. With tabs on, a header
            // therefore gets a createtab call with an empty url.
            if (url.IndexOf("javascript:") == - 1 && SiteConfig.GetConfig().ShowTab) {
                item.NavigateUrl = "javascript:top.createtab(\"" + text + "\",\"" + url + "\");";
            }
            else {
                item.NavigateUrl = url;
                item.Target = this.Target;
            }
            return item;
        }

        /// <summary>
        /// Plain link into the Target frame, ignoring ShowTab and never producing a createtab call.
        /// </summary>
        private FlexItem CreateItem2(string text, string url)
        {
            FlexItem item = new FlexItem();
            item.Text = text;
            item.NavigateUrl = url;
            item.Target = this.Target;
            return item;
        }
    }
}
