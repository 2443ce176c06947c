/*
 * Admin list of content items for one channel and content type, with an approval view chosen by
 * "s". AttachChildControls resolves the channel, the type plugin and any child-content context
 * from the query string. It then finds the template controls, wires the button handlers, and
 * builds the tab links and site map. GridDataBind rebuilds the columns through InitGridView and
 * queries either by parent item or by the channels the user administers. The bulk handlers walk
 * the checked rows, take each content id from DataKeys, update through Accessor and rebind. The
 * popback script either opens the editor or posts back "code:id", which RaisePostBackEvent routes
 * to Transfer or ToSpecial. The getAppflow callback gets an HTML approval history built by
 * RaiseCallbackEvent.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta;
using Meta.Data;
using Meta.Contents;
using Meta.Controls;
using Meta.Passport;
using Meta.Generating;
using Meta.Tasking;

namespace Meta.Web.UI
{
    /// <summary>
    /// Implements IPostBackEventHandler for the "code:id" postbacks sent by the popback script, and
    /// ICallbackEventHandler for the approval-history tooltip that getAppflow requests.
    /// </summary>
    public class ContentList : BaseTemplateControl, IPostBackEventHandler, ICallbackEventHandler
    {
        GridView gridView;
        Pagination toPage;
        CheckedScript selects;
        Button btSearch;
        Button btBuild, btBuildindex;
        CheckBox buildlist, allows;
        LinkButton btDelete,btAllow,btState,btDeny,btStick, btTransfer,btSpecial;
        RecommendButtonList reIndex;
        ContentListMenu conmenu;
        TextBox txtKey;
        HyperLink addlink;
        Literal approval;
        Literal admincts;
        ContentTypeSelect contenttypes;
        TextBox txtUser;
        DropDownCalendar begindate, enddate;
        CheckBox getdate;        
        /// <summary>
        /// Read from "c". A value of 0 or below leaves cn null, so channel-specific links and site
        /// map nodes are skipped.
        /// </summary>
        int channelId;
        string typeCode;
        /// <summary>
        /// Read from "s". Positive values collapse to 1. Every later test is "state &lt; 0" or
        /// "state &gt; -1", so s=0 still selects the approval view, while a negative value selects
        /// the manage view.
        /// </summary>
        int state;
        PluginItem pulg;
        Button input;
        FileUpload upload;
        Button change;
        /// <summary>
        /// currentChild is the child-content level picked by "cc", used when listing the children
        /// of item "p". child is the next level down, which adds a per-row column linking to that
        /// row's children.
        /// </summary>
        Meta.Contents.ChildContent currentChild, child;        
        Meta.Contents.Channel cn;
        

        public ContentList()
        {
            FileUrl = UIUtils.ResolveControlUrl("contentList.ascx");
        }
        
      
        
        protected override void AttachChildControls()
        {
            
            // Callbacks skip all setup. RaiseCallbackEvent needs only its event argument.
            if (Page.IsCallback) return; //如果是callback直接退出

            if (!Page.IsPostBack)
            {
                Keys.Validate();
            }

           

            channelId = MContext.GetIntFromQueryString("c");
            if (channelId > 0)
            {
                cn = Channels.GetChannel(channelId);
            }

            state = MContext.GetIntFromQueryString("s");
            if (state > 0) state = 1;

            // The type plugin is taken from the first of these that resolves: the "t" query value,
            // the current child level's type, the channel's type, then the configured default.
            pulg = ContentConfig.GetConfig().Get(MContext.GetIntFromQueryString("t"));

            int ccindex = MContext.GetIntFromQueryString("cc");
            if (ccindex > -1)
            {
                currentChild = Channels.GetChildContent(ccindex, false);
            }
            
            if (pulg == null && currentChild != null)
            {
                pulg = ContentConfig.GetConfig().Get(currentChild.ContentType);
            }

            if (pulg == null && cn != null)
            {
                pulg = ContentConfig.GetConfig().Get(cn.ContentType);
            }

            if (pulg == null)
            {
                pulg = ContentConfig.DefaultType();
            }

            if (pulg == null)
            {
                DivDialog.ShowDialog(GetLang("did not find configuration types"));
            }
           
            typeCode = pulg.Code;

            txtUser = FindControl("txtUser") as TextBox;
            begindate = FindControl("begindate") as DropDownCalendar;
            enddate = FindControl("enddate") as DropDownCalendar;
            getdate = FindControl("getdate") as CheckBox;
            contenttypes = FindControl("contenttypes") as ContentTypeSelect;
            gridView = FindControl("gridView") as GridView;
            toPage = FindControl("toPage") as Pagination;
            btSearch = FindControl("search") as Button;
            btDelete = FindControl("delete") as LinkButton;
            btAllow = FindControl("allow") as LinkButton;
            btDeny = FindControl("deny") as LinkButton;
            btState = FindControl("state") as LinkButton;
            btSpecial = FindControl("btSpecial") as LinkButton;
            btTransfer = FindControl("btTransfer") as LinkButton;
            buildlist = FindControl("buildlist") as CheckBox;
            allows = FindControl("allows") as CheckBox;
            btBuildindex = FindControl("buildindex") as Button;
            btStick = FindControl("SortOrder") as LinkButton;
            btBuild = FindControl("build") as Button;
            txtKey = FindControl("txtKey") as TextBox;
            addlink = FindControl("add") as HyperLink;
            approval = FindControl("approval") as Literal;
            admincts = FindControl("admincts") as Literal;
            change = FindControl("change") as Button;
            reIndex = FindControl("reIndex") as RecommendButtonList;
            conmenu = FindControl("conmenu") as ContentListMenu;

            // The type selector is locked whenever a plugin was resolved. It only displays the
            // type, which btSearch_Click then carries into the search URL.
            if (pulg != null)
            {
                contenttypes.Enabled = false;
            }

            input=FindControl("input") as Button;
            upload = FindControl("upload") as FileUpload;

            if (input != null)
            {
                input.Click += new EventHandler(input_Click);
            }

            if (change != null)
            {
                // The reset popup gets this page's query string appended, so it opens with the
                // same channel, type and filters.
                DivDialog.RegistPopupScript(change, ResolveUrl(Urls.GetUrl("resetf") + Page.Request.Url.Query), 400, 200);
            }

            // The filter controls are refilled from the query string on every request. Searches
            // travel by redirect (btSearch_Click), not by postback state, so the URL is the only
            // source of the current filters.
            contenttypes.SelectedValue = pulg.ID.ToString();
            txtKey.Text = MContext.GetQueryString("w");

            txtUser.Text = MContext.GetQueryString("u");

            toPage.PageSize = SiteConfig.GetConfig().PageSize;
            
            btBuildindex.Click += new EventHandler(buildindex_Click);

            btSearch.Click += new EventHandler(btSearch_Click);
            btDelete.Click += new EventHandler(btDelete_Click);
            
            btAllow.Click += new EventHandler(btAllow_Click);
            btDeny.Click += new EventHandler(btDeny_Click);
            btBuild.Click += new EventHandler(btBuild_Click);
            btStick.Click += new EventHandler(btStick_Click);
            btState.Click += new EventHandler(btState_Click);
            
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            reIndex.Click += new EventHandler(btRmd_Click);

            if (conmenu != null)
            {
                conmenu.DataChanged += new EventHandler(conmenu_DataChanged);
            }
            
            DivDialog.RegistPostBackConfirm(btDelete, GetLang("Are you sure you want to delete", " contents") + "?");
            // The picker URLs carry 2 for transfer and 3 for specials. RaisePostBackEvent sends
            // code "2" to Transfer and every other code to ToSpecial.
            DivDialog.RegistPopupScript(btTransfer, ResolveUrl(Urls.FormatUrl("channels", 2, pulg.ID)), 400, 200);
            DivDialog.RegistPopupScript(btSpecial, ResolveUrl(Urls.FormatUrl("specials", 3)), 400, 200);

            selects = new CheckedScript();
            // The check-all function name is prefixed with ClientID so that two instances on one
            // page do not collide. The header checkbox calls it, wired in gridView_RowDataBound.
            selects.FunctionName = this.ClientID + "_checked"; 
                        
            // In a child view, the next nesting level comes from the current child level.
            // Otherwise it comes from the channel's own child-content definition, if it has one.
            if (currentChild != null)
            {
                child = currentChild.GetChild;
            }
            else if (cn != null && cn.HasChildContent)
            {
                child = cn.GetChildContent();
            }

            //添加新增链接
            if ((cn != null && cn.ContentType > -1 && cn.Childs.Count==0))
            {
                addlink.NavigateUrl = Urls.FormatUrl("contentedit", cn.ChannelId);
                if (currentChild != null)
                {
                    addlink.NavigateUrl += "&pid=" + MContext.GetGuidFromQueryString("p")
                        + "&t=" + pulg.ID
                        + "&cc=" + currentChild.Id;
                }
            }

            // When no direct link was set, the add link opens a channel picker dialog instead.
            if (string.IsNullOrEmpty(addlink.NavigateUrl))
            {
                addlink.NavigateUrl = "javascript:"
                    + DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("channels", 1, pulg.ID) + "&p=" + 3), 400, 200);
            }

            //处理post back
            if (Page.IsPostBack)
            {
                // On postback the grid is rebound here, before the click handlers run. This lets
                // the handlers find gridView.Rows with their checkboxes and DataKeys. First
                // requests are bound later, in OnPreRender.
                GridDataBind();
            }

            //处理子站
            if (currentChild != null)
            {
                // In a child view, transfer and list rebuilding are turned off.
                this.btTransfer.Enabled = false;
                buildlist.Checked = false;
                buildlist.Enabled = false;
                if (Page.Request.UrlReferrer != null)
                {
                    // The referrer is stored under parent id "p" so the site map trail below can
                    // link back to the list each ancestor was opened from.
                    ContentPath.Instance()[MContext.GetGuidFromQueryString("p")] = Page.Request.UrlReferrer.ToString();
                }
            }

            if (currentChild == null)
            {
                // Leaving the child view clears every stored ancestor path.
                ContentPath.Instance().Clear();
            }

            // Counts Stayed items of this type in the channel. A page of size 1 is fetched only to
            // read TotalCount for the Approve tab label.
            int count=Accessor.GetContents(typeCode,channelId,ApproveState.Stayed,1,1).TotalCount;
            // Base URL for both tabs. The approval tab appends "&s=1". In a child view "p" is kept
            // so both tabs stay on the same parent.
            string appurl = Page.Request.Url.AbsolutePath
                  + "?c=" + channelId + "&t=" + pulg.ID;
            if (currentChild != null)
            {
                appurl += "&p=" + MContext.GetGuidFromQueryString("p"); //p为父内容id
            }

            // The manage view hides approve and deny. The approval view hides build, state,
            // recommend, stick, special and import.
            if (state < 0)
            {

                btAllow.Visible = false;
                btDeny.Visible = false;
                allows.Visible = false;

                approval.Text = "<li> <a href ='" + appurl + "&s=1'>" + GetLang("Approve") + "(" + count + ")</a></li>";
                admincts.Text = "<li class='active'><a>"
                    + GetLang("Manage")+ResourceLoader.Replace(pulg.Name)+"<span id='v_more'></span></a></li>";
            }
            else
            {
                admincts.Text = "<li> <a href ='" + appurl + "'>"
                    + GetLang("Manage")+ResourceLoader.Replace(pulg.Name) + "</a></li>";
                approval.Text = "<li class='active'><a>" + GetLang("Approve")
                    + "(" + count + ")<span id='v_more'></span></a></li>";
                btBuild.Visible = false;
                btBuildindex.Visible = false;
                btState.Visible = false;
                reIndex.Visible = false;
                btStick.Visible = false;
                btSpecial.Visible = false;
                upload.Visible = false;
                input.Visible = false;
            }

            Personals.Set(GetLang("Manage", " contents"), Page.Request.Path);
            
            if (state > -1)
            {
                SiteMap.AddNode(GetLang("Approve")+ResourceLoader.Replace(pulg.Name));
            }
            else
            {
                SiteMap.AddNode(GetLang("Manage") + ResourceLoader.Replace(pulg.Name));
            }

            if (cn != null)
            {
                SiteMap.AddNode(cn.ChannelName);

                if (currentChild != null)
                {
                    Guid cid = MContext.GetGuidFromQueryString("p");
                    Meta.Contents.Content content = null;
                    System.Collections.Specialized.NameValueCollection nv = new System.Collections.Specialized.NameValueCollection();
                    // Walks up from parent "p". For each ancestor, the list URL saved in
                    // ContentPath gives a "t" value that picks its type code, falling back to the
                    // channel's type. Each ancestor's subject maps to that URL. The loop ends when
                    // an item cannot be loaded or its ParentId is empty. Subjects already present
                    // keep their first (nearer) URL.
                    while (cid != Guid.Empty)
                    {
                        string ccpath=ContentPath.Instance()[cid];
                        string[] cpath=ccpath.Split('?');
                        string ctyptcode = cn.ContentTypeCode;
                        if (cpath.Length>1)
                        {
                            UrlParams urlparam = new UrlParams(cpath[1]);
                            if(!string.IsNullOrEmpty(urlparam["t"]))
                                ctyptcode=ContentConfig.GetCode(TypeParse.ToInt(urlparam["t"]));
                        }
                        content = Accessor.GetContent(ctyptcode, cid);
                        if (content != null)
                        {
                            if (nv[content.Subject] == null)
                                nv.Add(content.Subject, ContentPath.Instance()[cid]);
                            cid = content.ParentId;
                        }
                        else
                        {
                            cid = Guid.Empty;
                        }
                    }
                    // Nodes are added in reverse, so the root comes first. For example, if p=C,
                    // C's parent is B and B's parent is A, then nv holds C, B, A and the trail
                    // reads A, B, C.
                    for (int i = nv.Count - 1; i > -1; i--)
                    {
                        SiteMap.AddNode(nv.Keys[i], nv[i]);
                    }
                }
            }
        }

        /// <summary>
        /// A change made through the context menu rebinds the grid so the list shows the new data.
        /// </summary>
        void conmenu_DataChanged(object sender, EventArgs e)
        {
            GridDataBind();
        }

        /// <summary>
        /// 上传数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void input_Click(object sender, EventArgs e)
        {
            // Each row of the uploaded data with an "id" above 0 updates that existing item. Any
            // other row creates a new instance of the current type. Rows without a channel take
            // the current channelId.
            if (upload != null && upload.HasFile)
            {
                DataSet ds = new DataSet();
                ds.Load(upload.PostedFile.InputStream);
                foreach (DataRow row in ds)
                {
                    Meta.Contents.Content content = null;
                    int conid = TypeParse.ToInt(row["id"]);
                    if (conid > 0)
                    {
                        content = Accessor.GetContent(typeCode, conid);
                    }
                    else
                    {
                        content = ContentConfig.GetConfig().Get(typeCode).CreateInstance() as Meta.Contents.Content;
                    }
                    row.Fill(content);

                    if (content.ChannelId < 0) content.ChannelId = channelId;
                    // Rows whose channel fails the Build check are skipped without notice.
                    // Accepted rows are saved as Approved, and a new ContentId is created when the
                    // row gave none.
                    if (Permissions.Validate(content.ChannelId, Operations.Build))
                    {
                        if (content.ContentId == Guid.Empty)
                        {
                            content.ContentId = Guid.NewGuid();
                        }
                        content.State = ApproveState.Approved;
                        Accessor.Access(content, (conid > 0) ? ActionType.Update : ActionType.Add);
                    }
                }
            }
            GridDataBind();
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btState_Click(object sender, EventArgs e)
        {
            // Every checked item gets State 1 and the current user as ApprovedBy, written straight
            // through PropertiesUpdate.
            List<Meta.Contents.Content> approvedContents = new List<Meta.Contents.Content>();

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                if (selthis != null && selthis.Checked)
                {
                    // DataKeys[i].Value is the first data key, contentId, as set by DataKeyNames
                    // in InitGridView.
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                    Meta.Contents.Content content = Accessor.GetContent(typeCode, conid);
                    Accessor.PropertiesUpdate(typeCode, conid, new string[] { "State","ApprovedBy" }, new object[] { 1,Users.CurrentUser.NickName});

                    content.ApprovedBy = Users.CurrentUser.NickName;
                    approvedContents.Add(content);
                }
            }

            // When static pages are in use (AspxPage off), the generated page of each updated item
            // is deleted.
            if (!SiteConfig.GetConfig().AspxPage)
            {
                foreach (Meta.Contents.Content content in approvedContents)
                {
                    Accessor.DeletePage(content);
                }
            }

            GridDataBind();
        }
        

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // First requests bind here, after AttachChildControls has read the filters. Postbacks
            // were already bound earlier.
            if (!Page.IsPostBack) GridDataBind();

            // The block is registered once per page under this type's name plus ".popback", so
            // repeated PreRender calls add nothing.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName + ".popback"))
            {
                StringBuilder script = new StringBuilder();
                script.AppendLine("<script type='text/javascript'>");
                script.AppendLine("function popback(e,v){ ");
                script.AppendLine("  if (e=='1')");
                // Code '1' opens the content editor for channel v. The current URL goes in as
                // "ret" with "&" turned into "^", which ContentEditor turns back. Any other code
                // posts "e:v" back to this control.
                script.AppendLine("     window.location.href ='"+ResolveUrl(Urls.FormatUrl("contentedit", "'+v+'"))+"&ret="+HttpUtility.JavaScriptStringEncode(Page.Request.Url.PathAndQuery.Replace("&","^")) + "';");
                script.AppendLine("  else{");
                script.AppendLine("     var ev =e+':'+v;");
                script.AppendLine("     __doPostBack('" + this.UniqueID + "',ev);");
                script.AppendLine("   }");
                script.AppendLine("}");

                // Sends argument a to RaiseCallbackEvent. showAppflow writes the returned HTML
                // into this control's "_flowbox" element.
                script.AppendLine("function getAppflow(a){");
                script.AppendLine("this.id='" + this.ClientID + "_flowbox';");
                script.AppendLine(Page.ClientScript.GetCallbackEventReference(this, "a", "showAppflow", null) + ";");
                script.AppendLine("}");

                script.AppendLine("function showAppflow(a){");
                script.AppendLine("  document.getElementById('" + this.ClientID + "_flowbox').innerHTML=a;");                
                script.AppendLine("}");

                script.AppendLine("</script>");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + ".popback", script.ToString());

                // The returned string is discarded. The call is kept for its side effect of making
                // the page render the __doPostBack function that popback calls.
                Page.ClientScript.GetPostBackEventReference(this, "e");
            }
        }

       
        void buildindex_Click(object sender, EventArgs e)
        {
            // Rebuilds the index page after the access check. Any exception sends the user to the
            // error page with its message.
            Permissions.AccessCheck(9003, Operations.Enter);
            try
            {
                GeneratHtml.GeneratIndexPage();
                PageHelper.ShowMessageBox(Page,GetLang("Update", " success"));
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 设置页面数据的特别排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btStick_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                    Meta.Contents.Content content = Accessor.GetContent(typeCode,conid);
                    if (Permissions.Validate(content.ChannelId, Operations.Build))
                    {
                        // Toggles SortOrder: 0 becomes 1 and any other value becomes 0. Only items
                        // whose channel passes the Build check change.
                        Accessor.PropertiesUpdate(typeCode,conid, new string[] { "SortOrder" }, new object[] { (content.SortOrder == 0) ? 1 : 0 });
                    }
                }
            }
            GridDataBind();
        }

        void btRmd_Click(object sender, EventArgs e)
        {
            // A non-empty CommandArgument appends that recommend to each checked item. An empty
            // one clears the "recommends" field.
            string arg = ((RecommendButtonList)sender).CommandArgument;

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());

                    if (!string.IsNullOrEmpty(arg))
                    {
                        Accessor.AppedRecommends(typeCode, conid, new string[] { arg });
                    }
                    else
                    {
                        Accessor.PropertiesUpdate(typeCode, conid, "recommends", "");
                    }
                }
            }
            GridDataBind();
        }

        /// <summary>
        /// 生成网页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btBuild_Click(object sender, EventArgs e)
        {
            try
            {
                List<Meta.Contents.Content> builds = new List<Meta.Contents.Content>();

                for (int i = 0; i < gridView.Rows.Count; i++)
                {
                    GridViewRow row = gridView.Rows[i];
                    CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                    if (selthis != null && selthis.Checked)
                    {
                        Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                        Meta.Contents.Content content = Accessor.GetContent(typeCode, conid);
                        builds.Add(content);
                    }
                }

                // Checked items are queued as one background page task, with buildlist's checked
                // state passed in. Any exception while collecting or queuing is shown in a dialog.
                TaskAllowContents task = new TaskAllowContents(builds, buildlist.Checked,false);
                AsyncTaskRuntime.Instance().RegistTask(task, GetLang("Update", " page"));
                GridDataBind();
                
                string msg = GetLang("Update", " page", " tasks executed");
            
                DivDialog.ShowDialog(Page, msg);
            }
            catch (Exception err)
            {
                DivDialog.ShowDialog(Page, err.Message, "");
            }
        }
       
        void btDeny_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                    // Denying writes Denied and the approver, deletes the item's generated page,
                    // and rejects the item's approval-flow instance if there is one.
                    Accessor.PropertiesUpdate(typeCode,conid, new string[] { "State","ApprovedBy" }, new object[] { ApproveState.Denied, Users.CurrentUser.NickName });

                    Accessor.DeletePage(Accessor.GetContent(typeCode, conid));
                    AppflowInstance appflowinst = Approvals.GetAppflowInstance(conid);
                    if (appflowinst != null)
                    {
                        appflowinst.Approve(false);
                    }
                }
            }
            GridDataBind();
        }

        void btAllow_Click(object sender, EventArgs e)
        {
            List<Meta.Contents.Content> builds = new List<Meta.Contents.Content>();

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                    Meta.Contents.Content content = Accessor.GetContent(typeCode, conid);
                    // Approving writes Approved and the approver, and advances any approval-flow
                    // instance with true.
                    Accessor.PropertiesUpdate(typeCode, conid, new string[] { "State", "ApprovedBy" }, new object[] { ApproveState.Approved,Users.CurrentUser.NickName});
                    content.ApprovedBy = Users.CurrentUser.NickName;
                    AppflowInstance appflowinst = Approvals.GetAppflowInstance(content.ContentId); 
                    if (appflowinst != null)
                    {
                        appflowinst.Approve(true);
                    }
                    builds.Add(content);
                }
            }
            // Approved items get their pages queued only when "allows" is checked.
            if (allows.Checked)
            {
                TaskAllowContents task = new TaskAllowContents(builds, buildlist.Checked);
                AsyncTaskRuntime.Instance().RegistTask(task, GetLang("Update", " page"));
            }

            GridDataBind();
        }
      

        void btDelete_Click(object sender, EventArgs e)
        {
            string alertMsg = "";

            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;

                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());

                    Meta.Contents.Content content = Accessor.GetContent(typeCode, conid);

                    // Deletion is allowed with Delete rights on the item's channel or when the
                    // current user is its author. The subjects of other items are collected into
                    // the message shown after the rebind.
                    if (Validator.Validate(content.ChannelId, Operations.Delete)
                        || content.UserId == Users.CurrentUser.UserId)
                    {
                        Accessor.Access(content, ActionType.Delete);
                        AppflowInstance ait = Approvals.GetAppflowInstance(content.ContentId); 
                        if (ait != null)
                        {
                            ait.Approve(false);
                        }
                    }
                    else
                    {
                        alertMsg += "<br/>" + content.Subject;
                    }

                   
                }
            }
            GridDataBind();

            if (alertMsg.Length > 0)
            {
                DivDialog.ShowDialog(Page, GetLang("Some operations not execute") + alertMsg);
            }
        }

        void btSearch_Click(object sender, EventArgs e)
        {
            // Builds a GET URL from the filters and redirects, so GridDataBind reads them back
            // from the query string. Dates use the "d" short-date pattern of the current culture.
            string url = this.Page.Request.Url.AbsolutePath;

            url += "?t=" + contenttypes.SelectedValue;
            if (channelId > -1)
            {
                url += "&c=" + channelId;
            }

            if (!string.IsNullOrEmpty(txtKey.Text))
            {
                url += "&w=" + this.Page.Server.UrlEncode(txtKey.Text);
            }

            if (!string.IsNullOrEmpty(txtUser.Text))
            {
                url += "&u=" + this.Page.Server.UrlEncode(txtUser.Text);
            }

            if (getdate.Checked)
            {
                url += "&sd=" + begindate.Value.ToString("d") + "&ed=" + enddate.Value.ToString("d");
            }

            // "s" is added whenever state is not negative, so an approval view stays an approval
            // view after a search.
            if (state > -1)
                url += "&s=" + state;

            if (currentChild != null)
                url += "&p="+MContext.GetQueryString("p");

            this.Page.Response.Redirect(url);
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

               
                // Cell indexes follow the column order built in InitGridView: 0 checkbox, 1
                // recommends image, 2 sort image, 3 title link, 4 channel. Reordering columns
                // there means changing the indexes here.
                HyperLink title = (HyperLink)e.Row.Cells[3].Controls[0];
                Meta.Contents.Content content = e.Row.DataItem as Meta.Contents.Content;
                if (title.NavigateUrl == "")
                {
                    // With no page URL, a channel without a content template opens a preview
                    // dialog. Otherwise the link becomes "/show_<channel type>_<id>.aspx"; for
                    // example, type 3 and id 42 give /show_3_42.aspx.
                    if (content.Channel.ContentTemplate == "")
                    {
                        title.NavigateUrl = "javascript:" + DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("contentview", content.ContentId, content.ContentType)), 900, 500);
                        title.Target = "";
                    }
                    else
                    {
                        title.NavigateUrl = "/show_" + content.Channel.ContentType + "_" + content.Id + ".aspx";
                    }
                }

                // In approval channels the title cell gets a Menulayer whose getAppflow callback
                // loads the history for this content id.
                if (content.Channel.Approval > 0)
                {
                    Menulayer al = new Menulayer();
                    al.Argument = content.ContentId.ToString();
                    al.Callback = "getAppflow";
                    al.CssClass = "apptip";
                    al.Text = "&nbsp;";
                    e.Row.Cells[3].Controls.Add(al);
                }

                //处理推荐
                Image img = (Image)e.Row.Cells[1].Controls[0];
                // The image field is bound to "recommends" with format "{0}", so ImageUrl holds
                // the raw value, such as "4|7". Each id of -1 or above is turned into a name, the
                // names go into the tooltip, and the image becomes the recommended icon.
                if (!string.IsNullOrEmpty(img.ImageUrl))
                {
                    string recall = "";
                    foreach (string a in img.ImageUrl.Split('|'))
                    {
                        int i = TypeParse.ToInt(a);
                        if (i > -1)
                        {
                            string r = Dictionarys.IDToName(i);
                            if (!string.IsNullOrEmpty(r))
                                recall += r + " ";
                        }
                    }
                    img.Attributes.Add("title", recall);
                    img.ImageUrl = "../images/rec.gif";
                }
                else
                {
                    img.ImageUrl = "../images/norec.gif";
                    img.Visible = true;
                }

                // 修改状态
                img = (Image)e.Row.Cells[1].Controls[0];
                // The same image in cell 1 opens the state-setting popup for the item.
                DivDialog.RegistPopupScript(img, ResolveUrl(Urls.FormatUrl("stateset", content.ContentId, content.ContentType)), 400, 300);

                img = (Image)e.Row.Cells[2].Controls[0];
                // Cell 2 is bound to SortOrder the same way. A value above 0 shows the sorted
                // icon, and both cases open the state popup.
                if (TypeParse.ToInt(img.ImageUrl) > 0)
                {
                    img.Attributes.Add("title", "特别排序");
                    img.ImageUrl = "../images/sor.gif";
                }
                else
                {
                    img.ImageUrl = "../images/nosor.gif";
                    img.Visible = true;
                }
                DivDialog.RegistPopupScript(img, ResolveUrl(Urls.FormatUrl("stateset", content.ContentId, content.ContentType)), 400, 300);

                
                //处理颜色
                string color = gridView.DataKeys[e.Row.RowIndex].Values[1].ToString();
                HyperLink conN = (HyperLink)e.Row.Cells[3].Controls[0];
                if (!string.IsNullOrEmpty(color))
                {
                    conN.Text = "<font color = '" + gridView.DataKeys[e.Row.RowIndex].Values[1].ToString() + "'>" + conN.Text + "</font>";
                }

                //显示特别排序
                if (content.SortId > 0)
                {
                    EnumItem item =  Dictionarys.GetDDItem(content.SortId);
                    if (item != null)
                    {
                        e.Row.Cells[4].Text = e.Row.Cells[4].Text+" / "+item.Code;
                    }
                }

                string state=e.Row.Cells[6]. Text;
                e.Row.Cells[6].Text = ResourceLoader.GetString(state);
                

                CheckBox chk = (CheckBox)e.Row.Cells[0].FindControl("check");
                if (chk != null)
                {
                    // Each row checkbox is registered with CheckedScript so that the check-all
                    // function can toggle it.
                    selects.AddControlId(chk.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox all = (CheckBox)e.Row.Cells[0].FindControl("check_all");
                if (all != null)
                {
                    all.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                }
            }
        }

        protected void GridDataBind()
        {
            // Columns are rebuilt on every bind, so the cell indexes used in gridView_RowDataBound
            // always match this layout.
            InitGridView();
            #region 生成查询参数
            int userid = -1;
            string userstr = Page.Server.UrlDecode(MContext.GetQueryString("u"));
            if (!string.IsNullOrEmpty(userstr))
            {
                // "u" may be a numeric user id or a name. A value that ToInt turns into -1 is
                // looked up as a name. An unknown user leaves userid at -1.
                int uid = TypeParse.ToInt(userstr);
                User user = (uid == -1) ? Users.GetUser(userstr) : Users.GetUser(uid);
                userid = (user == null) ? -1 : user.UserId;
            }

            string keyword = Page.Server.UrlDecode(MContext.GetQueryString("w"));
            int channelid = MContext.GetIntFromQueryString("c");

            DateTime bdate = TypeParse.ToDateTime(Page.Request["sd"], DateTime.MinValue);
            DateTime edate = TypeParse.ToDateTime(Page.Request["ed"], DateTime.MinValue);

            // The date filter is ticked only when both "sd" and "ed" parse. Otherwise the pickers
            // show the last month, but bdate and edate stay MinValue for the query.
            if (bdate != DateTime.MinValue && edate != DateTime.MinValue)
            {
                begindate.Value = bdate;
                enddate.Value = edate;
                getdate.Checked = true;
            }
            else
            {
                begindate.Value = DateTime.Now.AddMonths(-1);
                enddate.Value = DateTime.Now;
            }
            // Channels the current user administers for channelId. Their ids form the filter for
            // the non-child query.
            List<Meta.Contents.Channel> adchns = Validator.GetMyAdmins(channelId);
            List<int> achnids=new List<int>();
            foreach(var achn in adchns)
            {
                achnids.Add(achn.ChannelId);
            }
            #endregion

            if (currentChild != null)
            {
                // A state above 0 lists Stayed items. A state of 0 or below lists Approved items.
                // In a child view the query is by parent content "p" rather than by channel.
                ApproveState cstate = state > 0 ? ApproveState.Stayed : ApproveState.Approved;
                ObjectSet contents = Accessor.GetContents(typeCode, userid, MContext.GetGuidFromQueryString("p"), cstate, keyword, bdate, edate, toPage.PageIndex, toPage.PageSize, new SortOrder());
                toPage.TotalData = contents.TotalCount;
                gridView.DataSource = contents.List;
                gridView.DataBind();
            }
            else if(achnids.Count>0)
            {
                ApproveState rstate = state > 0 ? ApproveState.Stayed : ApproveState.Approved;
                ObjectSet contents = Accessor.GetContents(typeCode, userid, achnids.ToArray(), rstate, keyword, bdate, edate, toPage.PageIndex, toPage.PageSize, new SortOrder());
                               
                toPage.TotalData = contents.TotalCount;
                gridView.DataSource = contents.List;
                gridView.DataBind();
            }                      

            // Script() is built after binding, so it holds the ids registered during RowDataBound.
            // Registration is keyed by type name, so only the first bind in a request emits its
            // script.
            string script = selects.Script();
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script);
            }
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // Key 0, contentId, is what the bulk handlers read through DataKeys[i].Value. Key 1,
            // color, is read in gridView_RowDataBound.
            gridView.DataKeyNames = new string[] { "contentId","color" };

            TemplateField ti = new TemplateField();
            ti.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            ti.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            ti.ItemStyle.Width = Unit.Pixel(20);
            gridView.Columns.Add(ti);

            ImageField imgr = new ImageField();
            imgr.DataImageUrlField = "recommends";
            imgr.DataImageUrlFormatString = "{0}";
            imgr.ItemStyle.Width = Unit.Pixel(20);
            imgr.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(imgr);

            imgr = new ImageField();
            imgr.DataImageUrlField = "SortOrder";
            imgr.DataImageUrlFormatString = "{0}";
            imgr.ItemStyle.Width = Unit.Pixel(20);
            imgr.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(imgr);

            HyperLinkField link = new HyperLinkField();
            link.DataNavigateUrlFields = new string[] { "pageurlb" };
            link.DataNavigateUrlFormatString = "{0}";
            link.DataTextField = "Subject";
            link.HeaderText = GetLang("Title");
            link.Target = "_blank";
            gridView.Columns.Add(link);

            BoundField tfield = new BoundField();
            tfield.HeaderText = "栏目/分类";
            tfield.DataField = "channelname";
            tfield.ItemStyle.Width = Unit.Pixel(160);
            gridView.Columns.Add(tfield);

            link = new HyperLinkField();
            // The user column links to the profile page only when appsettings "member" is 1 and
            // the permission check passes. Otherwise it shows plain text.
            if (MetaConfig.GetSection("appsettings").GetInt("member") == 1 && Permissions.Validate(9004, Operations.Enter))
            {
                link.DataNavigateUrlFields = new string[] { "userid" };
                link.DataNavigateUrlFormatString = Urls.GetUrl("profile");
            }
            link.ItemStyle.Width = Unit.Pixel(80);
            link.DataTextField = "username";
            link.HeaderText = GetLang("User");
            gridView.Columns.Add(link);

            tfield = new BoundField();
            tfield.HeaderText = GetLang("Dateline");
            tfield.DataField = "dateline";
            tfield.ItemStyle.Width = Unit.Pixel(120);
            gridView.Columns.Add(tfield);

            link = new HyperLinkField();
            link.DataNavigateUrlFields = new string[] { "channelid", "contentId" };
            // "gid" takes the contentId field ({1}). In a child view the child type is appended so
            // the editor creates the right type.
            link.DataNavigateUrlFormatString = Urls.GetUrl("contentedit") + "&gid={1}";
            if (currentChild != null)
            {
                link.DataNavigateUrlFormatString += "&t=" + pulg.ID;
            }
            link.Text = GetLang("Edit");
            link.ItemStyle.Width = Unit.Pixel(30);
            link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(link);

            link = new HyperLinkField();
            link.DataNavigateUrlFields = new string[] { "contentId" };
            link.DataNavigateUrlFormatString = Urls.GetUrl("relate") + "&t=" + pulg.Code;
            link.ItemStyle.Width = Unit.Pixel(30);
            link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            link.Text = GetLang("Relate");
            gridView.Columns.Add(link);

            link = new HyperLinkField();
            link.DataNavigateUrlFields = new string[] { "contentId" };
            // The comment list gets this page as "ret", with "&" turned into "^" so it stays one
            // query value.
            link.DataNavigateUrlFormatString = Urls.GetUrl("commentlist") + "?gid={0}&ret=" + Page.Request.Url.PathAndQuery.Replace("&", "^");
            link.ItemStyle.Width = Unit.Pixel(30);
            link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            link.Text = GetLang("Comment");
            gridView.Columns.Add(link);

            if (child != null)
            {
                link = new HyperLinkField();
                link.DataNavigateUrlFields = new string[] { "contentId", "channelid" };
                // Links back to this page to list the row's children. For example, row channel 5,
                // content G, child type 7 and child id 2 give "?c=5&t=7&cc=2&p=G".
                link.DataNavigateUrlFormatString = Page.Request.Path + "?c={1}&t=" + child.ContentType + "&cc="+child.Id+"&p={0}";
                link.ItemStyle.Width = Unit.Pixel(30);
                link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                link.Text = child.Name;
                gridView.Columns.Add(link);
            }

            // Types flagged HasMore get an Expand link to their extension editor, keyed by
            // MoreCode and the content id.
            if (pulg.HasMore)
            {
                link = new HyperLinkField();
                link.DataNavigateUrlFields = new string[] { "contentId" };
                link.DataNavigateUrlFormatString = Urls.FormatUrl("contentextend", pulg.MoreCode, "{0}");
                link.ItemStyle.Width = Unit.Pixel(30);
                link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                link.Text = GetLang("Expand");
                gridView.Columns.Add(link);
            }
        }

        /// <summary>
        /// Moves the checked items to channel cid. Items already there are skipped, and so are
        /// items whose channel has an extension id that differs from the target's. Each distinct
        /// source channel is recorded once so its index can be regenerated.
        /// </summary>
        void Transfer(int cid)
        {
            Meta.Contents.Channel channel = Channels.GetChannel(cid);
            if (channel == null) return;

            List<Meta.Contents.IChannel> modifiedChannels = new List<Meta.Contents.IChannel>();
            List<Meta.Contents.Content> contentRebuilds = new List<Meta.Contents.Content>();

            // 转移栏目
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;
                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                    Meta.Contents.Content content = Accessor.GetContent(typeCode, conid);
                    if (content.ChannelId == cid) continue;

                    if (content.Channel.ExtendId > 0 && content.Channel.ExtendId != channel.ExtendId) continue;
                    bool exist = false;
                    foreach(var cn in modifiedChannels)
                    {
                        if(cn.ChannelId==content.ChannelId)
                        {
                            exist=true;
                            break;
                        }
                    }
                    if (!exist) modifiedChannels.Add(content.Channel);

                    try
                    {
                        // An item's extension row follows it by setting OwnerType to the target
                        // channel before channelid is written.
                        if (content.Channel.ExtendId > 0)
                        {
                            ExtendRow row1 = DataExtend.GetExtendRow(content.Id, content.ChannelId, content.Channel.ExtendId);
                            if (row1 != null)
                            {
                                row1.OwnerType = cid;
                                DataExtend.ExtendRowAction(row1, ActionType.Update);
                            }
                        }

                        content.ChannelId = cid;

                        Accessor.PropertiesUpdate(typeCode, conid, "channelid", cid);
                    }
                    catch { }

                    // Approved items with a non-absolute PageUrl lose their old page, get an empty
                    // URL, and are queued for a rebuild. Items with an absolute PageUrl are left
                    // as they are.
                    if (content.State == ApproveState.Approved && !StringHelper.IsAbsoluteUrl(content.PageUrl))
                    {
                        Accessor.DeletePage(content);
                        content.PageUrl = "";
                        contentRebuilds.Add(content);

                    }
                }
            }
            // Two tasks are queued: one regenerates the recorded channel indexes, the other
            // rebuilds the moved pages.
            TaskGeneratCnIndex task = new TaskGeneratCnIndex(modifiedChannels, true);
            AsyncTaskRuntime.Instance().RegistTask(task, GetLang("Update", " page"));

            TaskAllowContents task1 = new TaskAllowContents(contentRebuilds, true);
            AsyncTaskRuntime.Instance().RegistTask(task1, GetLang("Update", " page"));
            GridDataBind();
        }

        void ToSpecial(int cid)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox selthis = row.Cells[0].FindControl("check") as CheckBox;
                if (selthis != null && selthis.Checked)
                {
                    Guid conid = new Guid(gridView.DataKeys[i].Value.ToString());
                    Meta.Contents.Content content = Accessor.GetContent(typeCode, conid);
                    if (content != null)
                    {
                        // Each checked item that can be loaded is indexed into special cid. The
                        // build flag is 1 when the permission check passes, otherwise 0.
                        int build = Permissions.Validate(9001, Operations.Add) ? 1 : 0;
                        Specials.CreateIndex(content, cid, build);
                    }
                }
            }
            GridDataBind();
        }

        #region IPostBackEventHandler Members
        public void RaisePostBackEvent(string eventArgument)
        {
            // The argument is "code:id" from popback. For example, "2:15" gives Transfer(15) and
            // "3:15" gives ToSpecial(15). A missing part or an id below 0 does nothing.
            if (string.IsNullOrEmpty(eventArgument)) return;
            string[] args = eventArgument.Split(':');
            if (args.Length < 2) return;

            int cid = TypeParse.ToInt(args[1]);
            if (cid < 0) return;

            if (args[0] == "2")
            {
                Transfer(cid);
            }
            else
                ToSpecial(cid);
        }
        #endregion

        #region ICallbackEventHandler Members
        /// <summary>
        /// Holds the HTML built in RaiseCallbackEvent until GetCallbackResult returns it, within
        /// the same callback request.
        /// </summary>
        private string apphtm;
        public string GetCallbackResult()
        {
            return apphtm;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // The argument is the content id set as the Menulayer argument. new Guid throws
            // FormatException on a malformed string.
            Guid cid = new Guid(eventArgument);
            List<Meta.Contents.AppflowData> flows = Approvals.GetAppflowData(cid);
            if (flows.Count > 0)
            {
                apphtm = "<table width=100% cellpadding='0' cellspacing='0'>";
                foreach (var flow in flows)
                {
                    // Each flow record becomes one row with time, encoded user name and a tick or
                    // cross. Non-empty comments get an extra encoded row below.
                    apphtm += "<tr><td>" + flow.CreateTime.ToString()
                        + "</td><td>" + HttpUtility.HtmlEncode(flow.User.UserName)
                        + "</td><td style='color:#ff6600'>" + ((flow.Approved) ? "√" : " ×") + "</td></tr> ";
                    if (!string.IsNullOrEmpty(flow.Comments))
                    {
                        apphtm += "<tr><td colspan='3'><p>" + HttpUtility.HtmlEncode(flow.Comments) + "</p></td></tr>";
                    }
                }
                apphtm+="</table>";
            }
            else
            {
                // With no flow records, a fixed not-yet-reviewed notice is returned.
                apphtm = "<p>未审核</p>";
            }
        }
        #endregion
    }
}
