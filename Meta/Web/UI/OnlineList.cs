/*
 * Binds the online users from UsersTracking to this data list and adds an "online users" node to
 * the site map. The shared Hashtable is copied under its SyncRoot lock, so binding works on a
 * snapshot rather than the live table.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Meta.Controls;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;
using System.Web;

namespace Meta.Web.UI
{
    public class OnlineList : MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Hashtable list = UsersTracking.UsersOnline();

            List<object> values = new List<object>();
            lock (list.SyncRoot)
            {
                foreach (object o in list.Values)
                {
                    values.Add(o);
                }
            }


            this.DataSource = values;
            this.DataBind();

            Meta.Web.UI.SiteMap.AddNode("在线用户");
        }
    }
}
