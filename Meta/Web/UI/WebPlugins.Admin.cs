/*
 * Admin-side controls. AdminDB binds the database page template: it runs the access check, finds
 * its buttons by ID, wires backup and restore on the configured path, SQL execution, watcher
 * start, stop and log export, log download and machine key reset, and adds a site map node.
 * ToolBar renders a list of admin links chosen by permission, as plain URLs or top.createtab calls
 * when tabs are on. ChannelTree builds a session-cached tree of manageable channels, ListSet
 * round-trips list options through the q query value, and UserGroupTypeList is a localized
 * dropdown for UserGroupType.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Meta.Controls;
using Meta.Generating;
using Meta.Web;
using System.Web;
using System.Web.UI;
using Meta.Passport;
using Meta.Contents;
using System.Collections;
using System.Web.UI.HtmlControls;
using Meta.Diagnostics;
using System.Web.UI.WebControls;
using Meta.Data;
using System.IO;

namespace Meta.Web.UI
{
    public class AdminDB : BaseTemplateControl
    {
        private Button backup;
        private Button restore;
        private TextBox path;
        private Label fileName;
        private Button start;
        private Button stop;
        private Button log;
        private Button download;
        private TextBox sqltext;
        private Button sql;
        private Button machineKey;

        public AdminDB()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("admindb.ascx");
        }

        protected override void AttachChildControls()
        {
            

            Permissions.AccessCheck(9002, 3);//数据库权限

            // Controls are looked up in the template by ID. Only sql, download, fileName and
            // machineKey are null-checked below; backup, restore, path, start, stop and log are
            // used directly and must exist in the template.
            backup = this.FindControl("backup") as Button;
            restore = this.FindControl("restore") as Button;
            path = this.FindControl("path") as TextBox;
            fileName = this.FindControl("fileName") as Label;
            start = this.FindControl("start") as Button;
            stop = this.FindControl("stop") as Button;
            log = this.FindControl("log") as Button;
            download = this.FindControl("download") as Button;
            machineKey= this.FindControl("machineKey") as Button;

            sqltext = this.FindControl("sqltext") as TextBox;
            sql = this.FindControl("sql") as Button;
            if (sql != null)
            {
                // The text box content goes unchanged to DataHelper.ExecuteSql; both success and
                // any exception message are reported in a message box.
                this.sql.Click += delegate(object sender, EventArgs e)
                {
                    try
                    {
                        DataHelper.ExecuteSql(sqltext.Text);
                        PageHelper.ShowMessageBox("执行成功！");
                    }
                    catch (Exception ex)
                    {
                        PageHelper.ShowMessageBox(ex.Message);
                    }
                };
            }


            // Only the button that moves the watcher out of its current state is enabled and
            // wired, so a click always toggles it. When Watcher.EnableWatching is false, both
            // buttons are disabled and neither gets a handler.
            if (Watcher.EnableWatching)
            {
                if (Watcher.Instance().IsStart)
                {
                    start.Enabled = false;
                    stop.Enabled = true;
                    stop.Click += new EventHandler(stop_Click);
                }
                else
                {
                    stop.Enabled = false;
                    start.Enabled = true;
                    start.Click += new EventHandler(start_Click);
                }
            }
            else 
            {
                start.Enabled = false;
                stop.Enabled = false;
            }
            log.Click += new EventHandler(log_Click);

            // The path box is filled from the site config only on first load, so a path typed by
            // the user survives the postback that runs backup or restore.
            if (!this.Page.IsPostBack)
            {
                path.Text = SiteConfig.GetConfig().DataBackupPath;
            }

            backup.Click += new EventHandler(backup_Click);
            restore.Click += new EventHandler(restore_Click);

            if (download != null)
            {
                download.Click += delegate(object sender, EventArgs e)
                {
                    // Log.Logfile fills logcontext through the ref argument and returns the log
                    // file path, whose file name becomes the download name.
                    string logcontext = "";
                    string logfile = Log.Logfile(ref logcontext);
                    PageHelper.Export(System.IO.Path.GetFileName(logfile), logcontext);
                };
            }

            
            if (fileName != null)
            {
                fileName.Text = Log.Logfile();
            }

            if (machineKey != null)
            {
                machineKey.Click += delegate(object sender, EventArgs e)
                {
                    string error = "";
                    // On success the response is redirected to the adminlogin URL; otherwise a
                    // fixed failure message is shown.
                    if (AppSettings.SetMachineKey(ref error))
                    {
                        System.Web.HttpContext.Current.Response.Redirect(Urls.GetUrl("adminlogin"));
                    }
                    else
                    {
                        PageHelper.ShowMessageBox(this.Page, "操作失败!");
                    }
                };
            }

            SiteMap.AddNode(GetLang("database", " manage"));
        }

        void log_Click(object sender, EventArgs e)
        {
            // Sends the watcher's log text as a download named watche.txt.
            PageHelper.Export("watche.txt", Watcher.Instance().GetLogText());
        }

        /// <summary>
        /// Besides starting the watcher, this stores enableWatching as 1 under Watching through
        /// MetaConfig and flips the button states for the rendered page; stop_Click does the
        /// reverse with 0.
        /// </summary>
        void start_Click(object sender, EventArgs e)
        {
            stop.Enabled = true;
            start.Enabled = false;
            MetaConfig.SetValue("Watching", "enableWatching", "1");
            Watcher.Instance().Start();
        }

        void stop_Click(object sender, EventArgs e)
        {
            stop.Enabled = false;
            start.Enabled = true;
            MetaConfig.SetValue("Watching", "enableWatching", "0");
            Watcher.Instance().Stop();
        }

        void restore_Click(object sender, EventArgs e)
        {
            try
            {
                // The typed path is mapped to a physical path before the provider restores from
                // it; backup uses the same mapping.
                ContentDataProvider.Instance().Restore(MContext.MapPath(path.Text));
                PageHelper.ShowDialog("数据库恢复成功!", this.Page);
            }
            catch (Exception ex)
            {
                // Single quotes are removed from the message before it goes to the error page;
                // backup does the same.
                PageHelper.RedirectErrorPage(ex.Message.Replace("'",""));
            }
        }

        void backup_Click(object sender, EventArgs e)
        {
           
            try
            {
                ContentDataProvider.Instance().Backup(MContext.MapPath(path.Text));
                PageHelper.ShowDialog("数据库备份成功!", this.Page);
            }
            catch(Exception ex)
            {
                PageHelper.RedirectErrorPage(ex.Message.Replace("'", ""));
            }
        }
    }

    public class ToolBar : WebControl
    {
        /// <summary>
        /// Renders as a ul element, and each link is written inside its own li.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Ul;
            }
        }

        /// <summary>
        /// Frame or window name set on every link except the site file dialog link; empty by
        /// default.
        /// </summary>
        public string Target
        {
            get
            {
                object o = ViewState["Target"];
                if (o != null)
                    return (string)o;
                return "";
            }
            set
            {
                ViewState["Target"] = value;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Users who are not logged-in admins get an empty ul, because only the contents are
            // skipped here.
            if (!Validator.IsLoginAdminUser())
                return;

            // With ShowTab on, each tab-aware link becomes a javascript top.createtab call that
            // takes the link text and the resolved URL, instead of the plain URL.
            bool tab = SiteConfig.GetConfig().ShowTab;

            bool ctypeAllow = false;
            HyperLink link;
            //内容管理
            List<PluginItem> items = ContentConfig.GetConfig().Items;
            writer.Write("<li>");
            link = new HyperLink();
            link.Text = ResourceLoader.GetString("Manage", " contents");
            // ctypeAllow needs at least one content plugin and the Manage right checked with id
            // -1.
            if (items.Count > 0 && Validator.HasAllow(-1, (int)Accesstypes.Manage))
                ctypeAllow = true;


            string url;
            // Without that right, the link goes to mycontents for the first plugin's ID, or -1
            // when there are no plugins, with 1. With it, the link goes to the contentlist URL for
            // -1 with the first plugin's ID as t. items[0] is read only when items is non-empty,
            // because ctypeAllow implies a non-empty list.
            if (!ctypeAllow)
            {
                url = Urls.FormatUrl("mycontents", items.Count > 0 ? items[0].ID : -1, 1);
            }
            else
            {
                url = Urls.FormatUrl("contentlist", -1) + "?t="+items[0].ID;
            }

            if (!tab)
            {
                link.NavigateUrl = url;
            }
            else
            {
                link.NavigateUrl = "javascript:top.createtab('" + link.Text + "','" + this.ResolveUrl(url) + "')";
            }
            link.Target = Target;
            link.RenderControl(writer); 
            writer.Write("</li>");
            //内容审核
            writer.Write("<li>");
            link = new HyperLink();
            link.Text = ResourceLoader.GetString("Approve", " contents");
            if (!tab)
            {
                link.NavigateUrl = Urls.FormatUrl("mycontents", -1, -1);
            }
            else
            {
                link.NavigateUrl = "javascript:top.createtab('" + link.Text + "','" + this.ResolveUrl(Urls.FormatUrl("mycontents", -1, -1)) + "')";
            }
            link.Target = Target;
            link.RenderControl(writer);
            writer.Write("</li>");
            //评论管理
            if (Permissions.Validate(9003, 2))
            {
                writer.Write("<li>");
                link = new HyperLink();
                link.Text = ResourceLoader.GetString("Manage", " comment");
                if (tab)
                {
                    link.NavigateUrl = "javascript:top.createtab('" + link.Text + "','" + this.ResolveUrl(Urls.GetUrl("commentlist")) + "')";
                }
                else
                {
                    link.NavigateUrl = Urls.GetUrl("commentlist");
                }
                link.Target = Target;
                link.RenderControl(writer);
                writer.Write("</li>");
            }

            //管理模板
            if (Permissions.HasPermission(9005))
            {
                writer.Write("<li>");
                link = new HyperLink();
                link.Text = ResourceLoader.GetString("Templets", "Manage");
                if (!tab)
                {
                    link.NavigateUrl = Urls.GetUrl("themes");
                }
                else
                {
                    link.NavigateUrl = "javascript:top.createtab('" + link.Text + "','" + this.ResolveUrl(Urls.GetUrl("themes")) + "')";
                }
                link.Target = Target;
                link.RenderControl(writer);
                writer.Write("</li>");
            }
            //管理站点文件
            if (Permissions.Validate(9002, 1))
            {
                writer.Write("<li>");
                link = new HyperLink();
                link.Text = ResourceLoader.GetString("Site", " file");
                // The site file link always opens a 760 by 520 div dialog, whatever ShowTab is,
                // and gets no Target.
                link.NavigateUrl = "javascript:" + DivDialog.GetDialogScript(this.ResolveUrl(Urls.GetUrl("sitefiles")), 760, 520);
                link.RenderControl(writer);
                writer.Write("</li>");
            }
            //更新页面
            if (Permissions.Validate(9003, 1))
            {
                writer.Write("<li>");
                link = new HyperLink();
                link.Text = ResourceLoader.GetString("Update", " page");
                // The update link always calls top.showgenerator, whatever ShowTab is.
                link.NavigateUrl = "javascript:top.showgenerator()";
                link.Target = Target;
                link.RenderControl(writer);
                writer.Write("</li>");
            }
        }

        private void SetLink(HyperLink link)
        {
            link.Attributes.Add("onclick", "return false;");
            link.Style.Add("color", "#A6AFB8");
        }
    }

    public class ChannelTree : TreeView, ITemplate
    {
        /// <summary>
        /// Clearing the session entry makes the next Instance call build a fresh tree.
        /// </summary>
        public static void ResetTree()
        {
            HttpContext.Current.Session[Channel_Tree_Key] = null;
        }

        /// <summary>
        /// Returns the tree cached in session state, creating and storing one on first use. Its
        /// nodes and URLs therefore reflect the channels and rights at the time it was built.
        /// </summary>
        public static ChannelTree Instance()
        {
            ChannelTree tree = HttpContext.Current.Session[Channel_Tree_Key] as ChannelTree;
            if (tree == null)
            {
                tree = new ChannelTree();
                HttpContext.Current.Session[Channel_Tree_Key] = tree;
            }
            return tree;
        }

        public ChannelTree()
        {
            ExpandImageUrl = "../styles/expand.gif";
            CollapseImageUrl = "../styles/collapse.gif";
            NoExpandImageUrl = "../styles/html.gif";

            this.NodeStyle.NodeSpacing = 2;

            // The whole tree is built once, here, starting from the channels listed under -1.
            FillTree(Nodes, Channels.GetChannels(-1));
        }

        private void FillTree(TreeNodeCollection nodes, List<Channel> cns)
        { 
            foreach(Channel c in cns)
            {
                // A channel without the Manage right is skipped together with its whole subtree,
                // because recursion happens only for channels that get a node.
                if (!Validator.HasAllow(c.ChannelId, (int)Accesstypes.Manage))
                    continue;
                TreeNode node = new TreeNode();
                node.Text = c.ChannelName;
                // The node is added before its URL is decided, so the only-index branch below can
                // take it out again.
                nodes.Add(node);

                bool tab = SiteConfig.GetConfig().ShowTab;
                List<Channel> children = Channels.GetChannels(c.ChannelId);

                // A content type with a registered plugin gets a link to its content list or, for
                // only-index channels, to the edit page of the side page's content. A content type
                // with no plugin gets the no-html image and can only expand when it has children.
                // No content type (-1) makes the node not selectable at all.
                if (c.ContentType != -1)
                {
                    PluginItem item = ContentConfig.GetConfig().Get(c.ContentType);
                    if (item != null)
                    {
                        if (!c.OnlyIndex)
                        {
                            if (!tab)
                            {
                                node.NavigateUrl = Urls.FormatUrl("contentlist", c.ChannelId);
                            }
                            else
                            {
                                node.NavigateUrl = "javascript:top.createtab('" + C("Manage", " contents") + "','" + this.ResolveUrl(Urls.FormatUrl("contentlist", c.ChannelId)) + "');";
                            }
                        }
                        else
                        {
                            Sidepage p = c.GetPage();
                            // A side page that is missing or has no content takes the node out of
                            // the tree, so that channel and its subtree are not shown.
                            if (p == null || p.GetContent() == null)
                            {
                                node.ToolTip = "未设置页面或页面无内容类型";
                                nodes.Remove(node);
                            }
                            else if (!tab)
                            {
                                node.NavigateUrl = Urls.FormatUrl("contentedit", c.ChannelId) + "&gid=" + p.GetContent().ContentId;
                            }
                            else
                            {
                                node.NavigateUrl = "javascript:top.createtab('" + C("Manage", " contents") + "','" + this.ResolveUrl(Urls.FormatUrl("contentedit", c.ChannelId) + "&gid=" + p.GetContent().ContentId) + "');";
                            }
                        }
                        // A linked node with children both selects and expands on click, and its
                        // link targets mainFrame.
                        if (children.Count > 0)
                        {
                            node.SelectAction = TreeNodeSelectAction.SelectExpand;
                        }
                        node.Target = "mainFrame";
                    }
                    else
                    {
                        if (children.Count > 0)
                        {
                            node.SelectAction = TreeNodeSelectAction.Expand;
                        }
                        else
                        {
                            node.SelectAction = TreeNodeSelectAction.None;
                        }
                        node.ImageUrl = "../styles/nohtml.gif";
                        node.ImageToolTip = "Not set content types";
                    }
                }
                else
                {
                    node.SelectAction = TreeNodeSelectAction.None;
                    node.ImageUrl = "../styles/nohtml.gif";
                    node.ImageToolTip = "Not set content types";
                }
                

                if (children.Count > 0)
                {
                   FillTree(node.ChildNodes, children);
                }

                // Runs after the children are filled, so the node and its whole subtree start
                // collapsed.
                node.CollapseAll();
            }


        }

        private string C(params string[] s)
        {
            return ResourceLoader.GetString(s);
        }

        private static string Channel_Tree_Key = "__my_channel_tree";
 
        #region ITemplate Members

        /// <summary>
        /// Adds this same instance to the container, so the session-cached tree acts as its own
        /// template.
        /// </summary>
        public void InstantiateIn(Control container)
        {
            container.Controls.Add(this);
        }

        #endregion
    }

    public class ListSet
    {
        private bool find;
        public bool ShowSearch
        {
            get
            {
                return find;
            }
        }

        private bool enumlist;
        public bool ShowEnumList
        {
            get
            {
                return enumlist;
            }
        }

        private string enumType;
        public string EnumType
        {
            get
            {
                return enumType;
            }
        }

        /// <summary>
        /// Parses q of the form f-1|e-1|t-Name by splitting on '|' and then on '-'. Pieces that do
        /// not give exactly two parts, such as x or t-a-b, are ignored. Without an HTTP context,
        /// every field keeps its default.
        /// </summary>
        public ListSet()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return;
            HttpRequest request = context.Request;
            string query = request.QueryString["q"] ?? "";
            string[] ss = query.Split('|');
            Hashtable hash = new Hashtable();
            foreach (string s in ss)
            {
                string[] pair = s.Split('-');
                if (pair.Length == 2)
                {
                    hash.Add(pair[0], pair[1]);
                }
            }

            this.find = Meta.TypeParse.ToBoolean(hash["f"], false);
            this.enumlist = Meta.TypeParse.ToBoolean(hash["e"], false);
            if (this.enumlist)
                this.enumType = hash["t"].ToString();
        }

        /// <summary>
        /// Writes the format the constructor reads: f and e as 1 or 0, and t only when the enum
        /// list is shown, for example f-0|e-1|t-Status.
        /// </summary>
        public override string ToString()
        {
            string query = "f-" + (this.find ? "1" : "0") + "|e-" + (this.ShowEnumList ? "1" : "0");
            if (this.ShowEnumList)
            {
                query += "|t-" + this.EnumType;
            }
            return query;
        }
    }

    public class UserGroupTypeList : EnumDropDownList, IValue
    {
        protected override Type GetEnumType()
        {
            return typeof(UserGroupType);
        }

        /// <summary>
        /// Each enum item's text is replaced by its localized string before the base InaserItem
        /// handles it.
        /// </summary>
        protected override void InaserItem(ListItem item)
        {
            item.Text = ResourceLoader.GetString(item.Text);
            base.InaserItem(item);
        }

        public UserGroupType UserGroupType
        {
            get
            {
                // SelectedValue holds the enum's integer value as text; an empty or non-numeric
                // selection makes int.Parse throw.
                return (UserGroupType)int.Parse(this.SelectedValue);
            }
            set
            {
                this.SelectedValue = ((int)value).ToString();
            }
        }

        #region IValue Members

        public void SetParam(object o)
        {
            
        }

        /// <summary>
        /// Value reads and writes through UserGroupType, so a value being set must unbox to
        /// UserGroupType.
        /// </summary>
        public object Value
        {
            get
            {
                return this.UserGroupType;
            }
            set
            {
                this.UserGroupType = (UserGroupType)value;
            }
        }

        #endregion
    }
}
