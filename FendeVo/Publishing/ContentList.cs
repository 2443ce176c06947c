/*
 * Admin list of the articles in one channel, of the type named by the "code" query value, with
 * bulk actions on ticked rows: delete, approve, deny, move to another channel, set a special, set
 * a sort order, add recommendations and build static HTML pages. AttachChildControls resolves the
 * channel, finds the skin's controls, wires the handlers, checks list permission and binds the
 * grid. Each bulk handler checks its own permission, walks the rows whose first-cell checkbox is
 * ticked, reads that row's content id from DataKeys, applies its change and rebinds. GridDataBind
 * picks between a keyword search and a state-filtered listing, and InitGridView rebuilds the
 * columns whose positions gridView_RowDataBound relies on.
 */
namespace FendeVo.Publishing
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using System.Text;
    using System.Data;
    using FendeVo;
    using Meta.Web.Controls;
    using Meta.Controls;
    using Meta.Web.Configuration;
    using Meta;
    using Meta.Web.Common;
    using Meta.Web.Scripting;
    using Meta.Portal.Channels;
    using FendeVo.Controls;
    using Meta.Web;
    using Meta.Web.Security;
    using Meta.Passport;

    public class ContentList : BaseTemplateControl
    {
        public ContentList()
        {
            this.FileUrl = "skins/ContentList.ascx";
        }

        /// <summary>
        /// An unknown channelId leads to the error page; currChannel is used again at the end for
        /// the breadcrumb.
        /// </summary>
        protected override void AttachChildControls()
        {
            MContext context = MContext.Current;
            channelId = context.GetIntFromQueryString("channelId");
            typeCode = context.QueryString["code"];
            Meta.Portal.Channels.Channel currChannel = ChannelManager.GetChannel(channelId);
            if (currChannel == null)
            {
                Messages.RedirectErrorPage(new Meta.Web.Common.MetaException(ExceptionType.ChannelNotExist).Message);
            }
            gridView = this.FindControl("gridView") as GridView;
            toPage = this.FindControl("toPage") as Pagination;
            btSearch = this.FindControl("search") as Button;
            btDelete = this.FindControl("delete") as Button;
            btAllow = this.FindControl("allow") as Button;
            btDeny = this.FindControl("deny") as Button;
            btSpecial = this.FindControl("btSpecial")as Button;
            btTransfer = this.FindControl("btTransfer") as Button;
            buildlist = this.FindControl("buildlist") as CheckBox;
            allows = this.FindControl("allows") as CheckBox;
            buildindex = this.FindControl("buildindex") as Button;
            // buildindex and btTransfer may be absent from the skin; the other controls found here
            // are used without a null check, so the skin has to provide them.
            if (buildindex != null)
            {
                buildindex.Click += new EventHandler(buildindex_Click);
            }
            if (btTransfer != null)
            {
                btTransfer.Click += new EventHandler(btTransfer_Click);
            }
            recommendation=this.FindControl("recommendation") as Button;
            SortOrder = this.FindControl("SortOrder") as Button;
            listSortOrder = this.FindControl("listSortOrder") as NumberDropDownList;
            reIndex = this.FindControl("reIndex") as RecommendsCheckBoxList;
            listSpecial = this.FindControl("listSpecial") as SpecialDropDownList;
            btSpecial.Click += new EventHandler(btSpecial_Click);
            build = this.FindControl("build") as Button;
            txtKey = this.FindControl("txtKey") as TextBox;
            btAdd = this.FindControl("add") as Button;
            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            btSearch.Click += new EventHandler(btSearch_Click);
            btDelete.Click += new EventHandler(btDelete_Click);
            btAllow.Click += new EventHandler(btAllow_Click);
            btDeny.Click += new EventHandler(btDeny_Click);
            build.Click += new EventHandler(build_Click);
            recommendation.Click += new EventHandler(Digest_Click);
            SortOrder.Click += new EventHandler(SortOrder_Click);
            btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
            // selects has to exist before GridDataBind, because RowDataBound adds every row
            // checkbox id to it; FunctionName matches the onclick given to the header checkbox.
            selects = new CheckedScript();
			selects.FunctionName = this.ClientID + "_checked";
            // The code is lowercased once here, so every later lookup and URL uses that form; with
            // no code the add button is disabled, as the post URL needs it.
            if (typeCode != null)
            {
                typeCode=typeCode.ToLower();
            }
            else
            {
                btAdd.Enabled = false;
            }

            // List permission is checked after the handlers are wired but before any data is
            // bound.
            Validator.Check(Permission.Get, -1);

            btAdd.Click += new EventHandler(btAdd_Click);
            GridDataBind();
            // The breadcrumb gets the list title first, then the channel name.
            Meta.Web.Common.SiteMap.AddNode(MContext.GetString("title_contentlist"));
            Meta.Web.Common.SiteMap.AddNode(currChannel.ChannelName);
        }
       
        /// <summary>
        /// Each ticked article gets its "channelid" property set to the channel picked in
        /// listChannel; the grid is then rebound with the current query.
        /// </summary>
        private void btTransfer_Click(object sender, EventArgs e)
        { 
            //检查文章移动权限
            Validator.Check(Permission.Move);
            
            // listChannel is looked up only here, so a skin without it makes the move do nothing.
            listChannel = this.FindControl("listChannel") as ChannelDropDownList;
            if (listChannel == null)
                return;
            // Rows[i] and DataKeys[i] share an index; DataKey.Value is the first key name,
            // "contentId", so the Guid read is that row's article.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                    Contents.PropertiesUpdate(typeCode, contentId, "channelid", listChannel.SelectedValue);
                }
            }
            GridDataBind();
        }
        /// <summary>
        /// 生成首页按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buildindex_Click(object sender, EventArgs e)
        {
            //检查生成HTML的权限
            Validator.Check(Permission.BuildHtmlPage, ConsolePermissions.HtmlAdmin);

            // Any failure while building the index page is shown on the error page with its
            // message.
            try
            {

                //生成首页
                BuildHtml.BuildIndexPage();

                //生成成功
                Messages.ShowDialog(MContext.GetString("buildsuccess"));
            }
            catch (Exception exception)
            {
                Messages.RedirectErrorPage(exception.Message);
            }

        }
        private void btSpecial_Click(object sender, EventArgs e)
        {
            //检查生成HTML的权限
            Validator.Check(Permission.BuildHtmlPage, ConsolePermissions.SpecialAdmin);
            // Sets the "specialid" property of each ticked article to the value chosen in
            // listSpecial.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                    Contents.PropertiesUpdate(typeCode, contentId, "specialid", listSpecial.SelectedValue);
                }
            }
            GridDataBind();
        }

        private void SortOrder_Click(object sender, EventArgs e)
        {
            //检查操作权限
            Validator.Check(Permission.Operation);
            // Writes the value chosen in listSortOrder into the "SortOrder" property of each
            // ticked article.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                    Contents.PropertiesUpdate(typeCode, contentId, "SortOrder", listSortOrder.SelectedValue);
                }
            }
            GridDataBind();
        
        }

        private void Digest_Click(object sender, EventArgs e)
        {
            //检查操作权限
            Validator.Check(Permission.Operation);

            // Passes the values ticked in reIndex to AppedRecommends for each ticked article.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                    Contents.AppedRecommends(typeCode, contentId, reIndex.SelectedValues);
                }
            }
            GridDataBind();
        }
        /// <summary>
        /// 生成（更新）文章（或展开文章，扩充的内容）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void build_Click(object sender, EventArgs e)
        {
            //检查生成HTML的权限
            Validator.Check(Permission.BuildHtmlPage);
            try
            {
                // channel keeps the channel of the first ticked article only, while each article
                // is still built against its own channel.
                Meta.Portal.Channels.Channel channel = null;

                for (int i = 0; i < gridView.Rows.Count; i++)
                {
                    GridViewRow row = gridView.Rows[i];
                    CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                    if (check != null && check.Checked)
                    {
                        Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                        Content content = Contents.GetContent(typeCode, contentId);
                        Meta.Portal.Channels.Channel itemChannel = Meta.Portal.Channels.ChannelManager.GetChannel(content.ChannelId);
                        if (channel == null)
                        {
                            channel = itemChannel;
                        }
                        BuildHtml.BuildContent(content, itemChannel);
                    }
                }
                // channel stays null when nothing was ticked, so list pages are built only after
                // at least one article. If ticks span channels A and B with A's first, only A and
                // its parents get new pages.
                if (buildlist.Checked && channel != null)
                {
                    Meta.Portal.Channels.Channel[] channels = Meta.Portal.Channels.ChannelManager.GetParentList(channel);
                    channel.BuildChannelPage();
                    foreach (Meta.Portal.Channels.Channel ch in channels)
                    {
                        ch.BuildChannelPage();
                    }
                }
                GridDataBind();
                // The dialog follows the rebind; an exception anywhere in the loop goes to the
                // error page, and pages built before it are not undone here.
                Meta.Web.Messages.ShowDialog(Meta.Web.MContext.GetString("buildsuccess"));
            }
            catch (Exception exception)
            {
                Messages.RedirectErrorPage(exception.Message);
            }
        }

        private void btAdd_Click(object sender, EventArgs e)
        {
            //检查新增内容的权限
            Validator.Check(Permission.New);

            // Opens the post page for a new article of this type in the current channel.
            string url = Urls.FormatUrl("contentpost", typeCode, channelId);
            this.Context.Response.Redirect(url);
        }
        private void btDeny_Click(object sender, EventArgs e)
        {   
            //检查文章审核权限
            Validator.Check(Permission.ContentAuditing);
            
            // Each ticked article gets state 2 and the current user as ApprovedBy, then it is
            // loaded again and its static page is removed.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());

                    //将未通过的稿件设为未审核（state:2）,并且加入审核人（ApproveBy）
                    Contents.PropertiesUpdate(typeCode, contentId, new string[] { "State", "ApprovedBy" }, new object[] { 2, MContext.Current.UserName });

                    //删除静态页
                    Contents.DeletePage(Contents.GetContent(typeCode, contentId));
                }
            }
            GridDataBind();
        }

        private void btAllow_Click(object sender, EventArgs e)
        {
            //检查文章审核权限
            Validator.Check(Permission.ContentAuditing);
            // contents collects each approved article, reloaded after its update, for the task
            // below.
            List<Content> contents = new List<Content>();
            //将稿件审核通过
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());

                    //审稿通过：将state:1 ，approveBy：审稿人
                    Contents.PropertiesUpdate(typeCode, contentId, new string[] { "State", "ApprovedBy" }, new object[] { 1, MContext.Current.UserName });
                    contents.Add(Contents.GetContent(typeCode, contentId));
                }
            }

            //启动一个任务（针对审核通过的稿件）
            if (allows.Checked)
            {
                TaskAllowContents task = new TaskAllowContents(contents, buildlist.Checked);
                Meta.Web.AsyncTaskManager.Instance().RegistTask(task, "审核更新页面");
            }

            GridDataBind();
        }
        private void btDelete_Click(object sender, EventArgs e)
        {
            //检查删除文章权限
            Validator.Check(Permission.Delete);
            // Each ticked article is loaded in full and passed to Access with Delete, then the
            // grid is rebound.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                    Content content = Contents.GetContent(typeCode, contentId);

                    Contents.Access(content, ObjectAction.Delete);
                }
            }
            GridDataBind();
        }
        private void btSearch_Click(object sender, EventArgs e)
        {
            // An empty keyword goes to the error page instead of searching.
            if (txtKey.Text == "")
            {
                Messages.RedirectErrorPage("填写搜索条件");
            }
            // Redirects to this same path with code, channelId and the URL-encoded keyword in "w",
            // so GridDataBind runs the search from the query string; other query values, such as
            // "state", are dropped. A key "a b" becomes "&w=a+b".
            string url = Page.Request.Url.AbsolutePath;
            url += "?code=" + typeCode;
            url += "&channelId=" + channelId.ToString();
            url += "&w=" + Page.Server.UrlEncode(txtKey.Text);
            Page.Response.Redirect(url);
        }
        /// <summary>
        /// 绑定文章列表数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Cell indexes here follow the column order built in InitGridView: 0 checkbox, 1
            // recommends image, 3 subject link, 6 special, 7 state.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cells[1] holds the raw "recommends" value as ImageUrl, a '|'-separated list of
                // ids. Each part that converts to an index above -1 and has text adds "text " to
                // the tooltip, and the URL is then replaced with the configured recommendation
                // image. An empty value shows the no-recommendation image.
                Image image = e.Row.Cells[1].Controls[0] as Image;
                if (!string.IsNullOrEmpty(image.ImageUrl))
                {
                    string title = "";
                    string[] indexs = image.ImageUrl.Split('|');
                    foreach (string n in indexs)
                    {
                        int index=Utils.ToInt(n);
                        if (index > -1)
                        {
                            string text= Meta.Web.Common.Enumerations.IDToText(index);
                            if (!string.IsNullOrEmpty(text))
                            {
                                title = title + text + " ";
                            }
                        }
                    }
                    image.Attributes.Add("title", title);
                    image.ImageUrl = Meta.Web.Configuration.Urls.GetUrl("recommendation_image");
                }
                else
                {
                    image.ImageUrl = Urls.GetUrl("norecommendation_image");
                    image.Visible = true;
                }
                // Values[1] is the second key name, "color"; a non-empty color wraps the subject
                // link text in a font tag.
                string color = gridView.DataKeys[e.Row.RowIndex].Values[1].ToString();
                if (!string.IsNullOrEmpty(color))
                {
                    HyperLink link = e.Row.Cells[3].Controls[0] as HyperLink;
                    link.Text = "<font color = '" + gridView.DataKeys[e.Row.RowIndex].Values[1].ToString() + "'>" + link.Text + "</font>";
                }
                // A special id that does not parse or has no matching special shows the "unknown"
                // text, since int.Parse failures are caught here.
                string specialid = e.Row.Cells[6].Text;
                try
                {
                    Meta.Portal.Channels.Special s = SpecialManager.GetSpecial(int.Parse(specialid));
                    if (s != null)
                    {
                        specialid = s.SpecialName;

                    }
                    else
                    {
                        specialid = MContext.GetString("unknown");
                    }

                }
                catch
                {
                    specialid = MContext.GetString("unknown") ;
                }
                e.Row.Cells[6].Text = specialid;

                // The state cell's text is turned into a resource lookup key by prefixing
                // "state_".
                string state = e.Row.Cells[7].Text;
                e.Row.Cells[7].Text = MContext.GetString("state_" + state);
                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (check != null)
                {
                    this.selects.AddControlId(check.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox check_all = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (check_all != null)
                {
                    check_all.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }

        }




        /// <summary>
        /// A non-empty "w" query value runs a keyword search in this channel with both dates at
        /// DateTime.MinValue; otherwise the list is filtered by the "state" query value cast to
        /// ApproveState. Paging comes from toPage in both cases.
        /// </summary>
        protected void GridDataBind()
        {
            InitGridView();
            Meta.Web.Common.ObjectSet objs = null;
            string key = Page.Server.UrlDecode(MContext.Current.QueryString["w"]);
            if (!string.IsNullOrEmpty(key))
            {
                objs = Contents.GetContents(this.typeCode, -1, channelId, key, DateTime.MinValue, DateTime.MinValue,  toPage.PageIndex, toPage.PageSize, new SortOrder());
            }
            else
            {
                int state = MContext.Current.GetIntFromQueryString("state");
                objs = Contents.GetContents(typeCode, channelId, (Meta.Web.Common.ApproveState)state, toPage.PageIndex, toPage.PageSize);
            }
            toPage.TotalData = objs.TotalCount;
            gridView.DataSource = objs.List;
            gridView.DataBind();
            string script = this.selects.Script();

            // The script is registered under the control's runtime type name, so when a handler
            // rebinds after AttachChildControls in the same request, the second registration is
            // skipped and the first one's script is used.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(base.GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(base.GetType(), base.GetType().FullName, script);
            }
        }
        /// <summary>
        /// Columns are cleared on every bind so repeated binds do not stack them; the order of the
        /// key names fixes DataKey.Value as contentId and Values[1] as color.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "contentId", "color" };
            TemplateField templateField = new TemplateField();
            templateField.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            templateField.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            templateField.ItemStyle.Width = 30;
            gridView.Columns.Add(templateField);
            ImageField imageField = new ImageField();
            // The "{0}" format passes the raw recommends value through for gridView_RowDataBound
            // to parse.
            imageField.DataImageUrlField = "recommends";
            imageField.DataImageUrlFormatString = "{0}";
            imageField.ItemStyle.Width = 20;
            imageField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(imageField);
            imageField = new ImageField();
            imageField.DataImageUrlField = "SortOrder";
            // The SortOrder value fills the placeholder in the configured image URL pattern.
            imageField.DataImageUrlFormatString = Meta.Web.Configuration.Urls.GetUrl("sortorder_image");
            imageField.ItemStyle.Width = 20;
            imageField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(imageField);
            HyperLinkField hlLinkField = new HyperLinkField();
            hlLinkField.DataNavigateUrlFields = new string[] { "pageurl" };
            hlLinkField.DataNavigateUrlFormatString = "{0}";
            hlLinkField.DataTextField = "Subject";
            hlLinkField.HeaderText = Meta.Web.MContext.GetString("cpt_subject");
            hlLinkField.Target = "_blank";
            gridView.Columns.Add(hlLinkField);
            hlLinkField = new HyperLinkField();
            hlLinkField.DataNavigateUrlFields = new string[] { "userid" };
            hlLinkField.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.GetUrl("userinfo");
            hlLinkField.ItemStyle.Width = 80;
            hlLinkField.DataTextField = "username";
            hlLinkField.HeaderText = Meta.Web.MContext.GetString("cpt_user");
            hlLinkField.Target = "_blank";
            gridView.Columns.Add(hlLinkField);
            BoundField bf = new BoundField();
            bf.HeaderText = Meta.Web.MContext.GetString("cpt_dateline");
            bf.DataField = "dateline";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = Meta.Web.MContext.GetString("cpt_special");
            bf.DataField = "specialid";
            bf.ItemStyle.Width = 120;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bf);
            bf = new BoundField();
            bf.HeaderText = Meta.Web.MContext.GetString("cpt_state");
            bf.DataField = "state";
            bf.ItemStyle.Width = 60;
            gridView.Columns.Add(bf);
            var editButton = new HyperLinkField();
            editButton.DataNavigateUrlFields = new string[] { "contentId" };
            // "{0}" is passed to FormatUrl as the content argument so the pattern keeps a
            // placeholder that the grid fills with each row's contentId; the current channelId is
            // appended.
            editButton.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.FormatUrl("contentedit", typeCode, "{0}") + "&channelId=" + channelId;
            editButton.Text = Meta.Web.MContext.GetString("cmd_edit");
            editButton.ItemStyle.Width = 60;
            editButton.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(editButton);
            HyperLinkField linkComment = new HyperLinkField();
            linkComment.DataNavigateUrlFields = new string[] { "contentId" };
            // The placeholder takes the row's contentId, and the type code is appended, so the
            // target page receives both values.
            linkComment.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.GetUrl("managecomments") + "?contentid={0}&code=" + typeCode;
            linkComment.ItemStyle.Width = 60;
            linkComment.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            linkComment.Text = Meta.Web.MContext.GetString("cmd_gotocomment");
            gridView.Columns.Add(linkComment);
        }
      

        #region Private Members

        private GridView gridView;
        private Pagination toPage;
        private CheckedScript selects;
        private Button btSearch;
        private Button btDelete;
        private Button btAllow;
        private Button btDeny;
        private Button btSpecial;
        private Button buildindex;
        private Button btTransfer;
        private CheckBox buildlist;
        private CheckBox allows;
        private Button recommendation;
        private Button SortOrder;
        private NumberDropDownList listSortOrder;
        private SpecialDropDownList listSpecial;
        private RecommendsCheckBoxList reIndex;
        /// <summary>
        /// listChannel is filled only inside btTransfer_Click.
        /// </summary>
        private ChannelDropDownList listChannel;
        /// <summary>
        /// typeCode is lowercased in AttachChildControls when present and is used by every handler
        /// and URL.
        /// </summary>
        private string typeCode;
        private Button build;
        private TextBox txtKey;
        private int channelId;
        private Button btAdd;
        #endregion
    }
}
