/*
 * Lets an administrator regenerate static HTML for the site: the index page, static template
 * pages, specials, and the channel pages and content for one level of the channel tree.
 * AttachChildControls checks the HtmlAdmin permission and reads parentId from the query string. It
 * then wires the buttons and grid, binds the grid to that level's channels and builds a breadcrumb
 * up the parent chain. Grid row links either post back to gridView_RowCommand or, for content, run
 * a client callback that RaiseCallbackEvent turns into a registered TaskBuildContents. parentId is
 * read once per request and is shared by the binding, breadcrumb and up-button code.
 */
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.UI.User;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace FendeVo.Publishing
{
    /// <summary>
    /// Implements ICallbackEventHandler so the build-content link can register work through a
    /// client callback without a full postback. OnPreRender emits the script that starts the
    /// callback.
    /// </summary>
    public class Builder : Meta.Web.Controls.BaseTemplateControl,ICallbackEventHandler
    {
        private GridView gridView;
        private Button btUp;
        /// <summary>
        /// Channel whose children are listed. It is read from the query string on every request;
        /// values of -1 or lower are treated as the top level.
        /// </summary>
        private int parentId;
        private Button buildindex;
        private Button buildpage;
        private Button buildcontent;
        private Button buildspecial;
        /// <summary>
        /// When checked, the special and channel-page builds also cover the channels returned by
        /// GetChannels for the chosen channel, not just the channel itself.
        /// </summary>
        private CheckBox all;
        /// <summary>
        /// Returned to the client by GetCallbackResult. The client handler build_response ignores
        /// its arguments and only shows an alert.
        /// </summary>
        string last = "";
        public Builder()
        {
            this.FileUrl = "skins/builder.ascx";
        }
        protected override void AttachChildControls()
        {
            // The permission check comes before any control lookup, so nothing below runs ahead of
            // it.
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.HtmlAdmin);
            gridView = this.FindControl("gridView") as GridView;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            parentId = MContext.Current.GetIntFromQueryString("parentId");
            buildindex = this.FindControl("buildindex") as Button;
            buildpage = this.FindControl("buildpage") as Button;
            buildcontent = this.FindControl("buildcontent") as Button;
            buildspecial = this.FindControl("buildspecial") as Button;
            all = this.FindControl("all") as CheckBox;
            btUp = this.FindControl("btUp") as Button;
            // Going up only applies when a parent channel is being viewed, so at the top level the
            // button is disabled.
            btUp.Enabled = parentId > -1;
            btUp.Click += new EventHandler(btUp_Click);
            buildindex.Click += new EventHandler(buildindex_Click);
            buildpage.Click += new EventHandler(buildpage_Click);
            buildcontent.Click += new EventHandler(buildcontent_Click);
            buildspecial.Click += new EventHandler(buildspecial_Click);
            // The grid is bound on every request, including postbacks, so row commands read
            // DataKeys and rows from the same channel list.
            this.GridDataBind();
            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle), Urls.GetUrl("build"));
            if (parentId > -1)
            {
                System.Collections.Specialized.NameValueCollection urls = new System.Collections.Specialized.NameValueCollection();
                int _parentId = parentId;
                // Walks from the current channel up to the root, collecting each channel's name
                // and its build URL; the walk ends at a ParentId of -1.
                while (_parentId > -1)
                {
                    Meta.Portal.Channels.Channel channel = Meta.Portal.Channels.ChannelManager.GetChannel(_parentId);
                    // A missing channel ends the walk, so a dangling ParentId gives a shorter
                    // trail instead of a null dereference.
                    if (channel == null) break;
                    urls.Add(channel.ChannelName, Urls.GetUrl("build") + "?parentid=" + _parentId);
                    _parentId = channel.ParentId;
                }
                // The walk collected nodes from the current channel upward, so iterating backwards
                // adds them root first. Example: parentId=7, channel 7 has parent 3 and channel 3
                // has parent -1. urls then holds 7, 3, and the site map gets 3, then 7.
                for (int i = urls.Count - 1; i > -1; i--)
                {
                    SiteMap.AddNode(urls.Keys[i], urls[i]);
                }
            }
        }

        /// <summary>
        /// Builds each Single-style special listed for channel -1. If all is checked, it also
        /// builds the specials of each channel from GetChannels(-1, false). The count in the
        /// success dialog is that of the first list only.
        /// </summary>
        void buildspecial_Click(object sender, EventArgs e)
        {
            try
            {
                List<Special> specials = SpecialManager.GetSpecials(-1, DisplayStyle.Single);
                foreach (Special special in specials)
                    special.Build();
                if (all.Checked)
                {
                    List<Channel> channels = ChannelManager.GetChannels(-1, false);
                    foreach (Channel channel in channels)
                    {
                        List<Special> specs = SpecialManager.GetSpecials(channel.ChannelId, DisplayStyle.Single);
                        foreach (Special special in specs)
                            special.Build();
                    }
                }
                Messages.ShowDialog(MContext.GetString("buildsuccess") + ":" + specials.Count.ToString());
            }
            catch (Exception ex) { Messages.RedirectErrorPage(ex.Message); }

        }
        /// <summary>
        /// Any exception during the build sends the user to the error page with its message, so the
        /// success dialog is shown only when the build completes.
        /// </summary>
        void buildindex_Click(object sender, EventArgs e)
        {
            try
            {
                BuildHtml.BuildIndexPage();
                Messages.ShowDialog(MContext.GetString("buildsuccess"));
            }
            catch (Exception ex) { Messages.RedirectErrorPage(ex.Message); }
        }
        /// <summary>
        /// Content is not built here; the button only navigates to the side page list.
        /// </summary>
        void buildcontent_Click(object sender, EventArgs e)
        {
            MContext.Current.Redirect(Urls.GetUrl("sidepagelist"));
        }

        void buildpage_Click(object sender, EventArgs e)
        {
            try
            {
                List<EnumItem> items = Enumerations.GetEnums("sys_templatetheme");
                // Fallback theme id, used when no item of the sys_templatetheme enumeration has
                // the text "default" (compared after lower-casing).
                int defaultTheme = 5;
                foreach (EnumItem item in items)
                {
                    if (item.Text.ToLower() == "default")
                    {
                        defaultTheme = item.Id;
                        break;
                    }
                }
                int themeId = GeneralConfig.GetIntFromSettings("templatetheme");
                List<TemplatePage> tpages = Templates.GetTemplatePages(themeId, -1);
                List<TemplatePage> lpages = Templates.GetTemplatePages(defaultTheme, -1);
                // Static pages of the configured theme are built first. Static pages of the
                // default theme follow only when Templates.InStaticArray reports no match for them
                // in tpages.
                foreach (TemplatePage tpage in tpages)
                {
                    if (tpage.IsStaticPage)
                        BuildHtml.BuildStaticPage(tpage);
                }
                foreach (TemplatePage lpage in lpages)
                {
                    if (lpage.IsStaticPage && !Templates.InStaticArray(tpages, lpage))
                        BuildHtml.BuildStaticPage(lpage);
                }
                Messages.ShowDialog(MContext.GetString("buildsuccess"));
            }
            catch (Exception ex) { Messages.RedirectErrorPage(ex.Message); }
        }

        /// <summary>
        /// Redirects one level up. Example: viewing parentId=7, whose parent is 3, goes to
        /// build?parentId=3; if channel 7's parent is -1, it goes to the bare build URL, which is
        /// the top level.
        /// </summary>
        void btUp_Click(object sender, EventArgs e)
        {
            if (parentId > -1)
            {
                Channel channel = ChannelManager.GetChannel(parentId);
                if (channel != null)
                {
                    string url = Urls.GetUrl("build");
                    if (channel.ParentId > -1)
                    {
                        url += "?parentId=" + channel.ParentId;
                    }
                    Context.Response.Redirect(url);
                }

            }
        }
        /// <summary>
        /// For a ButtonField, CommandArgument is the row index, and DataKeys map that index to the
        /// row's ChannelId. Each branch acts on that channel, and the grid is rebound at the end at
        /// the same parentId level.
        /// </summary>
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            int index = int.Parse(e.CommandArgument.ToString());
            int channelId = int.Parse(gridView.DataKeys[index].Value.ToString());

            if (e.CommandName == "buildpage")
            {
                try
                {
                    Channel channel = ChannelManager.GetChannel(channelId);
                    channel.BuildChannelPage();
                    // With all checked, the channels returned by GetChannels(channelId, false) are
                    // built as well as the clicked channel.
                    if (all.Checked)
                    {
                        List<Channel> channels = ChannelManager.GetChannels(channel.ChannelId, false);
                        foreach (Channel child in channels)
                            child.BuildChannelPage();
                    }
                }
                catch (Exception ex) { Messages.RedirectErrorPage(ex.Message); }
                Messages.ShowDialog(MContext.GetString("buildsuccess"));
            }
            else if (e.CommandName == "buildcontent")
            {
                try
                {
                    ChannelManager.GetChannel(channelId);
                    // The page index comes from this row's pageindex text box, which RowDataBound
                    // fills with 0. The task is then handed to AsyncTaskManager instead of being
                    // built inside this request.
                    TextBox defineControl = gridView.Rows[index].FindControl("pageindex") as TextBox;
                    int pageIndex = Utils.ToInt(defineControl.Text, 1);
                    TaskBuildContents task = new TaskBuildContents(channelId, pageIndex);
                    AsyncTaskManager.Instance().RegistTask(task, "生成页面");
                }
                catch (Exception ex) { Messages.RedirectErrorPage(ex.Message); }
            }
            else if (e.CommandName == "manage")
            {
                // Drills down: the page reloads with this channel as parentId, so the grid lists
                // its children.
                Context.Response.Redirect(Urls.GetUrl("build") + "?parentid=" + channelId);
            }
            else if (e.CommandName == "buildspecial")
            {
                try
                {
                    List<Special> specials = SpecialManager.GetSpecials(channelId, DisplayStyle.Single);
                    foreach (Special special in specials)
                        special.Build();
                    if (all.Checked)
                    {
                        List<Channel> channels = ChannelManager.GetChannels(channelId, false);
                        foreach (Channel channel in channels)
                        {
                            List<Special> specs = SpecialManager.GetSpecials(channel.ChannelId, DisplayStyle.Single);
                            foreach(Special spec in specs)
                                spec.Build();
                        }
                    }
                    Messages.ShowDialog(MContext.GetString("buildsuccess"));
                }
                catch (Exception ex) { Messages.RedirectErrorPage(ex.Message); }

            }
            else if (e.CommandName == "href")
            {
                string url = "";
                Channel channel = ChannelManager.GetChannel(channelId);
                // NavigateUrl is used as a format string with the channel id as {0}; for channel
                // 12, "list.aspx?id={0}" gives "list.aspx?id=12". Without NavigateUrl, the URL is
                // the channel path plus "/" and ChannelPage.
                if (!string.IsNullOrEmpty(channel.NavigateUrl))
                    url = string.Format(channel.NavigateUrl, channelId);
                else
                    url = ChannelManager.ChannelPath(channel) + "/" + channel.ChannelPage;
                
                // ResolveUrl maps an app-relative "~/" path to a browser path.
                // JavaScriptStringEncode escapes quotes so the URL stays inside the single-quoted
                // argument of the window.open script written to the response.
                url = ResolveUrl(url);
                 this.Page.Response.Write("<script type='text/javascript'>window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(url) + "')</script>");
            }
            GridDataBind();

        }
         /// <summary>
         /// Registers the callback script once per page, keyed by this type's full name. The
         /// [DoCallback] placeholder is replaced with ASP.NET's client callback call, which sends
         /// the JavaScript variable flag to RaiseCallbackEvent and passes the result to
         /// build_response.
         /// </summary>
         protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string key = this.GetType().FullName;
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key,
                    script.Replace("[DoCallback]", this.Page.ClientScript.
                                GetCallbackEventReference(this, "flag", "build_response", null)));
            }
        }

        /// <summary>
        /// __build joins the channel id and the text box value as "cid:pageindex". It greys the
        /// link and replaces its href with an alert ("the same task is already running") so a
        /// second click does not register another task until the page reloads. build_response says
        /// generation has started and can be followed in task management.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
