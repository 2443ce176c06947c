/*
 * Admin control for managing comments. Without a positive "pid" it shows a paged grid filtered by
 * content (gid) and comment-type tab. With one it shows that comment's replies and a box for
 * posting a reply. AttachChildControls reads the query, checks permissions, finds the template
 * controls, wires events and builds the type tabs. Binding runs there on postbacks, so handlers
 * can read the rows, and in OnPreRender on the first request. Handlers change State, delete or add
 * comments through Comments.Access, then rebind. A client callback returns the smiley picker HTML.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class CommentList
        : BaseTemplateControl, ICallbackEventHandler
    {
        GridView gridView;
        Pagination toPage;
        CheckedScript selects;
        Button btDelete, btAllow, btBack,btpost,btUp;
        Literal tab;
        TextBox txtbody;
        Panel rebox;
        Guid gid;
        int parentId, type;
        /// <summary>
        /// Built by RaiseCallbackEvent and returned by GetCallbackResult. It starts empty, so its
        /// text comes only from the current request's callback.
        /// </summary>
        string imgs = "";
        public CommentList()
            : base()
        {
            FileUrl = UIUtils.ResolveControlUrl("commentList.ascx");
        }

        protected override void AttachChildControls()
        {
            // Callbacks return before any setup, so the fields below stay unset and only the
            // smiley callback methods run.
            if (Page.IsCallback)
            {
                return;
            }

            #region

            gid = MContext.GetGuidFromQueryString("gid"); //代表是管理内容的评论

            parentId = MContext.GetIntFromQueryString("pid");
            if (parentId > 0)
            {
                // A reply page takes its type from the parent comment, not from "t". The comment
                // is read without a null check.
                type = Comments.GetComment(parentId).CommentType;//评论的没有归属类型
            }
            else
            { type = MContext.GetIntFromQueryString("t", 0); }

            //类型管理权限验证        
            EnumType dtype = Dictionarys.GetDDType("commenttype");
            // Type permissions apply only when the "commenttype" dictionary exists and has Access
            // set. Each type id is then treated as an operation on dtype.ID.
            bool auth = dtype != null && dtype.Access;
            // Type 0, the default list, needs no type permission.
            if (type > 0)
            {
                if (auth)
                    Permissions.AccessCheck(dtype.ID, type);
            }
            #endregion

            ////FindControl
            gridView = FindControl("gridView") as GridView;
            toPage = FindControl("toPage") as Pagination;
            btBack = FindControl("back") as Button;
            btDelete = FindControl("delete") as Button;
            btUp = FindControl("btUp") as Button;
            btAllow = FindControl("btAllow") as Button;
            btpost = FindControl("btpost") as Button;
            txtbody = FindControl("txtbody") as TextBox;
            rebox = FindControl("rebox") as Panel;

            //事件                
            CommentListMenu menu = FindControl("conmenu") as CommentListMenu;
            menu.DataChanged += new EventHandler(conmenu_DataChanged);

            toPage.PageSize = SiteConfig.GetConfig().PageSize;
            gridView.RowDataBound += gridView_RowDataBound;
            gridView.RowCommand += gridView_RowCommand;
            btDelete.Click += btDelete_Click;
            btAllow.Click += btAllow_Click;
            btBack.Click += btBack_Click;

            //权限
            Permissions.AccessCheck(9003, 2);

            DivDialog.RegistPostBackConfirm(btDelete,
                GetLang("Are you sure you want to delete",
                " contents") + "?");

            selects = new CheckedScript();
            // The header "check all" box calls this script function. See gridView_RowDataBound.
            selects.FunctionName = ClientID + "_checked";

            tab = FindControl("tab") as Literal;

            #region
            Dictionary<int, string> menuItems 
                = new Dictionary<int, string>();
            // Key 0 is the default tab. Dictionary.Add throws if a dictionary item also has Id 0.
            menuItems.Add(0, "默认");
            List<EnumItem> types
                = Dictionarys.GetDDEnums("commenttype");
            foreach (EnumItem item in types)
            {
                menuItems.Add(item.Id, item.Code);
            }

            // A tab is skipped when type permissions apply and the user fails the check for it.
            // The current type renders as an active item with no link. Each other tab links to the
            // same path with only "?t=", so gid and pid are dropped. Example: with type 2, tab 2
            // is active and tab 0 links to path?t=0.
            foreach (int val in menuItems.Keys )
            {
                if (val > 0)
                {
                    if (auth)
                    {
                        if (!Permissions.Validate(dtype.ID, val))
                            continue;
                    }
                    if (val == type)
                    {
                        tab.Text += "<li class='active'><a>"
                          + menuItems[val] + "</a></li>";
                    }
                    else
                    {
                        tab.Text += "<li><a href='"
                            + Page.Request.Path
                            + "?t=" + val + "'>"
                            + menuItems[val] + "</a></li>";
                    }
                }
                else
                {
                    // Tab 0 is shown whatever the user's permissions.
                    if (val == type)
                    {
                        tab.Text += "<li class='active'><a>"
                        + menuItems[val] + "</a></li>";
                    }
                    else
                    {
                        tab.Text += "<li><a href='"
                            + Page.Request.Path + "?t=" + val + "'>"
                            + menuItems[val] + "</a></li>";
                    }
                }
            }
            #endregion

            // On postback the grid is bound here, before click and row events fire. The handlers
            // depend on the rows and DataKeys this creates. The first request binds in OnPreRender
            // instead.
            if (Page.IsPostBack)
            {
                GridDataBind();
            }


            //站点地图
            if (gid != Guid.Empty)
            {
                // The content is read without a null check. Its channel name and subject become
                // site map nodes ahead of the manage node.
                Meta.Contents.Content cont = Accessor.GetContent(gid);
                SiteMap.AddNode(cont.Channel.ChannelName);
                SiteMap.AddNode(cont.Subject);
            }
            else
            {
                btBack.Visible = false;
                Personals.Set(GetLang("Comment",
                    " manage"), Page.Request.Path);
            }

            // The referrer is saved only on the first request, so it survives later postbacks in
            // view state.
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)
            {
                //返回主页面
                ViewState["returl"] = Page.Request.UrlReferrer.ToString();
            }
            Menulayer btface = FindControl("insface") as Menulayer;
            //单页
            if (parentId > 0)
            {
                // Reply page: the up button replaces back, paging is hidden because replies are
                // not paged, and posting is wired.
                btUp.Visible = true;
                btBack.Visible = false;
                btUp.Click += new EventHandler(btUp_Click);
                toPage.Visible = false;
                btpost.Click += new EventHandler(btpost_Click);
            }
            else
            {
                // List mode hides the face menu, up button, reply box and post button. The back
                // button stays only when a content gid is given.
                btface.Visible = false;
                btUp.Visible = false;
                rebox.Visible = false;
                btpost.Visible = false;
                //删除主页返回
                if (gid == Guid.Empty)
                {
                    btBack.Visible = false;
                }
            }

            SiteMap.AddNode(GetLang("Comment", " manage"));
        }
        void conmenu_DataChanged(object sender, EventArgs e)
        {
            GridDataBind();
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The first request binds here, after AttachChildControls has set the filters and
            // columns.
            if (!Page.IsPostBack)
            {
                GridDataBind();
            }
            // Registered once per page. insertAtCaret appends an [em:name] tag through
            // document.selection, an older Internet Explorer selection API. getFace starts the
            // callback, and showFace writes the result into the element with id ClientID +
            // "_face".
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "insertAtCaret"))
            {
                string script = @"
<script type='text/javascript'>
    function insertAtCaret(t) {
        var e = document.getElementById('" + txtbody.ClientID + @"');
        e.focus();
        document.selection.createRange().text += '[em:'+t+']';
    }  
    function getFace(a){
        this.id='" + ClientID + @"_face';
        " + Page.ClientScript.GetCallbackEventReference(this, "a", "showFace", null) + @";
    }
    function showFace(a){
        document.getElementById('" + ClientID + @"_face').innerHTML=a;
    }
</script>";
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "insertAtCaret", script);
            }
        }

        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // A ButtonField's CommandArgument is the row index. That index then reads the comment
            // id from DataKeys.
            int index = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[index].Value.ToString());
            if (e.CommandName == "app")
            {
                Comment content = Comments.GetComment(id);
                // Toggle: State 1 becomes 2, and any other state becomes 1. Example: 0 becomes 1,
                // 1 becomes 2, 2 becomes 1.
                if (content.State == 1)
                {
                    content.State = 2;
                }
                else
                {
                    content.State = 1;
                }
                Comments.Access(content, ActionType.Edit);
            }
            // The grid is rebound after every row command, whatever its name.
            GridDataBind();
        }
        void btAllow_Click(object sender, EventArgs e)
        {
            // Rows and DataKeys share index i because both come from the same binding.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox cb = row.Cells[0].FindControl("check") as CheckBox;
                if (cb != null && cb.Checked)
                {
                    int id = TypeParse.ToInt(gridView.DataKeys[i].Value);
                    Comment content = Comments.GetComment(id);
                    // Approval sets State 1 whatever the previous state was.
                    content.State = 1;

                    Comments.Access(content, ActionType.Edit);
                }
            }

            GridDataBind();
        }
        void btpost_Click(object sender, EventArgs e)
        {
            // The reply copies subject, content id, content type and comment type from the parent.
            // Author and IP come from the current user and request.
            Comment model = new Comment();
            Comment parent = Comments.GetComment(parentId);
            model.ParentId = parentId;
            model.Subject = parent.Subject;
            model.ContentId = parent.ContentId;
            model.ContentType = parent.ContentType;
            model.Content = txtbody.Text;
            model.Dateline = DateTime.Now;
            model.UserId = Users.CurrentUser.UserId;
            model.UserName = Users.CurrentUser.UserName;
            model.UserIP = MContext.GetUserIP();
            model.CommentType = parent.CommentType;
            Comments.Access(model, ActionType.Add);
            GridDataBind();
        }
        void btUp_Click(object sender, EventArgs e)
        {
            try
            {

                // Goes up to the parent's parent when it has one, otherwise back to the list,
                // carrying "ret" and gid along. Any exception during the lookup or redirect is
                // swallowed.
                string url1 = Page.Request.Path;
                Comment parent = Comments.GetComment(parentId);
                url1 += "?ret=" + MContext.GetQueryString("ret");
                if (parent.ParentId > 0)
                {
                    url1 += "&pid=" + parent.ParentId;
                }
                if (gid != Guid.Empty)
                {
                    url1 += "&gid=" + gid.ToString();
                }
                MContext.Redirect(url1);
            }
            catch { }
        }
        void btBack_Click(object sender, EventArgs e)
        {
            // Inside "ret", "&" is written as "^" so the whole address fits in one query value.
            // Example: "list.aspx?a=1^b=2" becomes "list.aspx?a=1&b=2". The redirect happens only
            // when IsLocalUrl accepts the result.
            string url = MContext.GetQueryString("ret");
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Replace("^", "&");
                if (IsLocalUrl(url))
                {
                    Page.Response.Redirect(url);
                }
            }
        }

        /// <summary>
        /// Returns true only for relative paths, or for absolute http/https URLs whose host matches
        /// the current request.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            string u = url.Trim();
            // "//" and backslash prefixes are rejected because browsers can read them as another
            // host.
            if (u.StartsWith("//") || u.StartsWith("/\\") || u.StartsWith("\\"))
            {
                return false;
            }
            Uri uri;
            // The host match ignores case. Any other scheme, such as ftp, returns false.
            if (Uri.TryCreate(u, UriKind.Absolute, out uri))
            {
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Page.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }
            // A relative value passes if it has no colon, or if a '/', '?' or '#' comes before its
            // first colon. Example: "a/b:c" has the colon at 3 and the slash at 1, so it passes.
            // "javascript:x" has none of those characters, so it fails.
            return u.IndexOf(':') < 0 || u.IndexOf(':') > u.IndexOfAny(new char[] { '/', '?', '#' }) && u.IndexOfAny(new char[] { '/', '?', '#' }) >= 0;
        }

        void btDelete_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox cb = row.Cells[0].FindControl("check") as CheckBox;
                if (cb != null && cb.Checked)
                {
                    int id = TypeParse.ToInt(gridView.DataKeys[i].Value);
                    Comment content = Comments.GetComment(id);
                    // Each checked row's comment is loaded and deleted.
                    Comments.Access(content, ActionType.Delete);
                }
            }

            GridDataBind();
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Each row checkbox id is registered so the check-all script can reach it.
                CheckBox cb = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (cb != null)
                {
                    selects.AddControlId(cb.ClientID);
                }
                // Cells 6 and 7 are the reply and toggle columns, following the column order in
                // InitGridView.
                LinkButton app = e.Row.Cells[7].Controls[0] as LinkButton;
                // State 1 shows "屏蔽", State 0 shows "通过", and any other state shows "取消" in red.
                if ((e.Row.DataItem as Comment).State != 1)
                {
                    app.Text = "通过";
                    if ((e.Row.DataItem as Comment).State != 0)
                    {
                        app.Text = "取消";
                        app.Style.Add(HtmlTextWriterStyle.Color, "red");
                    }
                }
                else
                    app.Text = "屏蔽";

                Comment con = e.Row.DataItem as Comment;
                HyperLink reply = e.Row.Cells[6].Controls[0] as HyperLink;
                // Example: three replies turn the link into "回复(3)".
                if (con.Childs.Count > 0)
                {
                    reply.Text += "(" + con.Childs.Count + ")";
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox cball = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (cball != null)
                {
                    cball.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                }
            }
        }



        #region GridView 显示内容
        protected void GridDataBind()
        {
            InitGridView();

            // A negative parentId binds a paged page of comments for gid and type and sets the
            // pager total. Any other value binds all replies of parentId.
            if (parentId < 0)
            {
                ObjectSet os = Comments.GetComments(gid, new int[] { type },
                    -1, toPage.PageIndex, toPage.PageSize, true);

                toPage.TotalData = os.TotalCount;

                gridView.DataSource = os.List;
            }
            else
            {
                gridView.DataSource = Comments.GetChilds(parentId);
            }
            gridView.DataBind();

            // The script is built after DataBind because RowDataBound registers the checkbox ids
            // during binding.
            string selscript = selects.Script();

            Page.ClientScript.GetCallbackEventReference(this,
                btDelete.UniqueID, "", "");
            // Only the first GridDataBind of a request registers the script. Later rebinds in that
            // request keep the first version.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, selscript);
            }
        }
        protected void InitGridView()
        {
            // Columns are rebuilt on every bind. Their order fixes the cell indexes used in
            // gridView_RowDataBound, and DataKeyNames supplies the ids the handlers read.
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "id" };

            #region heard check box
            TemplateField tf = new TemplateField();
            tf.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tf.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tf.ItemStyle.Width = 30;
            gridView.Columns.Add(tf);
            #endregion

            #region title
            HyperLinkField field = new HyperLinkField();
            field.DataNavigateUrlFields = new string[] { "pageurl" };
            field.DataNavigateUrlFormatString = "{0}";
            field.DataTextField = "Subject";
            field.ItemStyle.Width = 180;
            field.HeaderText = GetLang("Title");
            field.Target = "_blank";
            gridView.Columns.Add(field);

            #endregion

            #region content name

            BoundField bfield = new BoundField();
            bfield.HeaderText = GetLang("Content");
            bfield.DataField = "content";
            gridView.Columns.Add(bfield);
            #endregion


            #region user name
            bfield = new BoundField();
            bfield.ItemStyle.Width = 100;
            bfield.DataField = "username";
            bfield.HeaderText = GetLang("User");
            gridView.Columns.Add(bfield);
            #endregion



            #region ip
            bfield = new BoundField();
            bfield.HeaderText = "IP";
            bfield.DataField = "userIp";
            bfield.ItemStyle.Width = 80;
            gridView.Columns.Add(bfield);
            #endregion


            #region evthour
            bfield = new BoundField();
            bfield.HeaderText = GetLang("Date");
            bfield.DataField = "dateline";
            bfield.ItemStyle.Width = 120;
            gridView.Columns.Add(bfield);
            #endregion
            #region reply

            field = new HyperLinkField();
            field.DataNavigateUrlFields = new string[] { "id" };
            // Example: row id 15 links to "path?pid=15". When a gid is set, gid and ret are
            // appended so the back button still works on the reply page.
            string sdd = Page.Request.Path + "?pid={0}";
            if (gid != Guid.Empty)
            {
                sdd += "&gid=" + gid.ToString() + "&ret=" + MContext.GetQueryString("ret");
            }
            field.DataNavigateUrlFormatString = sdd;
            field.Text = "回复";
            field.ItemStyle.Width = 60;
            gridView.Columns.Add(field);
            #endregion

            #region attend 
            ButtonField bfield1 = new ButtonField();
            bfield1.ButtonType = ButtonType.Link;
            bfield1.CommandName = "app";
            // The link text is filled per row in gridView_RowDataBound.
            bfield1.DataTextField = "";
            bfield1.ItemStyle.Width = 60;
            gridView.Columns.Add(bfield1);
            #endregion
        }
        #endregion

        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return imgs;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Every file in the smilies folder becomes an image tag. The tag uses the file name
            // plus ".gif", whatever the file's real extension is, and clicking it inserts
            // [em:name]. The box wrapper is added only when at least one file exists.
            string path = Urls.ResolveUrl(SiteConfig.GetSmiliesPath());
            string dir = MContext.MapPath(path);
            string[] files = System.IO.Directory.GetFiles(dir);
            foreach (string file in files)
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(file);
                imgs += "<img src='" + path + name + ".gif' onclick=\"insertAtCaret('" + name + "')\"/>";
            }
            if (!string.IsNullOrEmpty(imgs))
            {
                imgs = "<div class='facebox'>" + imgs + "</div>";
            }
        }



        #endregion
    }
}
