/*
 * Moves selected users into a user group. AttachChildControls runs Validator.Check, splits the
 * comma-separated userid request value, and lists each existing user by name, checked, in
 * listUsers, creating that list when the template lacks it. The transfer handler sets each checked
 * user's group to the chosen id. For ids above -1, it also replaces the user's roles with the
 * roles of that group. It then returns to the user management page.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;


namespace Meta.UC.Controls
{
    public class UserTransfer : BaseTemplateControl
    {
        CheckBoxList listUsers;
        Button btTransfer;
        string[] userIds;
        EnumerationDropDownList listUsergroup;
        public UserTransfer()
        {
            this.FileUrl = "skins/ucenter/UserTransfer.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();
            // Example: userid=3,7 yields the ids "3" and "7"; an id with no matching user is
            // skipped, and a non-numeric id makes int.Parse throw.
            string ids = Context.Request["userid"];
            if (!string.IsNullOrEmpty(ids))
            {
                btTransfer = FindControl("btTransfer") as Button;
                if (btTransfer != null)
                {
                    btTransfer.Click += new EventHandler(btTransfer_Click);
                }
                userIds = ids.Split(',');
                listUsers = FindControl("listUsers") as CheckBoxList;
                if (listUsers == null)
                {
                    listUsers = new CheckBoxList();
                    Controls.Add(listUsers);
                }
                foreach (string item in userIds)
                {
                    User user = Users.GetUser(int.Parse(item));
                    if (user != null)
                    {
                        // Text and value are both the user name, which the handler later passes
                        // back to Users.GetUser.
                        ListItem listItem = new ListItem(user.UserName, user.UserName);
                        listItem.Selected = true;
                        listUsers.Items.Add(listItem);
                    }
                }
            }
            listUsergroup = FindControl("listUsergroup") as EnumerationDropDownList;
            SiteMap.AddNode(MContext.GetString("title_manageusers"), Urls.GetUrl("manageusers"));
            SiteMap.AddNode(MContext.GetString("title_userTransfer"));
        }

        void btTransfer_Click(object sender, EventArgs e)
        {
            foreach (ListItem item in listUsers.Items)
            {
                if (item.Selected)
                {
                    Users.ChangeProperty(Users.GetUser(item.Value), "groupid", listUsergroup.SelectedId);
                    // Group id -1 only updates the group property and leaves the user's roles
                    // unchanged.
                    if (listUsergroup.SelectedId > -1)
                    {
                        User user = Users.GetUser(item.Value);
                        //remove roles;
                        Roles.RemoveUsersFromRoles(new int[] { user.UserId }, null);
                        Roles.AddUsersToRoles(new int[] { user.UserId }, RolesInUserGroup.RolesForUserGroup(listUsergroup.SelectedId));
                    }
                }
            }
            Context.Response.Redirect(Urls.GetUrl("manageusers"));
        }
    }
}
