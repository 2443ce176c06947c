/*
 * Edits which content items are related to one main content item. On every request
 * AttachChildControls loads the main item from the query string, checks the user's rights, finds
 * the template's controls and wires their events. des holds the working set of related items:
 * ListBind fills it from the stored relations, search fills src with approved matches, and btAdd
 * and btRem change des in memory only. ok writes des back through Accessor.SetRelate and returns
 * to the saved referrer.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Controls;
using Meta.Passport;
using Meta.Data;
using Meta.Generating;

namespace Meta.Web.UI
{
    public class RelateEditor : BaseTemplateControl
    {
        ListBox src;
        ListBox des;
        TextBox word;
        Button search;
        ContentTypeList typelist;
        Button btAdd, btRem, ok, cancel;

        /// <summary>
        /// Loaded by AttachChildControls on every request; all handlers read its ContentId, so they
        /// rely on that method having run first.
        /// </summary>
        Content content;

        public RelateEditor()
        {
            FileUrl = UIUtils.ResolveControlUrl("relate.ascx");
        }

        /// <summary>
        /// Number of search hits put into src; default 20 when never set.
        /// </summary>
        public int PageSize
        {
            get
            {
                object o = ViewState["PageSize"];
                if (o != null)
                    return (int)o;
                return 20;
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }

        protected override void AttachChildControls()
        {
            Guid cid = MContext.GetGuidFromQueryString("gid");
            string channelName = MContext.GetQueryString("t");
            content = Accessor.GetContent(channelName, cid);
            if (content == null)
            {
                PageHelper.RedirectErrorPage("主内容不存在！");
            }
            // Update rights on the channel are always required; beyond that the user needs Approve
            // rights or must be the item's author.
            Validator.AccessCheck(content.ChannelId, Actions.Update);
            if (!Validator.Validate(content.ChannelId, Actions.Approve) && content.UserId != Users.CurrentUser.UserId)
            {
                PageHelper.RedirectErrorPage("没权限设置该内容！");
            }

            src = this.FindControl("src") as ListBox;
            des = this.FindControl("des") as ListBox;
            btAdd = this.FindControl("btAdd") as Button;
            btRem = this.FindControl("btRem") as Button;
            ok = this.FindControl("ok") as Button;
            cancel = this.FindControl("cancel") as Button;
            typelist = this.FindControl("typelist") as ContentTypeList;
            word = this.FindControl("word") as TextBox;
            search = this.FindControl("search") as Button;
            // Handlers are wired on every request, not only the first, because a postback event
            // only fires if its handler is attached during that request.
            search.Click += new EventHandler(search_Click);
            ok.Click += new EventHandler(ok_Click);
            btAdd.Click += new EventHandler(btAdd_Click);
            btRem.Click += new EventHandler(btRem_Click);
            cancel.Click += new EventHandler(cancel_Click);
            typelist.AutoPostBack = true;
            typelist.SelectedIndexChanged += new EventHandler(typelist_SelectedIndexChanged);
            if (!Page.IsPostBack)
            {
                // The referrer is captured on the first load only and kept in ViewState, because
                // on postbacks the referrer is this page itself; cancel, ok and the site-map link
                // all return to it.
                if (Page.Request.UrlReferrer != null)
                    ViewState["ret"] = Page.Request.UrlReferrer.ToString();
                ListBind();
            }
            SiteMap.AddNode(content.ChannelName, Convert.ToString(ViewState["ret"]));
            SiteMap.AddNode(content.Subject);
        }

        void ListBind()
        {
            // Loads the stored relations for the selected type, page 1 with up to 1000 rows; src
            // is emptied so hits from another type don't stay listed.
            ObjectSet objs = Accessor.GetContents(typelist.SelectedValue, content.ContentId, new int[] {}, 0, 1, 1000);
            des.Items.Clear();
            foreach (Content s in objs.List)
            {
                // Text is the channel in brackets followed by the subject; the value is the
                // content id, which ok_Click parses back into a Guid.
                des.Items.Add(new ListItem("[" + s.ChannelName + "]" + s.Subject,  s.ContentId.ToString()));
            }
            src.Items.Clear();
        }

        void typelist_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBind();
        }

        void cancel_Click(object sender, EventArgs e)
        {
            if (ViewState["ret"] != null)
            {
                MContext.Redirect(ViewState["ret"].ToString());
            }
        }

        void btRem_Click(object sender, EventArgs e)
        {
            // Only the list changes, and ListBox items persist across postbacks; nothing is saved
            // until ok.
            if (des.SelectedIndex > -1)
            {
                des.Items.RemoveAt(des.SelectedIndex);
            }
        }

        void btAdd_Click(object sender, EventArgs e)
        {
            if (src.SelectedIndex > -1)
            {
                ListItem item = src.SelectedItem;
                // Matching on value keeps des free of duplicates, so the same item is never added
                // twice.
                foreach (ListItem s in des.Items)
                {
                    if (s.Value == item.Value) return;
                }
                des.Items.Add(new ListItem(item.Text, item.Value));
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            List<Relate> relatecontent = new List<Relate>();
            
            ContentConfig.GetConfig();
            Relate rc;
           
            // One Relate per remaining des entry, pairing the main item with the related id; an
            // empty des gives an empty list.
            foreach (ListItem s in des.Items)
            {
                rc = new Relate();

                rc.ContentId = content.ContentId;
                rc.RelateId = new Guid(s.Value);

                relatecontent.Add(rc);
            }
            Accessor.SetRelate(content.ContentId, relatecontent);
            
            if (ViewState["ret"] != null)
            {
                MContext.Redirect(ViewState["ret"].ToString());
            }
        }

        void search_Click(object sender, EventArgs e)
        {
            src.Items.Clear();
            // Searches approved items of the selected type matching the word box and fills src
            // afresh with the first page of PageSize rows.
            ObjectSet objs = Accessor.GetContents(typelist.SelectedValue, -1, Guid.Empty, ApproveState.Approved, word.Text, DateTime.MinValue, DateTime.MinValue, 1, PageSize, new SortOrder());
            foreach (Content s in objs.List)
            {
                src.Items.Add(new ListItem("[" + s.ChannelName + "]" + s.Subject, s.ContentId.ToString()));
            }

        }
    }
}
