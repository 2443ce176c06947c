/*
 * Builds and saves the channel edit form. CreateObject reads channelId from the query string: 0 or
 * more loads that channel for editing, and a lower value makes a new channel under the parentId
 * from the query string. In both cases it sets the return URL, the image preview button and the
 * site-map trail. SaveData writes the object back as an update or a create according to the
 * editMode flag that CreateObject set, so CreateObject must run on the same instance first.
 */
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections.Specialized;

using Meta.Portal;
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
    public class ChannelEditor : ObjectEditorControl
    {
        /// <summary>
        /// Set only by CreateObject and read by SaveData; if it stayed false, saving an existing
        /// channel would go out as a create.
        /// </summary>
        private bool editMode = false;
        public ChannelEditor()
        {
            FileUrl = "skins/channelEditor.ascx";
        
        }
        protected override object CreateObject()
        {
            Validator.Check(PermissionAccess.Read, ConsolePermissions.ChannelAdmin);
            editMode = false;
            Channel channel = null;

            MContext context = MContext.Current;

            int _cid = context.GetIntFromQueryString("channelId");

            // An id of 0 or more selects edit mode; lower values create a new channel instead.
            if (_cid > -1)
            {
                editMode = true;
                channel = ChannelManager.GetChannel(_cid);
                if (channel == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.RecordNotExist).Message);
                }

                // The channel code box is disabled while editing, so an existing channel's code
                // cannot be changed from this form.
                TextBox codebox = FindControl("channelcode") as TextBox;
                if (codebox != null)
                    codebox.Enabled = false;
            }
            else
            {
                channel = new Channel();
                channel.ParentId = context.GetIntFromQueryString("parentId");
            }
            //get the return url
            RedirectUrl = Urls.GetUrl("channellist");
            // Only a parent id above 0 is added to the return URL, so a channel under parent 0
            // returns to the unfiltered list.
            if (channel.ParentId > 0)
            {
                RedirectUrl += "?parentid=" + channel.ParentId;
            }

            ModalDialog btView = FindControl("btView") as ModalDialog;
            MetaFileUpload fileUpload = FindControl("imageUrl") as MetaFileUpload;

            if (btView != null && fileUpload != null)
            {
                if (!string.IsNullOrEmpty(channel.ImageUrl))
                {
                    // The preview is nested: the modal page's src is the image preview page, whose
                    // own src is the upload folder path joined to the stored image name.
                    btView.FormURL = "~/utility/modalpage.aspx?src="
                        + ResolveUrl("~/utility/imagepreview.aspx?src=" + ResolveUrl(fileUpload.FilePath + channel.ImageUrl));
                }
                else
                {
                    btView.Visible = false;
                }
            }




            SiteMap.AddNode(ResourceManager.GetString("title_managechannels"), Urls.GetUrl("channellist"));

            // Walks up the parent chain from the nearest parent. For example, parent 5 has parent
            // 2, and 2 has parent -1, which stops the loop; the list is then read backwards so the
            // trail shows 2 before 5, root first.
            if (channel.ParentId > -1)
            {
                NameValueCollection parents = new NameValueCollection();

                int pid = channel.ParentId;
                while (pid > -1)
                {
                    Channel ParentChannel = ChannelManager.GetChannel(pid);
                    parents.Add(ParentChannel.ChannelName, Urls.GetUrl("channellist") + "?parentid=" + pid);
                    pid = ParentChannel.ParentId;
                }

                for (int i = parents.Count - 1; i > -1; i--)
                {
                    SiteMap.AddNode(parents.Keys[i], parents[i]);
                }

            }
            // The last trail nodes are the channel name plus the edit caption, or only the create
            // caption for a new channel.
            if (_cid > -1)
            {
                SiteMap.AddNode(channel.ChannelName);
                SiteMap.AddNode(ResourceManager.GetString("cmd_edit"));
            }
            else
            {
                SiteMap.AddNode(ResourceManager.GetString("cmd_create"));
            }

            return channel;
        }
        protected override void SaveData()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.ChannelAdmin);
            base.SaveData();

            Channel ch = ChannelManager.ChannelOperate((Channel)DataSource, editMode ? Operate.Update : Operate.Create);

            // A new channel gets a permission entry for the Administrator role, keyed by the new
            // channel's id; role id 1 is used when that role is not found.
            if (!editMode)
            {
                Meta.Web.Security.Role administratorRole = Meta.Web.Security.Roles.GetRole("Administrator");
                Meta.Web.Security.Permission perm = new Meta.Web.Security.Permission();
                if (administratorRole == null)
                {
                    perm.RoleId = 1;
                }
                else
                {
                    perm.RoleId = administratorRole.RoleId;
                }
                perm.PermissionId = ch.ChannelId;
                perm.SetBit(PermissionAccess.Admin, Meta.Web.Security.AccessControlEntry.Allow);
                perm.SetBit(PermissionAccess.Delete, Meta.Web.Security.AccessControlEntry.Allow);
                perm.SetBit(PermissionAccess.Modify, Meta.Web.Security.AccessControlEntry.Allow);
                perm.SetBit(PermissionAccess.Read, Meta.Web.Security.AccessControlEntry.Allow);
                perm.SetBit(PermissionAccess.Add, Meta.Web.Security.AccessControlEntry.Allow);
                perm.SetBit(PermissionAccess.Add, Meta.Web.Security.AccessControlEntry.Allow);
                perm.SetBit(PermissionAccess.Read, Meta.Web.Security.AccessControlEntry.Allow);

                Meta.Passport.Permissions.Create(perm);
            }

            // Both edits and creates clear the Channels cache entry and reset the channel tree
            // after the write.
            MCache.Remove("Channels");
            ChannelTree.ResetTree();
        }
    }
}
