/*
 * Binds a list of the users in one group, taken from the gid query value or else the current
 * user's group. It adds each user's profile name, online state and avatar path as extra fields for
 * the item format. Paging comes from a sibling Pagination control found by the PageControl id,
 * default topage; without one, page 1 of 100 users is shown.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Controls;
using Meta.Passport;
using System.Web;

namespace Meta.Member.Controls
{
    public class UserListControl:MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int gid = MContext.GetIntFromQueryString("gid", Users.CurrentUser.GroupId);
            Pagination pager = Parent.FindControl(PageControl) as Pagination;
            int pi = 1;
            int ps = 100;
            if (pager != null)
            {
                pi = pager.PageIndex;
                ps = pager.PageSize;
            }
            // TotalData is set from the query's total count, not from the number of users on this
            // page, so the pager can work out how many pages there are.
            ObjectSet os= Users.GetUsers(gid, ps, pi);
            if (pager != null)
            {
                pager.TotalData = os.TotalCount;
            }
            foreach(User u in os.List)
            {
                // One profile lookup is made per listed user, so a page of 100 users makes 100
                // lookups.
                Member p = ProfileAccess.GetMember(u.UserId);
                u["name"] = p.Name;
                u["Online"] = p.Online;
                u["AvatarPath"] = p.AvatarPath;
            }
            this.DataSource = os.List;
            this.ItemFormatString = ResourceLoader.Replace(ItemFormatString, null);
            this.DataBind();
        }

        public string PageControl
        {
            get
            {
                object value = this.ViewState["PageControl"];
                return value == null ? "topage" : (string)value;
            }
            set
            {
                this.ViewState["PageControl"] = value;
            }
        }
    }
}
