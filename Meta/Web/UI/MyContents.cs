/*
 * Lists one content type's items for the current user by approval state, with search, batch
 * delete, batch approve or deny, adding to specials, and a workflow history popup.
 * AttachChildControls reads the "t", "s" and "w" query values, finds the template's controls,
 * wires the buttons and binds the grid; s = -1 switches to the review view. GridDataBind rebuilds
 * the columns through InitGridView on every bind. The row and click handlers depend on those
 * column positions and on the data keys contentId, color and contenttype. IndexGenerat is a
 * separate link that queues a home page regeneration task through a callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Data;
using Meta.Tasking;

namespace Meta.Web.UI
{
    #region MemberContents

    public class MyContents : BaseTemplateControl,IPostBackEventHandler, ICallbackEventHandler
    {

        #region controls
        GridView gridView;
        Pagination toPage;
        CheckedScript selects;
        Button btSearch,btDelete,btSpecial;
        TextBox txtKey;
        HyperLink addlink;
        #endregion

        /// <summary>
        /// Code of the selected content type, used to fetch and erase rows and to build preview
        /// links. Approve and deny instead read each row's own contenttype key.
        /// </summary>
        private string typeCode;
        /// <summary>
        /// Approval state taken from "s". It decides which tab is active, which buttons show, and
        /// which query GridDataBind runs.
        /// </summary>
        private ApproveState state;

        /// <summary>
        /// Content type entry chosen by the "t" query value, or the default type when "t" matches
        /// nothing.
        /// </summary>
        private PluginItem pulg;
        private MyContentType cts;

        private Button allow,deny;
        private TextBox comment;
        private Panel myc,app;

        public MyContents()
        {
            FileUrl = UIUtils.ResolveControlUrl("mycontents.ascx");

        }

        protected override void AttachChildControls()
        {
            if (!Page.IsPostBack)
                Keys.Validate();

            // Values above Denied fall back to UnApprove, so s = 9 shows unapproved items.
            // Negative values are cast unchanged, and -1 selects the review view.
            int mys = MContext.GetIntFromQueryString("s", 0);
            state = (ApproveState)mys;
            if (mys > (int)ApproveState.Denied)
                state = ApproveState.UnApprove;

            pulg = ContentConfig.GetConfig().Get(MContext.GetIntFromQueryString("t"));
            // When "t" matches no type, the default type is used. If that is also missing, a
            // dialog is shown.
            if (pulg == null)
                pulg = ContentConfig.DefaultType();
            if (pulg == null)
                DivDialog.ShowDialog(GetLang("did not find configuration types"));
            typeCode = pulg.Code;

            #region  view controls

            gridView = FindControl("gridView") as GridView;
            toPage = FindControl("toPage") as Pagination;
            btSearch = FindControl("search") as Button;
            btDelete = FindControl("delete") as Button;
            btSpecial = FindControl("btSpecial") as Button;
            txtKey = FindControl("txtKey") as TextBox;
            addlink = FindControl("addlink") as HyperLink;
            cts = FindControl("cts") as MyContentType;
            allow = FindControl("allow") as Button;
            deny = FindControl("deny") as Button;

            app = FindControl("app") as Panel;
            myc = FindControl("myc") as Panel;
            comment = FindControl("comment") as TextBox;

            #endregion

            #region  contentype dropdownlist
            if (cts != null)
            {
                // A change of type posts back, and the handler redirects to the chosen type. The
                // initial selection is set only on the first load, so a posted selection is not
                // overwritten.
                cts.AutoPostBack = true;
                cts.SelectedIndexChanged += new EventHandler(cts_SelectedIndexChanged);
                if (!Page.IsPostBack)
                    cts.SelectedValue = pulg.ID.ToString();
            }
            #endregion

            #region selectedstate
            Literal litSlink4 = FindControl("slink4") as Literal;
            
            // Review mode shows only the review tab and the approval panel, and hides the member
            // panel and the add item. Any other value hides the review tab and the approval panel
            // instead.
            if (mys == -1)
            {
                litSlink4.Text = "<li class='active'><a>审核内容</a></li>";
                myc.Visible = false;
                FindControl("addli").Visible = false;
            }
            else
            {
                litSlink4.Visible = false;
                app.Visible = false;
            }


            // Tabs slink0 to slink3 correspond to ApproveState values 0 to 3. The current state
            // renders as plain active text, and the other states link to the same type with that
            // state. In review mode the template's tab literals are left unchanged.
            for (int i = 0; i < 4; i++)
            {
                Literal litSlink = FindControl("slink" + i) as Literal;
                if (mys >= 0)
                {
                    if (i == (int)state)
                        litSlink.Text = "<li class='active'><a>" + ResourceLoader.GetString("ApproveState." + ((ApproveState)i).ToString()) + "</a></li>";
                    else

                        litSlink.Text = "<li><a href='" + ResolveUrl(Urls.FormatUrl("mycontents", pulg.ID, i)) + "'>" + ResourceLoader.GetString("ApproveState." + ((ApproveState)i).ToString()) + "</a></li>";
                }
            }
            #endregion

            if (!Page.IsPostBack)
                txtKey.Text = MContext.GetQueryString("w");

            // The page size must be set before GridDataBind reads it from the pager.
            toPage.PageSize = SiteConfig.GetConfig().PageSize;

            #region registerbutton

            btSearch.Click += new EventHandler(btSearch_Click);

            allow.Click += new EventHandler(allow_Click);
            deny.Click += new EventHandler(deny_Click);
            // Delete is offered only for denied, unapproved and returned items, and the specials
            // button is hidden for them. For every other state the delete button is hidden
            // instead.
            if (state == ApproveState.Denied || state == ApproveState.UnApprove || state == ApproveState.RetApproving)
            {
                btDelete.Click += new EventHandler(btDelete_Click);
                btSpecial.Visible = false;
                
            }
            else {
                btDelete.Visible = false;
            }
            gridView.RowDataBound +=new GridViewRowEventHandler(gridView_RowDataBound);
            DivDialog.RegistPostBackConfirm(btDelete, GetLang("Are you sure you want to delete"," contents")+"?");
            DivDialog.RegistPopupScript(btSpecial, ResolveUrl(Urls.FormatUrl("specials",2)), 400, 200);
            // The add link opens a channel picker dialog for this content type, limited through
            // "p" to leaf channels.
            addlink.NavigateUrl = "javascript:"+DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("channels", 1, pulg.ID) + "&p=" + (int)TreeViewCheckType.OnlyLeafCheckable), 400, 200);
            #endregion
            // Created before binding so that gridView_RowDataBound can collect each row's checkbox
            // id. Its function name matches the onclick set on the header checkbox.
            selects = new CheckedScript();
            selects.FunctionName = ClientID + "_checked";
            // bind
            GridDataBind();
            // The review view stops here, without the personal shortcut and the state breadcrumb.
            if (mys <0)
            {
                SiteMap.AddNode("审核");
                return;
            }

            Personals.Set(GetLang("My ") + ResourceLoader.Replace( pulg.Name),Page.Request.Url.PathAndQuery);
            SiteMap.AddNode(GetLang("My ") + ResourceLoader.Replace(pulg.Name));
            SiteMap.AddNode(ResourceLoader.GetString(ResourceLoader.GetString("ApproveState." + state.ToString())));

        }

        #region Approve.
        /// <summary>
        /// Each checked row's own content type (data key index 2) is used, which matters in the
        /// workflow list where types can be mixed. Any workflow instance is rejected with the
        /// comment, and the content is marked Denied whether or not a workflow exists. The comment
        /// box is then cleared and the grid rebound.
        /// </summary>
        void deny_Click(object sender, EventArgs e)
        {

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow gr = gridView.Rows[i];
                CheckBox chkSelect = gr.Cells[0].FindControl("check") as CheckBox;
                if (chkSelect != null && chkSelect.Checked)
                {
                    // The first data key, contentId, is stored as a Guid string.
                    Guid cid = new Guid(gridView.DataKeys[i].Value.ToString());
                    string tc = gridView.DataKeys[i].Values[2].ToString();

                    Content content = Accessor.GetContent(tc, cid);
                    AppflowInstance flow = Approvals.GetAppflowInstance(content.ContentId);
                    if (flow != null)
                        flow.Approve(false, comment.Text);

                    Accessor.PropertiesUpdate(tc, cid, new string[] { "State", "ApprovedBy" }, new object[] { (int)ApproveState.Denied, Users.CurrentUser.NickName });

                }
            }
            comment.Text = "";
            GridDataBind();

        }


        /// <summary>
        /// Uses the same row selection and data key layout as deny_Click, then clears the comment
        /// and rebinds.
        /// </summary>
        void allow_Click(object sender, EventArgs e)
        {

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow gr = gridView.Rows[i];
                CheckBox chkSelect = gr.Cells[0].FindControl("check") as CheckBox;
                if (chkSelect != null && chkSelect.Checked)
                {
                    Guid cid = new Guid(gridView.DataKeys[i].Value.ToString());
                    string tc = gridView.DataKeys[i].Values[2].ToString();

                    Content content = Accessor.GetContent(tc, cid);

                    AppflowInstance flow = Approvals.GetAppflowInstance(content.ContentId);
                    if (flow != null )
                    {
                        flow.Approve(true, comment.Text);
                        // When the instance still has a RoleId above 0 after Approve, the state
                        // write is skipped. Only content with no workflow, or whose instance has
                        // no role left, becomes Approved.
                        if (flow.RoleId > 0)
                            continue;

                    }

                    Accessor.PropertiesUpdate(tc, cid, new string[] { "State", "ApprovedBy" }, new object[] { (int)ApproveState.Approved, Users.CurrentUser.NickName });

                }
            }
            comment.Text = "";
            GridDataBind();

        }
        #endregion

        void cts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching the type keeps the current state in the redirect.
            MContext.Redirect(ResolveUrl(Urls.FormatUrl("mycontents", cts.SelectedValue, (int)state)));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered once per page. popback('1', v) opens the edit page for channel v and
            // passes the current address as ret, with each "&" turned into "^". Any other first
            // argument posts v back to RaisePostBackEvent.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName + ".popback"))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<script type='text/javascript'>");
                sb.AppendLine("function popback(e,v){ ");
                sb.AppendLine("  if (e=='1')");
                // The '+v+' placeholder is formatted into the URL, so the browser joins v into the
                // address at run time.
                sb.AppendLine("     window.location.href ='" + ResolveUrl(Urls.FormatUrl("contentedit", "'+v+'")) + "&ret=" + System.Web.HttpUtility.JavaScriptStringEncode(Page.Request.Url.PathAndQuery.Replace("&", "^")) + "';");
                sb.AppendLine("  else{");
                sb.AppendLine("     __doPostBack('" + this.UniqueID + "',v);");
                sb.AppendLine("   }");
                sb.AppendLine("}");

                sb.AppendLine("function getAppflow(a){");
                sb.AppendLine("this.id='" + ClientID + "_flowbox';");
                // The callback reference sends the argument to RaiseCallbackEvent, which parses it
                // as a Guid. showAppflow writes the returned HTML into the element whose id is
                // ClientID + "_flowbox".
                sb.AppendLine(Page.ClientScript.GetCallbackEventReference(this, "a", "showAppflow", null) + ";");
                sb.AppendLine("}");
                
                sb.AppendLine("function showAppflow(a){");
                sb.AppendLine("  document.getElementById('" + ClientID + "_flowbox').innerHTML=a;");
                sb.AppendLine("}");

                sb.AppendLine("</script>");
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName + ".popback", sb.ToString());
                // Requesting a post back reference makes the page emit __doPostBack, which popback
                // calls.
                Page.ClientScript.GetPostBackEventReference(this, "e");
            }

        }
        
        #region SearchEvent

        /// <summary>
        /// Rows the user may not delete are skipped, and one dialog reports them after the loop.
        /// HadPermission becomes true when at least one row was refused.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            bool HadPermission = false;
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow gr = gridView.Rows[i];
                CheckBox chkSelect = gr.Cells[0].FindControl("check") as CheckBox;
                if (chkSelect != null && chkSelect.Checked)
                {
                    Guid cid = new Guid(gridView.DataKeys[i].Value.ToString());
                    Content content = Accessor.GetContent(typeCode, cid);


                    // Content without a channel passes the delete check. In the returned state,
                    // edit rights on the channel are also required.
                    if ((content.Channel != null && !Permissions.Validate(content.ChannelId, ContentPermissionType.Delel)) ||
                        ((state==ApproveState.RetApproving)&&!Permissions.Validate(content.ChannelId,ContentPermissionType.Edit)))
                    {
                        HadPermission = true;
                        continue;
                    }
                    Accessor.Access(content, ActionType.Erase);
                }
            }
            GridDataBind();
            if (HadPermission) 
                DivDialog.ShowDialog(GetLang("Some operations not execute"));
        }

        /// <summary>
        /// Search redirects to a GET address with the type, the state and the encoded keyword, so
        /// the keyword becomes the "w" value read on the next load.
        /// </summary>
        private void btSearch_Click(object sender, EventArgs e)
        {
            string url = Page.Request.Url.AbsolutePath;
            url += "?t=" + pulg.ID;
            url += "&s=" + (int)state;
            url += "&w=" + Page.Server.UrlEncode(txtKey.Text);
            Page.Response.Redirect(url);
        }

        #region config checkbox

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            switch (e.Row.RowType)
            {
                case DataControlRowType.DataRow:

                    e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                    e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                    // Cell 3 is the title link column from InitGridView. An empty pageurlb leaves
                    // NavigateUrl empty, and it is replaced: with a preview popup when the channel
                    // is missing or has no content template, otherwise with a
                    // /show_{type}_{id}.aspx path.
                    HyperLink hyLink = e.Row.Cells[3].Controls[0] as HyperLink;
                    Content content = e.Row.DataItem as Content;

                     
                    if (hyLink.NavigateUrl == "" )
                    {
                        if(content.Channel==null || content.Channel.ContentTemplate=="" ){
                            hyLink.NavigateUrl = "javascript:"+DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("contentview", content.ContentId, content.ContentType)), 900, 500);
                            hyLink.Target = "";
                        }
                        else { 
                              hyLink.NavigateUrl = "/show_" + content.Channel.ContentType +"_"+ content.Id + ".aspx";
                        }
                    }
                    
                    // Channels with Approval above 0 get a menu layer whose callback loads the
                    // workflow history for this row's content id.
                    if (content.Channel != null && content.Channel.Approval > 0)
                    {
                        Meta.Controls.Menulayer menu = new Menulayer();
                        menu.Argument = content.ContentId.ToString();
                        menu.Callback = "getAppflow";
                        menu.CssClass = "apptip";
                        menu.Text = "&nbsp;";
                        e.Row.Cells[3].Controls.Add(menu);
                    }
                    // Column 1 binds recommends as its image URL, holding dictionary ids separated
                    // by '|'. Their names become the tooltip and the image is swapped for the
                    // recommended marker. For example, "3|7" gives the names of items 3 and 7,
                    // each followed by a space. Ids below 0 are skipped.
                    Image img = e.Row.Cells[1].Controls[0] as Image;
                    if (!string.IsNullOrEmpty(img.ImageUrl))
                    {
                        string alt = "";
                        string[] vals = img.ImageUrl.Split('|');
                        foreach (string s in vals)
                        {
                            int id = TypeParse.ToInt(s);
                            if (id > -1)
                            {
                                string v = Dictionarys.IDToName(id);
                                if (!string.IsNullOrEmpty(v))
                                    alt += v + " ";
                            }
                        }
                        img.Attributes.Add("title", alt);
                        img.ImageUrl = "../images/rec.gif";
                    }
                    else
                    {
                        img.ImageUrl = "../images/norec.gif";
                        img.Visible = true;
                    }

                    // Column 2 binds SortOrder as its image URL. A positive value shows the sorted
                    // marker with the number as tooltip; zero or text that is not a number shows
                    // the unsorted marker.
                    img = e.Row.Cells[2].Controls[0] as Image;
                    if (TypeParse.ToInt(img.ImageUrl) > 0)
                    {
                        img.Attributes.Add("title", img.ImageUrl);
                        img.ImageUrl = "../images/sor.gif";
                    }
                    else
                    {
                        img.ImageUrl = "../images/nosor.gif";
                        img.Visible = true;
                    }

                    // Data key index 1 is the color. When it is not empty, the title text is
                    // wrapped in a font tag with that color.
                    string color = gridView.DataKeys[e.Row.RowIndex].Values[1].ToString();
                    HyperLink hyLink3 = e.Row.Cells[3].Controls[0] as HyperLink;
                    if (hyLink3.NavigateUrl == "")
                        hyLink3.NavigateUrl = Urls.FormatUrl("cpv", gridView.DataKeys[e.Row.RowIndex].Values[0], typeCode);

                    if (!string.IsNullOrEmpty(color))
                        hyLink3.Text = "<font color = '" + gridView.DataKeys[e.Row.RowIndex].Values[1].ToString() + "'>" + hyLink3.Text + "</font>";

                    // Each row checkbox's client id is collected for the select-all script that
                    // GridDataBind registers after binding.
                    CheckBox checkBox = e.Row.Cells[0].FindControl("check") as CheckBox;
                    if (checkBox != null)
                        selects.AddControlId(checkBox.ClientID);
                    break;
                case DataControlRowType.Header:
                    // The header checkbox calls the generated function with its checked value,
                    // which sets every collected row checkbox.
                    CheckBox checkall = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                    if (checkall != null)
                        checkall.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                    break;
            }
        }

        #endregion
        #endregion


        #region BindControlData
        protected void GridDataBind()
        {
            // Columns and data keys are rebuilt first, so the positions the row handler relies on
            // always hold.
            InitGridView();
            int loginId = Users.CurrentUser.UserId;
            
            string key = Page.Server.UrlDecode(MContext.GetQueryString("w"));
            ObjectSet os = new ObjectSet();
            // Ordinary states load the current user's items of this type, filtered by the keyword
            // and paged by the pager. The workflow state instead takes each instance's Content
            // from Approvals.GetAppflowInfoByUserId, ignoring the type and keyword. That call
            // takes page size before page index.
            if (state != ApproveState.AppflowApproving)
                os = Accessor.GetContents(typeCode, loginId,-1, state, key, toPage.PageIndex, toPage.PageSize, new SortOrder());
            else
            {
                //加载工作流
                ObjectSet oss = Approvals.GetAppflowInfoByUserId(  toPage.PageSize, toPage.PageIndex);
                foreach (AppflowInstance f in oss.List)
                {
                    os.List.Add(f.Content);
                }
                os.TotalCount = oss.TotalCount;
            }

            toPage.TotalData = os.TotalCount;
            gridView.DataSource = os.List;
            gridView.DataBind();

            
                 
            // The select-all script is registered once per request, so a later rebind in the same
            // request does not replace the script that was registered first.
            string scps = selects.Script();
            if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName))
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, scps);

        }


        protected void InitGridView()
        {
            //data template
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // Key order matters: index 0 (Value) is contentId, parsed as a Guid; index 1 is color;
            // index 2 is contenttype. The click handlers and the row handler read these positions.
            gridView.DataKeyNames = new string[] { "contentId", "color", "contenttype" };
            TemplateField tFiled = new TemplateField();
            // Column 0 holds the row checkbox "check" and the header checkbox "check_all", which
            // the handlers find by these ids.
            tFiled.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tFiled.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tFiled.ItemStyle.Width = 30;
            gridView.Columns.Add(tFiled);

            ImageField imgFiled = new ImageField();
            // The raw values are bound as image URLs so that the row handler can read them, turn
            // them into tooltips and replace the images with markers.
            imgFiled.DataImageUrlField = "recommends";
            imgFiled.DataImageUrlFormatString = "{0}";
            imgFiled.ItemStyle.Width = 20;
            imgFiled.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(imgFiled);
            imgFiled = new ImageField();
            imgFiled.DataImageUrlField = "SortOrder";
            imgFiled.DataImageUrlFormatString = "{0}";
            imgFiled.ItemStyle.Width = 20;
            imgFiled.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(imgFiled);

            HyperLinkField links = new HyperLinkField();
            links.DataNavigateUrlFields = new string[] { "pageurlb" };
            links.DataNavigateUrlFormatString = "{0}";
            links.DataTextField = "Subject";
            links.Target = "_blank";
            links.HeaderText = GetLang("Title");
            gridView.Columns.Add(links);
            BoundField boundFiled = new BoundField();
            boundFiled.HeaderText = GetLang("Channel"); ;
            boundFiled.DataField = "channelname";
            boundFiled.ItemStyle.Width = 80;
            gridView.Columns.Add(boundFiled);

            links = new HyperLinkField();
            // User names link to the profile page only when the appsettings "member" value is 1
            // and Validate(9004, 1) passes. Otherwise the column shows plain text.
            if (MetaConfig.GetSection("appsettings").GetInt("member")==1 && Permissions.Validate(9004, 1))
            {
                links.DataNavigateUrlFields = new string[] { "userid" };
                links.DataNavigateUrlFormatString = Urls.GetUrl("profile");
            }
            links.ItemStyle.Width = 80;
            links.DataTextField = "username";
            links.HeaderText = GetLang("User"); ;
            gridView.Columns.Add(links);


            boundFiled = new BoundField();
            boundFiled.HeaderText = GetLang("Dateline"); 
            boundFiled.DataField = "dateline";

            boundFiled.ItemStyle.Width = 120;
            gridView.Columns.Add(boundFiled);

            links = new HyperLinkField();
            links.DataNavigateUrlFields = new string[] { "channelid", "contentId" };
            // The edit link formats the channel id into the contentedit URL and appends the
            // content id as gid.
            links.DataNavigateUrlFormatString = Urls.FormatUrl("contentedit", "{0}") + "&gid={1}";
            links.Text = GetLang("Edit");
           
            links.ItemStyle.Width = 30;
            links.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(links);

            links = new HyperLinkField();
            links.DataNavigateUrlFields = new string[] { "contentId" };
            // The comments link carries the current address as ret, with each "&" turned into "^"
            // so it stays one value.
            links.DataNavigateUrlFormatString = Urls.GetUrl("managecomments") + "?gid={0}&ret=" + Page.Request.Url.PathAndQuery.Replace("&", "^");
            links.ItemStyle.Width = 30;
            links.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            links.Text = GetLang("Comment");
            gridView.Columns.Add(links);

        }

        #endregion

        #region special

        /// <summary>
        /// To the special.
        /// </summary>
        /// <param name="cid">The cid.</param>
        private void ToSpecial(int cid)
        {
            // Each checked row's content is added to special cid, and rows whose content is no
            // longer found are skipped. isTop is 1 only when Validate(9001, 2) passes. The grid is
            // rebound afterwards.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow gr = gridView.Rows[i];
                CheckBox chkSelect = gr.Cells[0].FindControl("check") as CheckBox;
                if (chkSelect != null && chkSelect.Checked)
                {
                    Guid contentId = new Guid(gridView.DataKeys[i].Value.ToString());
                    Content content = Accessor.GetContent(typeCode, contentId);
                    if (content != null)
                    {
                        int isTop = Permissions.Validate(9001, 2) ? 1 : 0;
                        Specials.CreateIndex(content, cid, isTop);
                    }

                }

            }
            GridDataBind();
        }
        #endregion

        /// <summary>
        /// The argument comes from popback. Only a positive integer is treated as a special id;
        /// empty or other values do nothing.
        /// </summary>
        public void RaisePostBackEvent(String eventArgument)
        {
            if (string.IsNullOrEmpty(eventArgument))
                return;
            int cid = TypeParse.ToInt(eventArgument);
            if (cid > 0)
                ToSpecial(cid);
        }

        string apphtm;
        /// <summary>
        /// Returns the HTML built by RaiseCallbackEvent during the same callback.
        /// </summary>
        public string GetCallbackResult()
        {
            return apphtm;
        }

        /// <summary>
        /// The argument must be a content Guid. Each workflow record becomes a row with its time,
        /// the HTML-encoded user name and an approved or rejected mark, followed by an encoded
        /// comment row when there is a comment. With no records, the not-reviewed text is returned.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            Guid guid = new Guid(eventArgument);
            List<AppflowData> list = Approvals.GetAppflowData(guid);
            if (list.Count > 0)
            {
                apphtm = "<table width=100% cellpadding='0' cellspacing='0'>";
                foreach (AppflowData data in list)
                {
                    apphtm += "<tr><td>" + data.CreateTime + "</td><td>" + System.Web.HttpUtility.HtmlEncode(data.User.UserName) + "</td><td style='color:#ff6600'>" + (data.Approved ? "√" : " ×") + "</td></tr> ";
                    if (!string.IsNullOrEmpty(data.Comments))
                        apphtm += "<tr><td colspan='3'><p>" + System.Web.HttpUtility.HtmlEncode(data.Comments) + "</p></td></tr>";
                }
                apphtm += "</table>";
            }
            else
                apphtm = "<p>未审核</p>";
        }

    }
    #endregion


    /// <summary>
    /// Link whose click runs a client callback. The server queues a home page regeneration task and
    /// returns a message, which the client shows in an alert.
    /// </summary>
    public class IndexGenerat : HyperLink, ICallbackEventHandler
    {
        string msg;
        protected override void Render(HtmlTextWriter writer)
        {
            // Resource placeholders in the link text are replaced at render time.
            this.Text=ResourceLoader.Replace( this.Text);
            base.Render(writer);
            
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The link only triggers the script, so any NavigateUrl set in markup is overwritten
            // here.
            this.NavigateUrl = "javascript:generatIndex();";
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType().FullName + "gen"))
            {
                string ss = "\r\n<script type ='text/javascript'> \r\n function generatIndex(){ \r\n     [DoCallback];\r\n }\r\nfunction generatIndexMsg(args,context){   \r\n    alert(args);    \r\n}\r\n</script>";

                // [DoCallback] is replaced with the callback reference, and the block is
                // registered once per page under a key based on the type name.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName + "gen", ss.Replace("[url]",Urls.ResolveUrl("~/" + SiteConfig.GetConfig().HomePage)).Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, null, "generatIndexMsg", null)));
            }
        }


        public string GetCallbackResult()
        {
            return msg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            
            // Any exception while registering the task becomes the returned message, so the alert
            // shows it instead of the success text.
            try{
                TaskIndexGenerator task = new TaskIndexGenerator();
               
                AsyncTaskRuntime.Instance().RegistTask(task,ResourceLoader.GetString("Update","home"));
                msg = ResourceLoader.GetString("Update"," home"," Tasks executed");
            }
            catch(Exception ex){
                msg = ex.Message;
            }
        }
    }



}
