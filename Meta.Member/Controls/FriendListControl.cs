/*
 * Lists the friends in the group named by the "g" query-string value and can sync a sibling
 * GroupDropDownList that redirects to the friends page when a new group is chosen. A friend is
 * deleted through an ASP.NET client callback, which the emitted _delf script triggers after a
 * confirmation.
 */
#region Imports

using System;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Data;

#endregion

namespace Meta.Member.Controls
{
    /// <summary>
    /// 好友列表控件
    /// </summary>
    public class FriendListControl : MetaDataList, System.Web.UI.ICallbackEventHandler
    {
        #region Method

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            int gid = MContext.GetIntFromQueryString("g");

            this.DataSource = FriendAccess.GetFriendsByGroupId(gid);
            this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString);
            this.DataBind();

            if (!string.IsNullOrEmpty( GroupControl))
            {
                // GroupControl defaults to "groups", so the lookup runs even when nothing was set;
                // a missing or differently typed control leaves gdl null and skips the wiring.
                gdl = Parent.FindControl(GroupControl) as GroupDropDownList;
                if (gdl != null)
                {
                    // The selection comes from the query string only on first load, so a postback
                    // keeps the user's new choice for the change event.
                    if (!this.Page.IsPostBack)
                        gdl.SelectedValue = gid.ToString();

                    gdl.AutoPostBack = true;
                    gdl.SelectedIndexChanged += new EventHandler(OnGdlSelectedIndexChanged);
                }
            }
        }

        /// <summary>
        /// Kept in a field so the change handler can read the selected group after the postback.
        /// </summary>
        GroupDropDownList gdl;
        void OnGdlSelectedIndexChanged(object sender, EventArgs e)
        {
            string url = ResolveUrl("~/space-pro-friends.aspx");

            // Redirect ends the current response, so the list already bound for the old group is
            // not rendered.
            Page.Response.Redirect(url + "?g=" + gdl.SelectedValue);
        }

        public string GroupControl 
        {
            set { this.ViewState["GroupControl"] = value; }
            get 
            {
                object gc = this.ViewState["GroupControl"];
                if (gc != null)
                    return  (string)gc;

                return "groups";
            }
        }

        string js = @"
<script type='text/javascript'>
function _delf(id){ 
   if (confirm( '" + ResourceLoader.GetString("Are you sure you want to delete") + @"?'))
       [DoCallback];
}
function delfret(s,c)
{  
    if ( s.length> 0)
        alert(s);
    else
        window.history.go(0);  
}
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                          "_delf",
                          js.Replace("[DoCallback]", this.Page.
                          ClientScript.GetCallbackEventReference(this, "id", 
                           "delfret", null)));
        }

        /// <summary>
        /// Always empty, so delfret reloads the page.
        /// </summary>
        public string GetCallbackResult()
        {
            return "";
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            int id = TypeParse.ToInt(eventArgument, -1);

            if (id > 0)
            {
                Friend friend = FriendAccess.GetFriend(id);

                // Any positive id that resolves to a friend record is deleted.
                if (friend != null)
                {
                    FriendAccess.Access(friend, ActionType.Delete);
                }
            }
        }

        #endregion
    }
}
