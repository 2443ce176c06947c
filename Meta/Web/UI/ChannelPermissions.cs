/*
 * Edits the allow permissions that each role has on one channel, which is chosen by the cid query
 * value. On load the control checks access, remembers the referring page and builds a breadcrumb
 * from the channel's ancestors. It then binds one DataList row per role; each row is a checkbox
 * list of content operations, ticked from the stored allow set. OK writes every row's ticks back
 * into that role's permission for the channel and then resets ChannelTree. Both buttons return to
 * the remembered page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;
using Meta.Controls;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class ChannelPermissions : BaseTemplateControl
    {
        DataList list;
        /// <summary>
        /// Read from the query string and shared by row binding and by saving in ok_Click.
        /// </summary>
        int channelid;
        public ChannelPermissions()
        {
            FileUrl = UIUtils.ResolveControlUrl("channelpermissions.ascx");
        }
        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9001, 1);
            // The referrer is stored only on the first, non-postback request. On a postback the
            // referrer would be this page itself, so ViewState keeps the original return target.
            if (!Page.IsPostBack && Page.Request.UrlReferrer != null)
            {
                ViewState["returl"] = Page.Request.UrlReferrer.AbsoluteUri;
            }

            channelid = MContext.GetIntFromQueryString("cid");

            this.list = FindControl("list") as DataList;
            Button ok = FindControl("ok") as Button;
            Button cancel = FindControl("cancel") as Button;

            ok.Click += new EventHandler(ok_Click);
            cancel.Click += new EventHandler(cancel_Click);


            SiteMap.AddNode("栏目管理", Urls.GetUrl("channellist"));
            Channel channel = Channels.GetChannel(channelid);
            if (channel != null && channel.ParentId > -1)
            {
                // Walking ParentId links collects ancestors nearest first and stops at -1, the top
                // level. Example: channel 9 → parent 5 → parent 2 → -1 gives [5, 2]. The reversed
                // loop adds 2 and then 5, so the breadcrumb reads from root to leaf.
                NameValueCollection stack = new NameValueCollection();

                int pid = channel.ParentId;
                while (pid > -1)
                {
                    Channel c = Channels.GetChannel(pid);
                    stack.Add(c.ChannelName, Urls.GetUrl("channellist") + "?pid=" + pid);
                    pid = c.ParentId;
                }
                for (int i = stack.Count - 1; i > -1; i--)
                {
                    SiteMap.AddNode(stack.Keys[i], stack[i]);
                }
            }
            SiteMap.AddNode(channel.ChannelName + " - 配置权限");

            // The handler is attached before DataBind so that every role row gets its checkboxes
            // filled while it is created.
            list.ItemDataBound += new DataListItemEventHandler(list_ItemDataBound);

            List<Role> roles = Roles.GetRoles();
            list.DataSource = roles;
            list.DataBind();
        }

        private void list_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            // Header, footer and separator rows have no Role data item, so only item rows are
            // filled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Role role = e.Item.DataItem as Role;
                CheckBoxList cb = e.Item.FindControl("permset") as CheckBoxList;
                Label lb = e.Item.FindControl("title") as Label;

                lb.Text = role.RoleName;
                // The role id is kept in the ToolTip, which is how ok_Click tells which role a row
                // belongs to on postback.
                cb.ToolTip = role.RoleId.ToString();

                Permission p = Permissions.GetPermission(channelid, role.RoleId);

                // One checkbox per operation: the value is the operation id, and it is ticked when
                // the role's allow set has that id.
                ContentPermissionType t = new ContentPermissionType();
                PermissionSet allowset = new PermissionSet(p.AllowString);
                foreach (Operate r in t.GetOperates())
                {
                    ListItem item = new ListItem(ResourceLoader.Replace(r.Name));
                    item.Value = (r.Id).ToString();
                    item.Selected = allowset.Get(r.Id);
                    cb.Items.Add(item);

                }

            }
        }
        void cancel_Click(object sender, System.EventArgs e)
        {
            if (ViewState["returl"] != null)
            {
                Context.Response.Redirect(ViewState["returl"].ToString().ToString());
            }
        }
        void ok_Click(object sender, System.EventArgs e)
        {
            // Each role's permission is reloaded and parsed again. Only the operation ids listed
            // as checkboxes are passed to Set before the string is rebuilt and saved.
            foreach (DataListItem item in list.Items)
            {
                if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                {
                    CheckBoxList cb = item.FindControl("permset") as CheckBoxList;

                    Role role = Roles.GetRole(TypeParse.ToInt(cb.ToolTip));
                    Permission p = Permissions.GetPermission(channelid, role.RoleId);

                    PermissionSet allowset = new PermissionSet(p.AllowString);

                    foreach (ListItem li in cb.Items)
                    {
                        allowset.Set(TypeParse.ToInt(li.Value), li.Selected);
                    }
                    p.AllowString = allowset.AllowString();
                    Permissions.Update(p);
                }
            }
            // ChannelTree is reset once, after all roles are saved, rather than once per role.
            ChannelTree.ResetTree();
            if (ViewState["returl"] != null)
            {
                Context.Response.Redirect(ViewState["returl"].ToString().ToString());
            }
        }
    }
}
