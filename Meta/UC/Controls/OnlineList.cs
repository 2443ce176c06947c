/*
 * Lists online registered users. It reads the tracking table, keeps only registered Track entries,
 * and loads each user and that user's profile. The profile's avatar is copied into the user under
 * "AvatarFile" so the list template can bind it alongside the user fields.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using System.Web.UI;

using System.Web.UI.WebControls;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class OnlineList : Meta.Controls.MetaDataList
    {

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            this.Page.Session["___location"] = "好友";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            System.Collections.Hashtable runningList = Meta.Web.Security.UsersTracking.GetOnlineUserList();
            List<Meta.Passport.User> list = new List<Meta.Passport.User>();
            // Anonymous visitors and entries that are not Track objects are skipped. The order
            // follows Hashtable enumeration, not the time users arrived.
            foreach (object key in runningList.Keys)
            {
                Meta.Web.Security.Track t = runningList[key] as Meta.Web.Security.Track;
                if (t != null && t.Registed)
                {
                    Meta.Passport.User u = Meta.Passport.Users.GetUser(t.UserName);
                    Profile profile = ProfileAccess.GetProfile(u.UserId);
                    // The avatar is stored under the name "AvatarFile" on the user, which is where
                    // the bound template reads it.
                    u["AvatarFile"] = profile.AvatarFile;
                    list.Add(u);
                }
            }
            this.DataSource = list;
            this.DataBind();
        }
    }
}
