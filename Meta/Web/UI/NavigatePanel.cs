/*
 * Builds the admin navigation menu as one div of dl blocks: global settings, channels, contents,
 * plugin-defined main menus, users and roles, plugins, and platform apps. RenderContents appends
 * all markup to one StringBuilder and writes it once at the end. Nothing is written unless the
 * current user is a logged-in admin. Each section and link is gated by Permissions checks that
 * pair a ConstIds area with an OID operation flag. Plugin links come from ContentConfig and
 * PluginConfig, and every link goes through CreateItem, which uses the Target property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
    /// <summary>
    /// Server control for the admin side menu; apart from Target it keeps no state between requests
    /// and rebuilds the whole menu on every render.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:NavigatePanel runat=server></{0}:NavigatePanel>")]
    public class NavigatePanel : WebControl
    {
        /// <summary>
        /// 目标窗口
        /// </summary>
        public string Target
        {
            get
            {
                // ViewState keeps the value across postbacks. An unset Target reads as an empty
                // string, which CreateItem then writes as target=''.
                object obj = this.ViewState["Target"];
                if (obj != null) return (string)obj;
                return "";
            }
            set
            {
                this.ViewState["Target"] = value;
            }
        }

        /// <summary>
        /// Shortcut used for most link captions. It passes the fragments unchanged to
        /// ResourceLoader.GetString, e.g. C("Score", " manage").
        /// </summary>
        private string C(params string[] s)
        {
            return ResourceLoader.GetString(s);
        }

        /// <summary>
        /// Makes WebControl emit a div as the outer tag, so the dl blocks from RenderContents sit
        /// inside one div element.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A non-admin gets an empty div: the whole menu is skipped, not just single links.
            if (!Validator.IsLoginAdminUser()) return;

            StringBuilder builder = new StringBuilder();

            #region "Global"
            // The Global header appears if the user has any permission in either the Global or the
            // Role area. Each link group below needs its own narrower check, so the header can be
            // written with no links under it.
            if (Permissions.HasPermission(ConstIds.Global) || Permissions.HasPermission(ConstIds.Role))
            {
                builder.AppendLine("<dl>");

                builder.AppendLine("<dt>" + ResourceLoader.GetString("Global") + "</dt>");

                //站点信息
                if (Permissions.Validate(ConstIds.Global, OID.Base))
                {
                    // Global/Base unlocks the site configuration links. The attachment link points
                    // at the watermark page.
                    builder.AppendLine(CreateItem(C("Site", "info"), this.ResolveUrl(Urls.GetUrl("siteinfo"))));
                    //联系方式
                    builder.AppendLine(CreateItem(C("Contact", "info"), this.ResolveUrl(Urls.GetUrl("contact"))));
                    //运行参数
                    builder.AppendLine(CreateItem(C("Run", "params"), this.ResolveUrl(Urls.GetUrl("settings"))));
                    //资源设置
                    builder.AppendLine(CreateItem(C("Resources", " config"), this.ResolveUrl(Urls.GetUrl("resources"))));
                    //注册设置
                    builder.AppendLine(CreateItem(C("User", " register"), this.ResolveUrl(Urls.GetUrl("regset"))));
                    //邮箱设置
                    builder.AppendLine(CreateItem(C("Email", " config"), this.ResolveUrl(Urls.GetUrl("email"))));
                    //附件设置
                    builder.AppendLine(CreateItem(C("Attachment", " config"), this.ResolveUrl(Urls.GetUrl("watermark"))));
                }
                // Global/Business adds the score, task, passport and payment links. The platform
                // section further down checks the same pair.
                if (Permissions.Validate(ConstIds.Global, OID.Business))
                {
                    //积分设置
                    builder.AppendLine(CreateItem(C("Score", " manage"), this.ResolveUrl(Urls.GetUrl("adminscore"))));
                    //任务设置
                    builder.AppendLine(CreateItem(C("Tasks"), this.ResolveUrl(Urls.GetUrl("admintasks"))));
                    //单点登陆
                    builder.AppendLine(CreateItem(C("Passport"), this.ResolveUrl(Urls.GetUrl("adminpassport"))));
                    //支付设置
                    builder.AppendLine(CreateItem(C("Payment"), this.ResolveUrl(Urls.GetUrl("adminpay"))));
                }

                // Global/Manage adds the data, field, file, backup and system template links.
                if (Permissions.Validate(ConstIds.Global, OID.Manage))
                {
                    //系统枚举类型设置
                    builder.AppendLine(CreateItem(C("Base", "data"), this.ResolveUrl(Urls.GetUrl("enumtype"))));
                    //扩展字段管理
                    builder.AppendLine(CreateItem("扩展字段", this.ResolveUrl(Urls.GetUrl("dbfields"))));
                    //系统文件管理
                    builder.AppendLine(CreateItem(C("File", " manage"), this.ResolveUrl(Urls.GetUrl("sitefiles"))));
                    //数据安全备份
                    builder.AppendLine(CreateItem(C("Data", " security"), this.ResolveUrl(Urls.GetUrl("admindb"))));
                    //系统模版管理
                    builder.AppendLine(CreateItem("系统模版", this.ResolveUrl(Urls.GetUrl("systemp"))));
                }

                // Theme links depend on the Role area, not on Global. The default template link
                // formats the templets URL with the TemplateTheme from SiteConfig.
                if (Permissions.HasPermission(ConstIds.Role))
                {
                    //模版系统风格
                    builder.AppendLine(CreateItem(C("Theme", " manage"), this.ResolveUrl(Urls.GetUrl("themes"))));
                    //默认模版
                    builder.AppendLine(CreateItem(C("Default", " template"), this.ResolveUrl(Urls.FormatUrl("templets", SiteConfig.GetConfig().TemplateTheme))));
                }

                builder.AppendLine("</dl>");
            }
            #endregion

            #region "Channels Management"
            // The Channels section needs some permission in the Category area; Base, Manage and
            // Business then each unlock different links.
            if (Permissions.HasPermission(ConstIds.Category))
            {
                builder.AppendLine("<dl>");

                builder.AppendLine("<dt>" + ResourceLoader.GetString("Channels") + "</dt>");

                if (Permissions.Validate(ConstIds.Category, OID.Base))
                {
                    //查看频道列表
                    builder.AppendLine(CreateItem(C("Channels", " manage"), this.ResolveUrl(Urls.GetUrl("channellist"))));
                }

                if (Permissions.Validate(ConstIds.Category, OID.Manage))
                {
                    //单页频道管理
                    builder.AppendLine(CreateItem(C("Singlepage", " manage"), this.ResolveUrl(Urls.GetUrl("sidepagelist"))));
                }

                if (Permissions.Validate(ConstIds.Category, OID.Business))
                {
                    //专题频道管理
                    builder.AppendLine(CreateItem(C("Special", " manage"), this.ResolveUrl(Urls.GetUrl("speciallist"))));
                }

                // Category/Base is checked a second time here. Besides the property-expand link,
                // every content plugin with HasMenu adds all its child menus, with names passed
                // through ResourceLoader.Replace. Null entries in the list are skipped.
                if (Permissions.Validate(ConstIds.Category, OID.Base))
                {
                    var items = ContentConfig.GetConfig().Items;
                    //属性扩展
                    builder.AppendLine(CreateItem(C("Property", " expand"), this.ResolveUrl(Urls.GetUrl("Extendlist"))));

                    //扩展频道
                    foreach (PluginItem item in items)
                    {
                        if (item != null && item.HasMenu)
                        {
                            foreach (PluginMenu menu in item.ChildMenus)
                            {
                                builder.AppendLine(CreateItem(ResourceLoader.Replace(menu.Name), this.ResolveUrl(menu.Url)));
                            }
                        }
                    }
                }

                builder.AppendLine("</dl>");
            }
            #endregion

            #region Contents
            // Unlike the other sections, the Contents block is written for every admin, even if
            // only its header ends up in it.
            builder.AppendLine("<dl>");
            builder.AppendLine("<dt>" + ResourceLoader.GetString("Contents") + "</dt>");

            var list = ContentConfig.GetConfig().Items;

            // Without Category/Base, the user gets one "My" link per content type that is enabled,
            // visible and allowed by Validator.PostInType, each to page 1 of mycontents. With it,
            // one content-management link opens category -1 with t set to the first content item's
            // ID. The list must then hold at least one item.
            if (!Permissions.Validate(ConstIds.Category, OID.Base))
            {
                //我的内容
                foreach (PluginItem item in list)
                {
                    if (item != null && item.Enabled && Validator.PostInType(item.ID) && item.Visible)
                    {
                        builder.AppendLine(CreateItem(C("My") + ResourceLoader.Replace(item.Name),
                            this.ResolveUrl(Urls.FormatUrl("mycontents", item.ID, 1))));
                    }
                }
            }
            else
            {
                //内容管理
                builder.AppendLine(CreateItem("内容管理", this.ResolveUrl(Urls.FormatUrl("contentlist", -1)) + "?t=" + list[0].ID));
            }

            // Comment management depends on the Comment area with the Business flag.
            if (Permissions.Validate(ConstIds.Comment, OID.Business))
            {
                //评论管理
                builder.AppendLine(CreateItem(C("Comment", " manage"), this.ResolveUrl(Urls.GetUrl("commentlist"))));
            }

            builder.AppendLine("</dl>");

            // Each plugin main menu becomes its own dl if the user has any permission in its
            // PermissionId. A group is listed only if at least one child passes Validate. When the
            // plugin HasOperate, each menu is checked again against its own flag; otherwise every
            // menu of a shown group appears.
            var pluginConfig = PluginConfig.GetConfig();
            foreach (var plugin in pluginConfig.Menus)
            {
                if (HasMenuPermission(plugin))
                {
                    builder.AppendLine("<dl>");
                    // The header uses GetString on the plugin name, while the menu captions below
                    // use Replace.
                    builder.AppendLine("<dt>" + ResourceLoader.GetString(plugin.Name) + "</dt>");
                    foreach (var group in plugin.Groups)
                    {
                        if (HasMenuPermission(group, plugin.PermissionId))
                        {
                            foreach (PluginMenu menu in group.Childs)
                            {
                                if (!plugin.HasOperate || Permissions.Validate(plugin.PermissionId, menu.PermissionFlag))
                                {
                                    builder.AppendLine(CreateItem(ResourceLoader.Replace(menu.Name), this.ResolveUrl(menu.Url)));
                                }
                            }
                        }
                    }
                    builder.AppendLine("</dl>");
                }
            }
            #endregion

            #region User & Roles
            // The Users section needs some permission in the User area; both link groups inside
            // check User/Base.
            if (Permissions.HasPermission(ConstIds.User))
            {
                builder.AppendLine("<dl>");
                builder.AppendLine("<dt>" + ResourceLoader.GetString("Users") + "</dt>");
                if (Permissions.Validate(ConstIds.User, OID.Base))
                {
                    builder.AppendLine(CreateItem(C("Manage", " users"), this.ResolveUrl(Urls.GetUrl("userlist"))));
                    builder.AppendLine(CreateItem(C("New", " user"), this.ResolveUrl(Urls.GetUrl("createuser"))));

                    builder.AppendLine(CreateItem(C("Manage", " user", "group"), this.ResolveUrl(Urls.FormatUrl("usergroup", "ug"))));

                    //通知
                    builder.AppendLine(CreateItem(C("User", " notice"), this.ResolveUrl(Urls.GetUrl("notice"))));

                    // The member center link appears only when the appsettings value member equals
                    // 1. Any other value hides it.
                    if (MetaConfig.GetSection("appsettings").GetInt("member") == 1)
                    {
                        builder.AppendLine(CreateItem(C("Member", "Center"), this.ResolveUrl(Urls.GetUrl("membercenter"))));
                    }
                }

                // Same User/Base check as the block above. The four rolepermissions links differ
                // only in the integer 1 to 4 passed to FormatUrl.
                if (Permissions.Validate(ConstIds.User, OID.Base))
                {
                    builder.AppendLine(CreateItem(C("Role", " manage"), this.ResolveUrl(Urls.FormatUrl("simplelist", "ro"))));
                    builder.AppendLine(CreateItem(C("System", " permissions"), this.ResolveUrl(Urls.FormatUrl("rolepermissions", 1))));
                    builder.AppendLine(CreateItem(C("Channels", " permissions"), this.ResolveUrl(Urls.FormatUrl("rolepermissions", 2))));
                    builder.AppendLine(CreateItem(C("Define", " permissions"), this.ResolveUrl(Urls.FormatUrl("rolepermissions", 3))));
                    builder.AppendLine(CreateItem(C("Expand", " permissions"), this.ResolveUrl(Urls.FormatUrl("rolepermissions", 4))));
                }

                builder.AppendLine("</dl>");
            }
            #endregion

            #region Plugins && Application
            // The Plugin section is shown only if HasPermission finds a HasOperate plugin the user
            // holds rights on. After that, enabled plugins without HasOperate list all their
            // menus. HasOperate plugins list only the menus whose PermissionFlag validates.
            if (HasPermission())
            {
                builder.AppendLine("<dl>");

                builder.AppendLine("<dt>" + ResourceLoader.GetString("Plugin") + "</dt>");

                var items = PluginConfig.GetConfig().Items;
                foreach (PluginItem item in items)
                {
                    if (item.Enabled && item.HasMenu)
                    {
                        foreach (PluginMenu menu in item.ChildMenus)
                        {
                            if (!item.HasOperate || Permissions.Validate(item.PermissionId, menu.PermissionFlag))
                            {
                                builder.AppendLine(CreateItem(ResourceLoader.Replace(menu.Name), this.ResolveUrl(menu.Url)));
                            }
                        }
                    }
                }

                builder.AppendLine("</dl>");
            }

            // The platform section needs both HasAppPermission and appsettings platform equal to
            // 1. Its header is a fixed string, not a resource lookup.
            if (HasAppPermission() && MetaConfig.GetSection("appsettings").GetInt("platform") == 1)
            {
                builder.AppendLine("<dl>");

                builder.AppendLine("<dt>平台</dt>");

                //已经注册的应用
                var plugs = PluginConfig.GetConfig().Apps;
                foreach (var item in plugs)
                {
                    if (item.Enabled && item.HasMenu)
                    {
                        foreach (PluginMenu menu in item.ChildMenus)
                        {
                            if (!item.HasOperate || Permissions.Validate(item.PermissionId, menu.PermissionFlag))
                            {
                                builder.AppendLine(CreateItem(ResourceLoader.Replace(menu.Name), this.ResolveUrl(menu.Url)));
                            }
                        }
                    }
                }

                //平台应用菜单
                if (Permissions.Validate(ConstIds.Global, OID.Business))
                {
                    // Global/Business users also get one installapp link per class returned by
                    // AppServer.GetClass. Each link is formatted with the class Id.
                    var apps = Meta.Platform.AppServer.GetClass();
                    foreach (var item in apps.Values)
                    {
                        builder.AppendLine(CreateItem(item.Name, this.ResolveUrl(Urls.FormatUrl("installapp", item.Id))));
                    }
                }

                builder.AppendLine("</dl>");
            }
            #endregion

            // Written in a single call, so the div holds either the full menu or, for non-admins,
            // nothing.
            writer.Write(builder.ToString());
        }

        /// <summary>
        /// 是否存在应用级别权限
        /// </summary>
        public bool HasAppPermission()
        {
            // Global/Business alone is enough and skips the app scan.
            if (Permissions.Validate(ConstIds.Global, OID.Business))
            {
                return true;
            }

            // Otherwise the method returns true as soon as any app marked HasOperate has any
            // permission on its PermissionId. Apps without HasOperate never count, and an empty
            // Apps list gives false.
            List<IPluginType> ps = new List<IPluginType>();
            List<PluginItem> list = new List<PluginItem>();
            list.AddRange(PluginConfig.GetConfig().Apps);
            foreach (var item in list)
            {
                if (item.HasOperate) ps.Add(item);
            }

            foreach (var p in ps)
            {
                if (Permissions.HasPermission(p.PermissionId)) return true;
            }

            return false;
        }

        /// <summary>
        /// True if the user holds any permission in the menu's PermissionId area; the flags of its
        /// child menus are not looked at here.
        /// </summary>
        public bool HasMenuPermission(MainMenuItem menu)
        {
            return Permissions.HasPermission(menu.PermissionId);
        }

        /// <summary>
        /// Same scan as HasAppPermission but over PluginConfig.Items and without the
        /// Global/Business shortcut. With no HasOperate items the result is false.
        /// </summary>
        public bool HasPermission()
        {
            List<IPluginType> ps = new List<IPluginType>();
            List<PluginItem> list = new List<PluginItem>();
            list.AddRange(PluginConfig.GetConfig().Items);
            foreach (var item in list)
            {
                if (item.HasOperate) ps.Add(item);
            }

            foreach (var p in ps)
            {
                if (Permissions.HasPermission(p.PermissionId)) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true at the first child whose PermissionFlag validates against id. A group with
        /// no children gives false and is hidden by RenderContents.
        /// </summary>
        public bool HasMenuPermission(MenuGroup group, int id)
        {
            foreach (PluginMenu menu in group.Childs)
            {
                if (Permissions.Validate(id, menu.PermissionFlag)) return true;
            }

            return false;
        }

        /// <summary>
        /// Wraps one link in a dd. If ShowTab is on and the URL has no "javascript:" in it, the
        /// href calls top.createtab with the caption and URL as string arguments, which gives
        /// &lt;dd&gt;&lt;a
        /// href='javascript:top.createtab("Tasks","u")'&gt;Tasks&lt;/a&gt;&lt;/dd&gt; for text
        /// Tasks and URL u. Otherwise it is a plain href with target set to Target.
        /// </summary>
        private string CreateItem(string text, string url)
        {
            string s = "<dd><a href='";
            // The IndexOf test means a URL that is already a javascript: link is used as a plain
            // href and never wrapped in createtab.
            if (url.IndexOf("javascript:") == -1 && SiteConfig.GetConfig().ShowTab)
            {
                s += "javascript:top.createtab(\"" + text + "\",\"" + url + "\")'>";
            }
            else
            {
                s += url + "' target='" + Target + "'>";
            }
            s += text;
            s += "</a></dd>";
            return s;
        }
    }
}
