/*
 * Edits or creates one content item for a channel given by the query string. The constructor
 * resolves the channel and the content-type plugin and picks the .ascx template. CreateObject then
 * loads or builds the Content, runs permission checks, and sets the approval state and return URL.
 * Update persists the item, saves its extension fields and may queue static page generation.
 * editMode is set in CreateObject and read in Update, so Update relies on CreateObject having run
 * first on the same instance. While the control lives, it listens to Global.Messaging to stamp
 * newly created attachments with the channel id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;
using Meta.Tasking;

/// <summary>
/// 内容编辑器
/// </summary>
namespace Meta.Web.UI
{
    public class ContentEditor : ObjectEditorControl
    {
        /// <summary>
        /// True when the gid query value names an item to edit; Update uses it to choose between
        /// ActionType.Update and ActionType.Create.
        /// </summary>
        private bool editMode;
        private string typeCode;
        private Guid contentId;
        /// <summary>
        /// Content-type plugin that supplies the new Content instance and the template control
        /// name.
        /// </summary>
        private PluginItem pulg;
        private int cid;

        Channel cn;

        /// <summary>
        /// The plugin is chosen in this order. An index-only channel uses its sidepage's
        /// ContentType, and any other channel uses the t query value. If that yields no plugin, the
        /// channel's own ContentType is tried. A plugin without an entity leads to the error page.
        /// </summary>
        public ContentEditor()
        {
            cid = MContext.GetIntFromQueryString("cid");
            cn = Channels.GetChannel(cid);

            if (cn == null)
            {
                PageHelper.RedirectErrorPage(GetLang("Invalid channel id"));
            }

            if (cn.OnlyIndex)
            {
               Sidepage page = cn.GetPage();

                if (page == null
                    || page.ContentType < 0)
                {
                    PageHelper.RedirectErrorPage("未指定内容类型！");
                }

                pulg = ContentConfig.GetConfig().Get(cn.GetPage().ContentType);
            }
            else
            {
                pulg = ContentConfig.GetConfig().Get(MContext.GetIntFromQueryString("t"));
            }

            if (pulg == null)
            {
                pulg = ContentConfig.GetConfig().Get(cn.ContentType);
            }

            if (pulg == null || pulg.GetEntity() == null)
            {
                PageHelper.RedirectErrorPage(GetLang("ContentType not set"));
            }

            typeCode = pulg.Code;

            // Subscribed here and removed in OnUnload; the removal works because delegates built
            // from the same instance method compare equal.
            Global.Messaging += new EventHandler(Global_Messaging);

            if (typeCode.ToLower() == Prototype.TypeCode())
            {
                string path = UIUtils.ResolveControlUrl(
                    "plugin/" + pulg.GetEntity().Control + cid.ToString() + ".ascx");

                bool found = false;
                Channel cctemp = cn;

                // Walks up the channel tree until a channel-specific template exists. For example,
                // with Control "article" and cid 12 whose parent 3 has ParentId -1, it tries
                // article12.ascx, then article3.ascx, then stops and falls back to article.ascx.
                while (!(found = IOHelper.FileExist(path)))
                {
                    if (cctemp.ParentId > -1)
                    {
                        cctemp = Channels.GetChannel(cctemp.ParentId);
                        if (cctemp == null)
                        {
                            break;
                        }
                        path = UIUtils.ResolveControlUrl(
                                "plugin/" + pulg.GetEntity().Control + cctemp.ChannelId.ToString() + ".ascx");
                    }
                    else
                    {
                        break;
                    }
                }

                if (found)
                {
                    this.FileUrl = path;
                    return;
                }

                this.FileUrl = UIUtils.ResolveControlUrl("plugin/" + pulg.GetEntity().Control + ".ascx"); 
            }
            else
            {
                this.FileUrl = UIUtils.ResolveControlUrl("plugin/" + pulg.GetEntity().Control + ".ascx");
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            Global.Messaging -= new EventHandler(Global_Messaging);
            base.OnUnload(e);
        }

        private static bool IsLocalUrl(string url)
        {
            string u = url.Trim().Replace('\\', '/');
            if (u.StartsWith("//"))
            {
                return false;
            }
            int colon = u.IndexOf(':');
            int stop = u.IndexOfAny(new char[] { '/', '?', '#' });
            return colon < 0 || (stop >= 0 && stop < colon);
        }

        /// <summary>
        /// Every attachment created while this editor is subscribed gets OwnerId set to the channel
        /// id taken from the query string.
        /// </summary>
        void Global_Messaging(object sender, EventArgs e)
        {
            MessagingEventArgs args = e as MessagingEventArgs;

            if (args.MessageType == (int)MessagingType.AttachmentCreated)
            {
                Attachment attach = args.Args as Attachment;
                attach.OwnerId = this.cid;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Stores the referring page only on the first request; ViewState carries it through
            // postbacks so the redirect fallback in CreateObject can use it.
            if (!this.Page.IsPostBack && this.Page.Request.UrlReferrer != null)
            {
                this.ViewState["refurl"] = this.Page.Request.UrlReferrer.AbsoluteUri;
            }

            // Points the sortid linkage list at the channel's sort type when one is set.
            if (!string.IsNullOrEmpty(cn.GetSortType))
            {
                DLinkageList list = this.FindControl("sortid") as DLinkageList;
                if (list != null)
                {
                    list.TypeCode = cn.GetSortType;
                }
            }
        }

        protected override object CreateObject()
        {
            editMode = false;

            Content content = null;
            contentId = MContext.GetGuidFromQueryString("gid");
            // A non-empty gid means edit mode. Index-only channels take the content from their
            // sidepage, and other channels load it by type code and id.
            if (contentId != Guid.Empty)
            {
                editMode = true;

                if (cn.OnlyIndex)
                {
                    content = cn.GetPage().GetContent();
                }
                else
                {
                    content = Accessor.GetContent(typeCode, contentId, false);
                }

                if (content == null)
                {
                    PageHelper.RedirectErrorPage(GetLang("Data not exist"));
                }

                // Channel ids below SidepageChannelFactor use state-based checks. A WaitingSubmit
                // draft is open only to its author. A Denied item needs Create for its author and
                // Manage for anyone else. Any other state needs Manage. Higher ids need Edit on
                // page administration.
                if (cid < Channels.SidepageChannelFactor)
                {
                    if (content.State == ApproveState.WaitingSubmit)
                    {
                        if (content.UserId != Users.CurrentUser.UserId)
                        {
                            Validator.RedirectOrExcpetion();
                        }
                    }
                    else if (content.State == ApproveState.Denied)
                    {
                        if (content.UserId == Users.CurrentUser.UserId)
                        {
                            Validator.AccessCheck(content.ChannelId, (int)Accesstypes.Create);
                        }
                        else
                        {
                            Validator.AccessCheck(content.ChannelId, (int)Accesstypes.Manage);
                        }
                    }
                    else
                    {
                        Validator.AccessCheck(content.ChannelId, (int)Accesstypes.Manage);
                    }
                }
                else
                {
                    Validator.AccessCheck((int)Codes.PageAdmin, (int)Accesstypes.Edit);
                }

                // The state control stays editable only for the author of a WaitingSubmit draft.
                if (content.UserId != Users.CurrentUser.UserId || content.State != ApproveState.WaitingSubmit)
                {
                    WebControl state = this.FindControl("state") as WebControl;
                    if (state != null)
                    {
                        state.Enabled = false;
                    }
                }

                // The stored state is replaced before editing. On a channel with Approval above 0,
                // a user without Manage resubmits the item as Submitted; otherwise it becomes
                // Approved.
                if (cn.Approval > 0)
                {
                    if (!Validator.Validate(cid, (int)Accesstypes.Manage))
                    {
                        content.State = ApproveState.Submitted;
                    }
                    else
                    {
                        content.State = ApproveState.Approved;
                    }
                }
                else
                {
                    content.State = ApproveState.Approved;
                }

                // Controls named by the content itself are disabled; a null list disables nothing.
                string[] controls = content.Disableds();
                if (controls != null)
                {
                    foreach(string ctl in controls)
                    {
                        WebControl wctl = this.FindControl(ctl) as WebControl;
                        if (wctl != null)
                        {
                            wctl.Enabled = false;
                        }
                    }
                }
            }
            else
            {
                // A new item needs Edit on the channel. pid and cc set the parent and child links,
                // and ApprovedBy is filled only when the item is approved at once.
                Validator.AccessCheck(cid, (int)Accesstypes.Edit);

                content = pulg.CreateInstance() as Content;
                content.ParentId = MContext.GetGuidFromQueryString("pid");
                content.ChildId = MContext.GetIntFromQueryString("cc");

                if (cn.Approval > 0)
                {
                    if (Validator.Validate(cid, (int)Accesstypes.Manage))
                    {
                        content.State = ApproveState.Approved;
                        content.ApprovedBy = Users.CurrentUser.NickName;
                    }
                    else
                    {
                        content.State = ApproveState.Submitted;
                    }
                }
                else
                {
                    content.State = ApproveState.Approved;
                    content.ApprovedBy = Users.CurrentUser.NickName;
                }

                content.ContentId = Guid.NewGuid();
                // Child items created under a parent in a channel below ContentChannelFactor get
                // the shifted channel id, so cid 5 becomes ContentChannelFactor + 5. Index-only
                // channels use the sidepage's channel, and all others use cid.
                if (content.ParentId != Guid.Empty && cid < Channels.ContentChannelFactor)
                {
                    content.ChannelId = Channels.ContentChannelFactor + cid;
                }
                else if (cn.OnlyIndex)
                {
                    content.ChannelId = cn.GetPage().ChannelId;
                }
                else
                {
                    content.ChannelId = this.cid;
                }

                // Lets the content take any further initial values from the whole query string.
                content.SetParams(this.Page.Request.QueryString);
            }

            // The ret value is kept only if IsLocalUrl accepts it. Otherwise the stored referrer
            // is used, and failing that the channel's content list.
            this.RedirectUrl = MContext.GetQueryString("ret");

            if (!string.IsNullOrEmpty(this.RedirectUrl) && !IsLocalUrl(this.RedirectUrl))
            {
                this.RedirectUrl = null;
            }

            if (string.IsNullOrEmpty(this.RedirectUrl))
            {
                object refurl = this.ViewState["refurl"];
                this.RedirectUrl = refurl == null ? Urls.FormatUrl("contentlist", cid) :
                    refurl.ToString();
            }
            else
            {
                // ret encodes & as ^ so that its own query survives inside the outer query string.
                // For example, list.aspx?cid=3^page=2 becomes list.aspx?cid=3&page=2.
                this.RedirectUrl = this.RedirectUrl.Replace("^", "&");
            }

            #region 添加到导行链
            
            if (!string.IsNullOrEmpty(typeCode) && cn != null)
            {
                // The breadcrumb shows the channel list, then the item subject when editing or the
                // Release label when creating.
                SiteMap.AddNode(cn.ChannelName, Urls.FormatUrl("contentlist", content.ChannelId));
            }

            if (contentId != Guid.Empty)
            {
                SiteMap.AddNode(content.Subject);
            }
            else
            {
                SiteMap.AddNode(GetLang("Release"));
            }

            #endregion

            return content;
        }

        protected override void Update(object data)
        {
            Content content = (Content)data;

            // The action follows editMode. For a new item, the id returned by Accessor.Access is
            // copied onto the content, and this must happen before the extension fields below are
            // saved against content.Id.
            int id = Accessor.Access(
                content,
                editMode ? ActionType.Update : ActionType.Create);

            content.Saved(editMode ? ActionType.Update : ActionType.Create);

            if (!editMode) //new item
            {
                content.Id = id;
            }

            #region 提交扩展属性
            
            // Extension values are saved through extendEditor if it exists, else through
            // extendControl; with neither control present, nothing is saved.
            if (content.AllowExtend)
            {
                ExtendRowEditor editor = this.FindControl("extendEditor") as ExtendRowEditor;
                if (editor != null)
                {
                    editor.Update(content.Id);
                }
                else
                {
                    ExtendRowControl control = this.FindControl("extendControl") as ExtendRowControl;
                    if (control != null)
                    {
                        control.Update(content.Id);
                    }
                }
            }

            #endregion

            #region 生成单个页面

            // When the site is not served as .aspx pages, an approved item gets a background task
            // that regenerates its single page; items in other states queue nothing.
            if (!SiteConfig.GetConfig().AspxPage && content.State == ApproveState.Approved)
            {
                List<Content> contents = new List<Content>();
                contents.Add(content);

                TaskAllowContents task = new TaskAllowContents(contents, true, false);

                AsyncTaskRuntime.Instance().RegistTask(task, GetLang("Update", " page"));
            }

            #endregion
        }
    }
}
