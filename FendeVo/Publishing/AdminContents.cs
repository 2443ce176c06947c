/*
 * Runs the content administration grid: it lists content of one configured type, filtered by query
 * values, and applies bulk actions to the rows whose check boxes are ticked. AttachChildControls
 * resolves the type from "t" into typeCode, finds the skin's controls, wires the buttons, checks
 * search permission and binds the grid. Each action handler checks its own permission, walks
 * gridView.Rows using DataKeys for the content ID, then rebinds. InitGridView fixes the column
 * order that gridView_RowDataBound reads by index, and the CheckedScript gathers row check box IDs
 * during binding for the select-all box.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta.Portal.Channels;
using FendeVo.Controls;
using FendeVo.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    /// <summary>
    /// 内容编辑器, 需要验证是否登录, 权限验证，在aspx中不再验证
    /// </summary>
    public class AdminContents : BaseTemplateControl
    {

        private GridView gridView;
        private Pagination toPage;
        private CheckedScript selects;//全择

        private Button btDelete;
        private Button btAllow;
        private Button btDeny;
        private Button buildindex;
        private Button btTransfer;
        private CheckBox buildlist;
        private CheckBox allows;

        private Button recommendation;//推荐
        private Button SortOrder;//是否置顶
        private NumberDropDownList listSortOrder;  //智顶
        private RecommendsCheckBoxList reIndex;  //推荐选择框
        private ChannelDropDownList listChannel;//频道选择框

        /// <summary>
        /// Code of the content type chosen by t; every Contents call and the edit and comment links
        /// use it.
        /// </summary>
        private string typeCode;
        private int t;

        private Button build;
        private TextBox txtKey;
        private Button btSearch;
        private ContentTypeSelect contenttypes;
        private TextBox txtUser;
        private DropDownCalendar begindate;
        private DropDownCalendar enddate;
        private NavigateDropDownList channels;
        private CheckBox getdate;

        public AdminContents()
        {
            FileUrl = "skins/Contents.ascx";
        }

        protected override void AttachChildControls()
        {

            MContext context = MContext.Current;
            contenttypes = FindControl("contenttypes") as ContentTypeSelect;


            t = context.GetIntFromQueryString("t");

            if (t < 0)
            {
                // Without a "t" value the first configured content type is used, so the lookup
                // below still gets an ID.
                t = ContentConfiguration.GetConfig.Items[0].ID;
            }


            ContentType ct = ContentConfiguration.GetConfig.Get(t);
            // typeCode has to be set before GridDataBind, since the queries and InitGridView's
            // links use it.
            typeCode = ct.Code;


            txtUser = FindControl("txtUser") as TextBox;
            begindate = FindControl("begindate") as DropDownCalendar;
            enddate = FindControl("enddate") as DropDownCalendar;
            channels = FindControl("channels") as NavigateDropDownList;
            getdate = FindControl("getdate") as CheckBox;

            contenttypes.SelectedIndex = t;
            // Changing the type posts back at once, and the handler reloads the page with the new
            // t.
            contenttypes.AutoPostBack = true;
            contenttypes.SelectedIndexChanged += contenttypes_SelectedIndexChanged;

            gridView = FindControl("gridView") as GridView;
            toPage = FindControl("toPage") as Pagination;

            btSearch = FindControl("search") as Button;
            btDelete = FindControl("delete") as Button;
            btAllow = FindControl("allow") as Button;
            btDeny = FindControl("deny") as Button;
            btTransfer = FindControl("btTransfer") as Button;
            buildlist = FindControl("buildlist") as CheckBox;
            allows = FindControl("allows") as CheckBox;
            buildindex = FindControl("buildindex") as Button;
            // These two buttons are optional in the skin; the buttons wired below have no null
            // checks and must exist.
            if (buildindex != null)
            {
                buildindex.Click += buildindex_Click;
            }
            if (btTransfer != null)
            {
                btTransfer.Click += btTransfer_Click;
            }

            recommendation = FindControl("recommendation") as Button;
            SortOrder = FindControl("SortOrder") as Button;
            listSortOrder = FindControl("listSortOrder") as NumberDropDownList;
            reIndex = FindControl("reIndex") as RecommendsCheckBoxList;


            build = FindControl("build") as Button;
            txtKey = FindControl("txtKey") as TextBox;


            toPage.PageSize = GeneralConfig.GetIntFromSettings("pagesize");

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            this.btSearch.Click += new EventHandler(btSearch_Click);
            this.btDelete.Click += new EventHandler(btDelete_Click);
            this.btAllow.Click += new EventHandler(btAllow_Click);
            this.btDeny.Click += new EventHandler(btDeny_Click);
            build.Click += new EventHandler(build_Click);

            this.recommendation.Click += new EventHandler(Digest_Click);
            this.SortOrder.Click += new EventHandler(SortOrder_Click);

            // Cancelling the confirm stops the postback, so btDelete_Click does not run.
            btDelete.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");


            // Created before GridDataBind because gridView_RowDataBound adds each row check box to
            // it.
            selects = new CheckedScript()
            {
                FunctionName = this.ClientID + "_checked"
            };


            Validator.Check(ConsolePermissions.ContentAdminSearch, -1);

            GridDataBind();

            SiteMap.AddNode(MContext.GetString("title_contentlist"));
        }

        void contenttypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            string url = Page.Request.Url.AbsolutePath;

            // Only t is carried over; the other filters in the URL are dropped.
            Page.Response.Redirect(url + "?t=" + contenttypes.SelectedValue);
        }

        /// <summary>
        /// 转换
        /// </summary>
        void btTransfer_Click(object sender, EventArgs e)
        {
            Validator.Check(ConsolePermissions.ContentEdit);

            // Looked up only here; if the skin has no such list the transfer does nothing.
            listChannel = this.FindControl("listChannel") as ChannelDropDownList;

            if (listChannel == null)
            {
                return;
            }

            for (int i = 0; i < gridView.Rows.Count; i++)
            {

                GridViewRow row = this.gridView.Rows[i];

                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check == null)
                {
                    continue;
                }

                if (check.Checked)//主题
                {
                    // DataKeys[i] follows row order, and its first value is contentId, which is
                    // parsed into a Guid.
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());


                    // Each ticked item's "channelid" property receives the selected channel ID as
                    // a string.
                    Contents.PropertiesUpdate(typeCode, id, "channelid", listChannel.SelectedValue);

                }


            }
            // Rebinding shows the changed rows; every bulk action ends the same way.
            GridDataBind();
        }

        /// <summary>
        /// 生成首页
        /// </summary>
        void buildindex_Click(object sender, EventArgs e)
        {
            Validator.Check(ConsolePermissions.ContentAdminHtml, ConsolePermissions.HtmlAdmin);
            try
            {
                // Any error goes to the error page with its message instead of the success dialog.
                BuildHtml.BuildIndexPage();
                Messages.ShowDialog(MContext.GetString("buildsuccess"));

            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex.Message);
            }

        }


        /// <summary>
        /// 置顶
        /// </summary>
        void SortOrder_Click(object sender, EventArgs e)
        {
            Validator.Check(ConsolePermissions.AllowContent);

            for (int i = 0; i < gridView.Rows.Count; i++)
            {

                GridViewRow row = this.gridView.Rows[i];

                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check == null)
                {
                    continue;
                }

                if (check.Checked)//主题
                {
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());


                    // The value chosen in listSortOrder is written to the SortOrder property of
                    // every ticked item.
                    Contents.PropertiesUpdate(typeCode, id, "SortOrder", listSortOrder.SelectedValue);

                }


            }
            GridDataBind();
        }

        /// <summary>
        /// 推荐
        /// </summary>
        void Digest_Click(object sender, EventArgs e)
        {
            Validator.Check(ConsolePermissions.AllowContent);

            for (int i = 0; i < gridView.Rows.Count; i++)
            {

                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check == null)
                {
                    continue;
                }

                if (check.Checked)//主题
                {
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());


                    // The recommendation IDs ticked in reIndex are passed with each item.
                    Contents.AppedRecommends(typeCode, id, reIndex.SelectedValues);

                }


            }
            GridDataBind();

        }

        void build_Click(object sender, EventArgs e)
        {

            Validator.Check(ConsolePermissions.AllowContent);

            try
            {

                // Holds the channel of the first ticked item; only that channel and its parents
                // are rebuilt below.
                Channel channel = null;

                for (int i = 0; i < gridView.Rows.Count; i++)
                {

                    GridViewRow row = this.gridView.Rows[i];

                    CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                    if (check == null)
                    {
                        continue;
                    }

                    if (check.Checked)//主题
                    {
                        Guid id = new Guid(gridView.DataKeys[i].Value.ToString());


                        Content cms = Contents.GetContent(typeCode, id);
                        Channel itemChannel = ChannelManager.GetChannel(cms.ChannelId);
                        if (channel == null)
                        {
                            channel = itemChannel;
                        }

                        // Each item's page is built with its own channel, even when the items come
                        // from different channels.
                        BuildHtml.BuildContent(cms, itemChannel);

                    }
                }
                // Channel pages are rebuilt only when buildlist is ticked and at least one item
                // was processed. Example: with items from channels 3 and 8 ticked in that row
                // order, channel 3 and the parents returned for it are rebuilt, channel 8 is not.
                if (buildlist.Checked && channel != null)
                {

                    Channel[] list = ChannelManager.GetParentList(channel);

                    //首页重新构建
                    channel.BuildChannelPage();

                    foreach (Channel c in list)
                    {
                        c.BuildChannelPage();
                    }
                }


                GridDataBind();

                Messages.ShowDialog(MContext.GetString("buildsuccess"));
            }
            catch (Exception ex)
            {

                // An exception stops the remaining items; pages built before it are kept.
                Messages.RedirectErrorPage(ex.Message);
            }
        }

        void btDeny_Click(object sender, EventArgs e)
        {

            Validator.Check(ConsolePermissions.AllowContent);

            for (int i = 0; i < gridView.Rows.Count; i++)
            {

                GridViewRow row = this.gridView.Rows[i];

                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check == null)
                {
                    continue;
                }

                if (check.Checked)//主题
                {
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());


                    //状态, 审核者id
                    Contents.PropertiesUpdate(typeCode, id, new string[] { "State", "ApprovedBy" }
                                              , (int)ApproveState.UnPass, MContext.Current.UserName);


                    // The item is reloaded after its state is set to UnPass and is then passed to
                    // DeletePage.
                    Contents.DeletePage(Contents.GetContent(typeCode, id));

                }
            }

            GridDataBind();

        }

        void btAllow_Click(object sender, EventArgs e)
        {


            Validator.Check(ConsolePermissions.AllowContent);
            // Gathers the approved items, reloaded after their update, for the optional page
            // rebuild.
            var list = new List<Content>();

            for (int i = 0; i < gridView.Rows.Count; i++)
            {

                GridViewRow row = this.gridView.Rows[i];

                var check = row.Cells[0].FindControl("check") as CheckBox;

                if (check == null)
                {
                    continue;
                }

                if (check.Checked)//主题
                {
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());


                    //状态, 审核者id
                    Contents.PropertiesUpdate(typeCode, id, new[] { "State", "ApprovedBy" },
                                                (int)ApproveState.Approved,
                                                MContext.Current.UserName);

                    list.Add(Contents.GetContent(typeCode, id));

                }
            }
			
		    // With allows ticked, the approved items go to a TaskAllowContents registered with
		    // AsyncTaskManager together with the buildlist choice; otherwise only the state
		    // changes.
		    if (allows.Checked){
             TaskAllowContents task = new TaskAllowContents(list, buildlist.Checked);
               AsyncTaskManager.Instance().RegistTask(task, "审核更新页面");//后台进行
		    }
            GridDataBind();

        }

        void btDelete_Click(object sender, EventArgs e)
        {

            // Deletion needs its own permission, separate from the one used by the approval
            // actions.
            Validator.Check(ConsolePermissions.DeleteContent);

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = this.gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;

                if (check == null)
                {
                    continue;
                }

                if (check.Checked)//主题
                {
                    Guid id = new Guid(gridView.DataKeys[i].Value.ToString());
                    // The item is loaded first so the full object is handed to the delete.
                    Content content = Contents.GetContent(typeCode, id);

                    Contents.Access(content, ObjectAction.Delete);
                }


            }
            GridDataBind();


        }

        void btSearch_Click(object sender, EventArgs e)
        {
            // Builds the filter query that GridDataBind reads back; e.g. t=2 with channel 5
            // selected and everything else empty gives "?t=2&c=5".
            string url = Page.Request.Url.AbsolutePath;

            //c=1 && w=2 && t=3

            string qs = "?t=" + t + "&c=" + ((ListControl)channels).SelectedValue;

            if (!string.IsNullOrEmpty(txtKey.Text))
            {
                qs += "&w=" + txtKey.Text;
            }
            if (!string.IsNullOrEmpty(txtUser.Text))
            {
                // A name with no matching user gives u=0, and the search runs with that value.
                var user = Users.GetUser(txtUser.Text);
                qs += "&u=" + (user == null ? "0" : user.UserId.ToString());
            }

            if (getdate.Checked)
            {
                // Dates use the short date pattern of the current culture and are parsed back with
                // Utils.ToDateTime in GridDataBind.
                qs += "&sd=" + begindate.Value.ToString("d") + "&ed=" + enddate.Value.ToString("d");
            }
            Page.Response.Redirect(url + qs);
        }


        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {


                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");


                //推荐
                var imgSuggest = e.Row.Cells[1].Controls[0] as Image;

                if (!string.IsNullOrEmpty(imgSuggest.ImageUrl))
                {

                    string title = "";
                    //推荐类型
                    string[] states = imgSuggest.ImageUrl.Split('|');
                    foreach (string s in states)
                    {
                        int recommendId = Utils.ToInt(s);
                        if (recommendId > -1)
                        {
                            string str = Enumerations.IDToText(recommendId);
                            if (!string.IsNullOrEmpty(str))
                            {
                                title += str + " ";
                            }
                        }
                    }
                    imgSuggest.Attributes.Add("title", title);

                    //默认
                    imgSuggest.ImageUrl = Urls.GetUrl("recommendation_image");
                }
                else
                {
                    // An empty value means no recommendations and shows the other image.
                    imgSuggest.ImageUrl = Urls.GetUrl("norecommendation_image");
                    imgSuggest.Visible = true;
                }

                //标题
                var hlkSubject = e.Row.Cells[3].Controls[0] as HyperLink;//主题
                if (hlkSubject != null)
                {
                    // The subject is HTML-encoded first, so only the font tag added below is
                    // markup.
                    hlkSubject.Text = HttpUtility.HtmlEncode(hlkSubject.Text);
                }
                // Values[1] is the "color" data key; a non-empty colour wraps the encoded subject
                // in a font tag, with the colour attribute-encoded.
                string color = gridView.DataKeys[e.Row.RowIndex].Values[1].ToString();
                if (!string.IsNullOrEmpty(color) && hlkSubject != null)
                {
                    hlkSubject.Text = "<font color = '" + HttpUtility.HtmlAttributeEncode(color) + "'>" + hlkSubject.Text + "</font>";

                }



                //专题
                string special = e.Row.Cells[6].Text;
                try
                { //传进的必须是 int 类型
                    // Cell 6 holds specialid; a value that does not parse, or has no matching
                    // special, shows the "unknown" text.
                    var sp = SpecialManager.GetSpecial(int.Parse(special));
                    if (sp != null)
                    {
                        special = sp.SpecialName;
                    }
                    else
                    {
                        special = MContext.GetString("unknown");
                    }
                }
                catch
                {
                    special = MContext.GetString("unknown");
                }
                e.Row.Cells[6].Text = special;


                //状态

                string state = e.Row.Cells[7].Text;
                // Cell 7 holds the state value, which becomes a resource key, e.g. 1 gives
                // "state_1".
                e.Row.Cells[7].Text = MContext.GetString("state_" + state);

                CheckBox chkCheck = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (chkCheck != null)
                {
                    selects.AddControlId(chkCheck.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox chkAll = e.Row.Cells[0].FindControl("check_all") as CheckBox;


                if (chkAll != null)
                {
                    chkAll.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }

        }

        protected void GridDataBind()
        {
            InitGridView();//先出头
            ObjectSet<Content> set = null;

            // A negative state runs the filtered search; any other value lists only content in
            // that approval state and ignores the other filters.
            int state = MContext.Current.GetIntFromQueryString("state");


            ///查询 state 为 -1 取所有
            if (state < 0)
            {
                string strkeyWord = Page.Server.UrlDecode(MContext.Current.QueryString["w"]);
                int userid = MContext.Current.GetIntFromQueryString("u");
                int channelid = MContext.Current.GetIntFromQueryString("c");
                DateTime t1 = Utils.ToDateTime(Page.Request["sd"], DateTime.MinValue);
                DateTime t2 = Utils.ToDateTime(Page.Request["ed"], DateTime.MinValue);


                set = Contents.GetContents(typeCode, userid, channelid, strkeyWord, t1, t2, toPage.PageIndex, toPage.PageSize, new SortOrder());
            }
            else
            {
                set = Contents.GetContents(typeCode, -1, (ApproveState)state, toPage.PageIndex, toPage.PageSize);

            }


            // The pager needs the total count to work out the number of pages.
            toPage.TotalData = set.TotalCount;
            gridView.DataSource = set.List;
            gridView.DataBind();


            string script = selects.Script();
            // Registered once per page under the type's full name, so rebinding later in the same
            // request adds no second block.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script);

            }

        }


        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            // contentId is key 0 and is read as a Guid by every action handler; color is key 1 and
            // is read in RowDataBound.
            gridView.DataKeyNames = new[] { "contentId", "color" };




            // This order fixes the cell indexes used in gridView_RowDataBound: 0 check box, 1
            // recommends, 2 SortOrder, 3 subject, 4 user, 5 date, 6 special, 7 state, then edit
            // and comments.
            var checkField = new TemplateField();
            checkField.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            checkField.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            checkField.ItemStyle.Width = 30;
            gridView.Columns.Add(checkField);

            //推荐
            var suggestField = new ImageField();
            suggestField.DataImageUrlField = "recommends";
            suggestField.DataImageUrlFormatString = "{0}";
            suggestField.ItemStyle.Width = 20;
            suggestField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(suggestField);


            //是否置项推荐
            var sortorderField = new ImageField();
            sortorderField.DataImageUrlField = "SortOrder";
            // The SortOrder value is formatted into the "sortorder_image" URL pattern.
            sortorderField.DataImageUrlFormatString = Urls.GetUrl("sortorder_image");
            sortorderField.ItemStyle.Width = 20;
            sortorderField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(sortorderField);



            //标题 用户id
            var linkField = new HyperLinkField();
            linkField.DataNavigateUrlFields = new[] { "pageurl" };
            linkField.DataNavigateUrlFormatString = "{0}";
            linkField.DataTextField = "Subject";
            linkField.HeaderText = MContext.GetString("cpt_subject");
            linkField.Target = "_blank";
            gridView.Columns.Add(linkField);


            //用户链接框
            linkField = new HyperLinkField();
            linkField.DataNavigateUrlFields = new[] { "userid" };
            linkField.DataNavigateUrlFormatString = Urls.GetUrl("userinfo");
            linkField.ItemStyle.Width = 80;
            linkField.DataTextField = "username";
            linkField.HeaderText = MContext.GetString("cpt_user");
            linkField.Target = "_blank";
            gridView.Columns.Add(linkField);


            //发布日期
            BoundField dateField = new BoundField();
            dateField.HeaderText = MContext.GetString("cpt_dateline");
            dateField.DataField = "dateline";
            dateField.ItemStyle.Width = 120;
            gridView.Columns.Add(dateField);



            //专题
            dateField = new BoundField();
            dateField.HeaderText = MContext.GetString("cpt_special");
            dateField.DataField = "specialid";
            dateField.ItemStyle.Width = 120;
            dateField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(dateField);


            //状态
            dateField = new BoundField();
            dateField.HeaderText = MContext.GetString("cpt_state");//审批状态
            dateField.DataField = "state";
            dateField.ItemStyle.Width = 60;
            gridView.Columns.Add(dateField);



            //编辑超链 contentedit.aspx?t=1&contentId=20

            linkField = new HyperLinkField();
            linkField.DataNavigateUrlFields = new[] { "contentId" };
            linkField.DataNavigateUrlFormatString = Urls.FormatUrl("contentedit", typeCode, "{0}");

            linkField.Text = MContext.GetString("cmd_edit");//编辑
            linkField.ItemStyle.Width = 60;
            linkField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(linkField);

            //跳到评论页
            linkField = new HyperLinkField();
            linkField.DataNavigateUrlFields = new[] { "contentId" };
            // The comments link carries the row's contentId and the current typeCode in its query
            // string.
            linkField.DataNavigateUrlFormatString = Urls.GetUrl("managecomments") + "?contentid={0}&code=" + typeCode;
            linkField.ItemStyle.Width = 60;
            linkField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            linkField.Text = MContext.GetString("cmd_gotocomment"); //跳到评论;

            gridView.Columns.Add(linkField);
        }
    }
}
