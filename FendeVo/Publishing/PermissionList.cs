/*
 * Shows and saves permissions for a role, or for a channel when no role is given, using the
 * skins/permissionlist.ascx template. AttachChildControls loads the role or channel from the query
 * string, then uses Type to choose what to list. Console, content, module, recommendation-enum or
 * role permissions are bound to the DataList, while the Channel type builds a tree of channels
 * with a permission summary on each leaf. ItemDataBound gives each row's PermissionView a
 * PermissionSet, and Save later asks each of those views to store its state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    public class PermissionList : BaseTemplateControl
    {
        #region fields

        /// <summary>
        /// Found in the template by AttachChildControls; Save walks its items, so attachment must
        /// happen first.
        /// </summary>
        private DataList dataList;
        /// <summary>
        /// The target comes from the query string: the role when roleId resolves, otherwise the
        /// channel.
        /// </summary>
        private Role role;
        private Channel channel;
        private int treeIndex;

        #endregion

        #region ctor

        public PermissionList()
        {
            FileUrl = "skins/permissionlist.ascx";
        }
        #endregion


        #region methods

        public void Save()
        {
            PermissionView view;
            foreach (DataListItem item in dataList.Items)
            {
                view = item.FindControl("pertmView") as PermissionView;
                if (view != null)
                {
                    view.Save();
                }
            }
        }

        #endregion


        #region properties

        /// <summary>
        /// Kept in ViewState so it survives postbacks; it defaults to Console when never set.
        /// </summary>
        public PermissionListType Type
        {
            get
            {
                object value = ViewState["PermissionListType"];
                if (value != null)
                    return (PermissionListType)value;
                else
                    return PermissionListType.Console;
            }
            set
            {
                ViewState["PermissionListType"] = value;
            }
        }

        #endregion

        protected override void AttachChildControls()
        {
            // The role lookup comes first; channelid is read only if no role matches roleId.
            int roleid = MContext.Current.GetIntFromQueryString("roleId");
            role =Roles.GetRole(roleid);
            if (role == null)
            {
                int channelId = MContext.Current.GetIntFromQueryString("channelid");
                channel = ChannelManager.GetChannel(channelId);
            }
            if (role == null && channel == null)
                Messages.RedirectErrorPage(new MetaException(ExceptionType.Unknow));
            dataList = FindControl("dataList") as DataList;

            // Apart from Channel, each Type sets a list of permission items as the DataList
            // source.
            if (Type == PermissionListType.Console)
            {
                dataList.DataSource = ConsolePermissions.GetConsolePermissions;
            }
            else if (Type == PermissionListType.Channel)
            {
                // The Channel type shows a tree instead, built from the top-level channels (-1)
                // and their children and appended to the controls.
                TreeView tv = new TreeView();
                treeIndex = 0;
                tv.ID = "tree";
                FillTree(tv.Nodes, ChannelManager.GetChannels(-1, default(DisplayStyle)));
                Controls.Add(tv);
            }
            else if (Type == PermissionListType.Content)
            {
                dataList.DataSource = ContentConfiguration.Current.GetPermissions();
            }
            else if (Type == PermissionListType.Module)
            {
                dataList.DataSource = ModuleConfiguration.Current.GetPermissions();
            }
            else if (Type == PermissionListType.Data)
            {
                // Each permission id is the enum item id plus ConsolePermissions.EnumFactor, so
                // item 3 gets 3 + EnumFactor.
                List<EnumItem> recommends = Enumerations.GetEnums("sys_recommendation", true);
                List<CMSPermission> permts = new List<CMSPermission>();
                foreach (EnumItem item in recommends)
                {
                    permts.Add(new CMSPermission(item.Text, item.Id + ConsolePermissions.EnumFactor));
                }
                dataList.DataSource = permts;
            }
            else if (Type == PermissionListType.Role)
            {
                // Every role is listed as a permission whose id is the role id; ItemDataBound
                // relies on this to pair each role with the channel.
                List<Role> roles = Roles.GetAllRole();
                List<CMSPermission> permts = new List<CMSPermission>();
                foreach (Role role in roles)
                {
                    permts.Add(new CMSPermission(role.RoleName, role.RoleId));
                }
                dataList.DataSource = permts;
            }
            dataList.ItemDataBound += new DataListItemEventHandler(dataList_ItemDataBound);
            dataList.DataBind();

        }

        /// <summary>
        /// Unlike ChannelTree's builder, there is no View check, children come from cn.Childs, and
        /// leaves get a permission summary rather than a content link.
        /// </summary>
        private void FillTree(TreeNodeCollection nodes, List<Channel> cns)
        {
            string uniqueId = this.ClientID + "_tree";
            foreach (Channel cn in cns)
            {
                TreeNode node = new TreeNode();

                node.Text = cn.ChannelName;
                node.ToolTip = cn.ChannelName;

                if (!string.IsNullOrEmpty(cn.ImageUrl))
                    node.ImageUrl = cn.ImageUrl;

                // The index is read before the increment, and the node is added before its
                // children, so numbering is depth-first for the toggle ids below.
                int index = treeIndex;

                nodes.Add(node);

                treeIndex++;

                List<Channel> childs = cn.Childs;

                if (childs.Count > 0)
                {
                    node.NavigateUrl = "javascript:TreeView_ToggleNode("
                        + uniqueId + "_Data," + index + "," + uniqueId + "n" + index + ",' ',"
                        + uniqueId + "n" + index + "Nodes)";
                    FillTree(node.ChildNodes, childs);
                }
                else
                {
                    // Leaves show the role's permission on this channel; branches get only a
                    // toggle link.
                    ChannelPermission permission = new ChannelPermission(cn);
                    PermissionSet ps = new PermissionSet(permission, role);
                    Permission permit = ps.Permission;
                    string tAdministerName = MContext.GetString("permissionaccess_administer");
                    string tDeleteName = MContext.GetString("permissionaccess_delete");
                    string tEditName = MContext.GetString("permissionaccess_edit");
                    string tPostName = MContext.GetString("permissionaccess_post");
                    string tReplyName = MContext.GetString("permissionaccess_reply");
                    string tReadName = MContext.GetString("permissionaccess_read");
                    string tViewName = MContext.GetString("permissionaccess_view");
                    // Fallback when the role has no permission on the channel: four fixed labels
                    // (delete, edit, add, view), each marked no.
                    string text = "<b>删除</b>(否) <b>修改</b>(否) <b>增加</b>(否) <b>查看</b>(否)";
                    if (permit != null)
                    {

                        // Each flag prints its localized name followed by yes in red or a plain
                        // no, e.g. Administer(是) Delete(否) when only Administer is set.
                        text = "<b>" + tAdministerName + "</b>(" + (permit.Administer ? "<font color='red'>是</font>" : "否") + ") ";
                        text += "<b>" + tDeleteName + "</b>(" + (permit.Delete ? "<font color='red'>是</font>" : "否") + ") ";
                        text += "<b>" + tEditName + "</b>(" + (permit.Edit ? "<font color='red'>是</font>" : "否") + ") ";
                        text += "<b>" + tPostName + "</b>(" + (permit.Post ? "<font color='red'>是</font>" : "否") + ") ";
                        text += "<b>" + tReplyName + "</b>(" + (permit.Reply ? "<font color='red'>是</font>" : "否") + ") ";
                        text += "<b>" + tReadName + "</b>(" + (permit.Read ? "<font color='red'>是</font>" : "否") + ") ";
                        text += "<b>" + tViewName + "</b>(" + (permit.View ? "<font color='red'>是</font>" : "否") + ") ";
                    }

                    // The node text becomes HTML: a [管理] (manage) link to the permission editor
                    // for this role and permission id, followed by the channel name and the
                    // summary.
                    node.Text = "<a href= '" +
                        ResolveUrl(Meta.Urls.FormatUrl("permissioneditor", role.RoleId, permission.PermId)) +
                        "'>[管理]</a>&nbsp;&nbsp;" + cn.ChannelName + " - " + text;
                }
                node.CollapseAll();
            }
        }

        /// <summary>
        /// Runs once per row during DataBind, so it must be attached before DataBind is called, as
        /// AttachChildControls does.
        /// </summary>
        private void dataList_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            IPermission permission = e.Item.DataItem as IPermission;
            PermissionView pView = e.Item.FindControl("pertmView") as PermissionView;
            PermissionSet pSet = null;
            // In Role mode the row's PermId is a role id, so the set pairs the channel's
            // permission with that role, with CheckEnabled on.
            if (Type == PermissionListType.Role)
            {
                pView.ViewStyle = PermissionView.ShowStyle.Role;
                pView.CheckEnabled = true;
                //栏目权限参照
                ChannelPermission channelPermission = new ChannelPermission(channel);
                pSet = new PermissionSet(channelPermission, permission.PermId);
            }
            else
                pSet = new PermissionSet(permission, role);

            pView.EditUrlFormatString = Urls.GetUrl("permissioneditor");
            pView.DataSource = pSet;

        }

    }
}