function build_response(args,context){  
  alert('已经开始生成,在任务管理中查看情况!');  
} 
function __build(cid,ce,pe)
{
    var flag = cid+':'+ document.getElementById(pe).value;
    document.getElementById(ce).style.color = '#696969';    
    document.getElementById(ce).href='javascript:alert(""相同的任务已在执行!"");';
    [DoCallback];      
}
</script>";
        /// <summary>
        /// Styles rows for hover and points each build-content link at the client __build function
        /// instead of a postback.
        /// </summary>
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                TextBox defineControl = e.Row.FindControl("pageindex") as TextBox;
                if (defineControl != null)
                {
                    defineControl.Width = 30;
                    // Every row's page index starts at 0, and this is the value __build sends
                    // unless the user changes it.
                    defineControl.Text = "0";
                }
                // Cell 5 is the build-content HyperLinkField and cell 0 is the channel id,
                // following the column order in InitGridView. The link passes the id, the link's
                // client id and the text box's client id, which __build uses to read the index and
                // disable the link.
                HyperLink hl = e.Row.Cells[5].Controls[0] as HyperLink;
                hl.NavigateUrl = "javascript:__build('" + e.Row.Cells[0].Text + "','" + hl.ClientID + "','" + defineControl.ClientID + "')";
            }
        }

        /// <summary>
        /// Columns are rebuilt before each bind, so the layout is recreated in code on every
        /// request.
        /// </summary>
        protected void GridDataBind()
        {
            this.InitGridView();
            gridView.DataSource = ChannelManager.GetChannels(parentId);
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            // gridView_RowDataBound relies on this column order (cell 0 is the id, cell 5 is the
            // build-content link). Inserting a column before them shifts those indices.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // DataKeys supply the ChannelId that gridView_RowCommand reads by row index.
            gridView.DataKeyNames = new string[] { "ChannelId" };
            BoundField bndField = new BoundField();
            bndField.HeaderText = MContext.GetString("cpt_id");
            bndField.DataField = "ChannelID";
            bndField.ItemStyle.Width = 30;
            bndField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bndField);
            ButtonField button = new ButtonField();
            button.ButtonType = ButtonType.Link;
            button.CommandName = "href";
            button.HeaderText = MContext.GetString("cpt_name");
            button.DataTextField = "ChannelName";
            gridView.Columns.Add(button);
            ButtonField btnEdit = new ButtonField();
            btnEdit.ButtonType = ButtonType.Link;
            btnEdit.CommandName = "manage";
            btnEdit.Text = MContext.GetString("cmd_gotochilds");
            btnEdit.ItemStyle.Width = 60;
            btnEdit.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btnEdit);
            ButtonField btn = new ButtonField();
            btn.ButtonType = ButtonType.Link;
            btn.CommandName = "buildspecial";
            btn.Text = MContext.GetString("build_special");
            btn.ItemStyle.Width = 100;
            btn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btn);
            btn = new ButtonField();
            btn.ButtonType = ButtonType.Link;
            btn.CommandName = "buildpage";
            btn.Text = MContext.GetString("build_page");
            btn.ItemStyle.Width = 100;
            btn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btn);
            HyperLinkField link = new HyperLinkField();
            link.Text = MContext.GetString("build_content");
            link.ItemStyle.Width = 100;
            link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(link);
            TemplateField template = new TemplateField();
            // Each row gets a TextBox with id pageindex. RowDataBound and the buildcontent command
            // look it up by that id.
            template.ItemTemplate = new SimpleTemplate(typeof(TextBox), "pageindex");
            template.ItemStyle.Width = 30;
            template.HeaderText=MContext.GetString("pageindex") ;
            gridView.Columns.Add(template);
         }
        #region ICallbackEventHandler Members

        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent to get the string passed to the client's
        /// build_response.
        /// </summary>
        public string GetCallbackResult()
        {
            return last;
        }

        /// <summary>
        /// eventArgument is the flag built by __build as "channelId:pageIndex". For example, "12:3"
        /// registers a TaskBuildContents for channel 12 with page index 3, labelled 生成页面 ("generate
        /// pages").
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
           string flag=eventArgument;
           string[] args = flag.Split(':');
           int channelId = Utils.ToInt(args[0]);
           int pageIndex = Utils.ToInt(args[1]);
           TaskBuildContents task = new TaskBuildContents(channelId, pageIndex);
           AsyncTaskManager.Instance().RegistTask(task, "生成页面");
        }
        #endregion
    }
}
