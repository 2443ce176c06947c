/*
 * A data list of one user's friends, bound again on every load. DataBind picks that user from the
 * userID query value. It falls back to the current user when the value is below 0 or equals the
 * current user's id. It then loads that user's FriendSet and binds either the whole list or only
 * the friends of GroupID.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class FriendList : MetaDataList
    {
        protected override void  OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Page.Session["___location"] = "好友";
        }
        /// <summary>
        /// Kept in ViewState so a chosen group survives postbacks. Unset reads as -1, which means
        /// no group filter.
        /// </summary>
        public int GroupID
        {
            set { ViewState["GroupID"] = value; }
            get
            {
                object o = ViewState["GroupID"];
                if (o != null)
                    return (int)o;
                return -1;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DataBind();           
        }

        public override void DataBind()
        {
            int userId = MContext.Current.GetIntFromQueryString("userID");
            // Asking for one's own id is mapped to -1, so the current user object is used without
            // a Users.GetUser lookup.
            if (userId == MContext.Current.User.UserId)
                userId = -1;

            User user = null;
            if (userId > -1)
            {
                user = Users.GetUser(userId);
            }
            else
                user = MContext.Current.User;

            FriendSet set = Friends.GetFriends(user.UserId);

            if (GroupID > -1)
            {
                DataSource = set.GetFriendsOfGroupID(GroupID);
            }
            else
            {
                DataSource = set.List;
            }
            base.DataBind();
        }
    }
}
