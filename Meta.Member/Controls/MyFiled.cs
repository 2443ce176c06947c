/*
 * Holds two member-area controls. OnlineFriendListControl binds the current friend list after
 * filtering it to friends who are online. ContentPost is an object editor for submitting or
 * editing channel content. Its constructor resolves the channel from the "cid" query value and the
 * content plugin for that channel's type, and the plugin also picks the template. CreateObject
 * then loads the item named by "gid" or creates a new one, checks permissions, sets the approval
 * state and chooses where to return; Update saves the item and its extended fields and, when the
 * item is approved, queues page generation.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web;
using Meta.Data;
using Meta.Passport;

namespace Meta.Member.Controls
{
    /// <summary>
    ///在线好友列表
    /// </summary>
    public class OnlineFriendListControl : Meta.Controls.MetaDataList
    {
        /// <summary>
        /// The filter and bind run on every load, so the list reflects online status at each
        /// request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            System.Collections.Generic.List<Friend> fList = FriendAccess.GetFriends();
            System.Collections.Generic.List<Friend> fonline = new System.Collections.Generic.List<Friend>();
            foreach (Friend f in fList)
            {
                if (Users.IsOnline(f.FriendName))
                {
                    fonline.Add(f);
                }
            }
            base.DataSource = fonline;
            // The item format is passed through ResourceLoader.Replace before DataBind, so the
            // bound output uses the processed template.
            base.ItemFormatString = ResourceLoader.Replace(base.ItemFormatString, null);
            DataBind();
        }
    }
    /// <summary>
    /// 稿件投递
    /// </summary>
    public class ContentPost : ObjectEditorControl
    {
        private bool editMode;
        private string typeCode;
        private Guid contentId;
        private Meta.Contents.PluginItem pulg;
        private int cid;
        private Meta.Contents.Channel cn;
        public ContentPost()
        {
            // The channel and plugin are resolved in the constructor so that FileUrl is known
            // before the template loads; the template name comes from the plugin entity's Control
            // value.
            this.cid = MContext.GetIntFromQueryString("cid");
            cn = Meta.Contents.Channels.GetChannel(cid);
            if (cn == null)
            {
                PageHelper.RedirectErrorPage(this.GetLang("Invalid channel id"),this.RedirectUrl);
            }
            this.pulg = Meta.Contents.ContentConfig.GetConfig().Get(cn.ContentType);
            if (this.pulg == null || pulg.GetEntity() == null)
            {
                PageHelper.RedirectErrorPage(this.GetLang("ContentType not set"), RedirectUrl);
            }
            this.typeCode = this.pulg.Code;
            this.FileUrl = Urls.ResolveUrl("~/[memberpath]/controls/" + pulg.GetEntity().Control + ".ascx");
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The referrer is captured only on the first request, so postbacks keep the page the
            // user came from; CreateObject uses it as the fallback return target.
            if (!this.Page.IsPostBack)
            {
                if (this.Page.Request.UrlReferrer != null)
                {
                    this.ViewState["refurl"] = Page.Request.UrlReferrer.AbsoluteUri;
                }
            }
        }
        protected override object CreateObject()
        {
            this.editMode = false;
            Meta.Contents.Content c = null;
            this.contentId = MContext.GetGuidFromQueryString("gid");
            // A non-empty "gid" means edit mode; without one, new content is created.
            if (this.contentId != Guid.Empty)
            {
                this.editMode = true;
                c = Meta.Contents.Accessor.GetContent(this.typeCode, this.contentId, false);
                if (c == null)
                {
                    PageHelper.RedirectErrorPage(this.GetLang("Data not exist"),RedirectUrl);
                }
                // Content no longer in Draft or Deny needs Validator.Validate to pass with code 2
                // on this channel, and content owned by another user needs code 6.
                if (c.State != ApproveState.Draft && c.State != ApproveState.Deny)
                {
                    if (!Meta.Web.UI.Validator.Validate(cid, 2))
                    {
                        PageHelper.RedirectErrorPage(this.GetLang("you do not have permission to operate"), RedirectUrl);
                    }
                }
                if (c.UserId != Users.CurrentUser.UserId)
                {
                    if (!Meta.Web.UI.Validator.Validate(cid, 6))
                    {
                        PageHelper.RedirectErrorPage(this.GetLang("you do not have permission to operate"), RedirectUrl);
                    }
                }
                // Each control named by Disableds is switched off when a control with that id
                // exists; unknown names are ignored.
                string[] ds = c.Disableds();
                if (ds != null)
                {
                    foreach (string name in ds)
                    {
                        var wc = this.FindControl(name) as WebControl;
                        if (wc != null)
                        {
                            wc.Enabled = false;
                        }
                    }
                }
            }
            else
            {
                // Creating content needs code 3. The new item gets a fresh id, the channel, and
                // any matching query values through SetParams.
                if (!Meta.Web.UI.Validator.Validate(cid, 3))
                {
                    PageHelper.RedirectErrorPage(this.GetLang("you do not have permission to operate"), RedirectUrl);
                }
                c = pulg.CreateInstance() as Meta.Contents.Content;
                c.ContentId = Guid.NewGuid();
                c.ChannelId = cid;
                c.SetParams(this.Page.Request.QueryString);
            }
            // A negative channel Approval publishes the item directly and records the approver
            // only for users who pass code 6; otherwise the item waits for approval. This also
            // runs for edits, so every save sets the state again.
            if (cn.Approval < 0)
            {
                c.State = ApproveState.Allow;
                if (Validator.Validate(cid, 6))
                {
                    c.ApprovedBy = Users.CurrentUser.UserName;
                }
            }
            else
            {
                c.State = ApproveState.Wait;
            }
            
            // A "ret" value that is not a local URL is dropped. With no ret left, the saved
            // referrer is used, or else "mycons.aspx?t=" plus the plugin ID and "&s=1".
            RedirectUrl = MContext.GetQueryString("ret");
            if (!string.IsNullOrEmpty(RedirectUrl) && !IsLocalUrl(RedirectUrl))
            {
                RedirectUrl = null;
            }
            if (string.IsNullOrEmpty(RedirectUrl))
            {
                object r = this.ViewState["refurl"];
                RedirectUrl = r == null ? ("mycons.aspx?t=" + pulg.ID + "&s=1") : r.ToString();
            }
            else
            {
                // "^" stands for "&" inside ret so the return URL can carry its own query;
                // "list.aspx?a=1^b=2" becomes "list.aspx?a=1&b=2".
                RedirectUrl = RedirectUrl.Replace("^", "&");
            }
            return c;
        }
        /// <summary>
        /// After trimming, rejects text that starts with "//", "\" or "/\" or that contains a tab,
        /// CR or LF. It then accepts a path starting with "/", or anything that does not parse as
        /// an absolute URI: "/member/list.aspx" and "list.aspx" pass, an absolute http address
        /// fails.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            string u = url.Trim();
            if (u.StartsWith("//") || u.StartsWith("\\") || u.StartsWith("/\\") || u.IndexOfAny(new char[] { '\t', '\r', '\n' }) >= 0)
            {
                return false;
            }
            Uri abs;
            return u.StartsWith("/") || !Uri.TryCreate(u, UriKind.Absolute, out abs);
        }
        protected override void Update(object data)
        {
            Meta.Contents.Content c = (Meta.Contents.Content)data;
            // Access returns an id, which is copied to c.Id only for inserts; this local cid hides
            // the channel field.
            int cid = Meta.Contents.Accessor.Access(c, this.editMode ? ActionType.Edit : ActionType.Insert);
            if (!editMode)
            {
                c.Id = cid;
            }
            // Extended fields go to extendEditor if the template has one, and to extendControl
            // otherwise.
            if (c.AllowExtend)
            {
                var edt = this.FindControl("extendEditor") as Meta.Web.UI.ExtendRowEditor;
                if (edt != null)
                {
                    edt.Update(c.Id);
                }
                else
                {
                    var ctl = this.FindControl("extendControl") as Meta.Web.UI.ExtendRowControl;
                    if (ctl != null)
                    {
                        ctl.Update(c.Id);
                    }
                }
            }
            // When the site does not serve aspx pages, approved content gets an async task
            // registered to build its pages.
            if (!Meta.Contents.SiteConfig.GetConfig().AspxPage)
            {
                if (c.State == ApproveState.Allow)
                {
                    System.Collections.Generic.List<Meta.Contents.Content> cts = new System.Collections.Generic.List<Meta.Contents.Content>();
                    cts.Add(c);
                    Meta.Contents.TaskAllowContents t = new Meta.Contents.TaskAllowContents(cts, true, false);
                    Meta.Tasking.AsyncTaskRuntime.Instance().RegistTask(t, this.GetLang("Update"," page"));
                }
            }
        }
    }
}
