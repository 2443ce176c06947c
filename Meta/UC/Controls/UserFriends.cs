/*
 * Links a group drop-down to the friend list on the friends skin. AttachChildControls turns on
 * AutoPostBack, so a new choice posts back at once. The change handler copies the selected id into
 * FriendList.GroupID.
 */
using System;
using System.Web;

using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class UserFriends : BaseTemplateControl
    {
        private GroupDropDownList group;
        private FriendList friendList;

        public UserFriends()
        {
            FileUrl = "skins/ucenter/friends.ascx";
        }

        protected override void AttachChildControls()
        {
            group = FindControl("group") as GroupDropDownList;
            friendList = FindControl("friendList") as FriendList;
            group.AutoPostBack = true;
            group.SelectedIndexChanged += new EventHandler(group_SelectedIndexChanged);
        }

        void group_SelectedIndexChanged(object sender, EventArgs e)
        {
            friendList.GroupID = group.SelectedId;
            // Rebinding is needed because FriendList binds in OnLoad, before this change event
            // runs.
            friendList.DataBind();
        }
    }
}
