/*
 * Gives one role a permission record on every channel that ChannelManager.GetChannels(-1, true)
 * returns. A user with Admin access on MemberAdmin types a role id and clicks the set button. The
 * click then creates one Permission per channel, with seven access bits set to Allow.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;

namespace FendeVo.Publishing 
{
    public class RoleAdmin : BaseTemplateControl 
    {
        private Button btSet;
        private TextBox txtRole;
        
        public RoleAdmin()
        {
            this.FileUrl = "design/RoleAdmin.ascx";
        }

        protected override void AttachChildControls()
        {
            // The check runs before any control is looked up or wired.
            Validator.Check(Meta.Web.Security.PermissionAccess.Admin, Meta.UC.Validator.MemberAdmin);
            btSet = this.FindControl("btSet") as Button;
            txtRole = this.FindControl("txtRole") as TextBox;
            btSet.Click+=new EventHandler(btSet_Click);
            
        }

        void btSet_Click(object sender, EventArgs e)
        {
            List<Portal.Channels.Channel> channels = Portal.Channels.ChannelManager.GetChannels(-1, true);
            foreach (Portal.Channels.Channel c in channels)
            {
                Web.Security.Permission p = new Web.Security.Permission();
                // The role id is parsed again for each channel. Non-numeric text throws a
                // FormatException on the first channel. If there are no channels, nothing is
                // parsed and nothing is created.
                p.RoleId = int.Parse(txtRole.Text);
                // The channel id is used as the permission id, so each record pairs this role with
                // one channel.
                p.PermissionId = c.ChannelId;
                p.SetBit(Web.Security.PermissionAccess.Admin, Web.Security.AccessControlEntry.Allow);
                p.SetBit(Web.Security.PermissionAccess.PublishAccess, Web.Security.AccessControlEntry.Allow);
                p.SetBit(Web.Security.PermissionAccess.ModerateAccess, Web.Security.AccessControlEntry.Allow);
                p.SetBit(Web.Security.PermissionAccess.CreateAccess, Web.Security.AccessControlEntry.Allow);
                p.SetBit(Web.Security.PermissionAccess.ReadAccess, Web.Security.AccessControlEntry.Allow);
                p.SetBit(Web.Security.PermissionAccess.WriteAccess, Web.Security.AccessControlEntry.Allow);
                p.SetBit(Web.Security.PermissionAccess.ListAccess, Web.Security.AccessControlEntry.Allow);
                // One Create call is made per channel.
                Web.Security.Permissions.Create(p);
            }
        }
    }
}
