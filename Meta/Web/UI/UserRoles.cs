/*
 * Popup page that edits the roles of either a user or a user group. The target is given by the
 * query parameters id and o, where 0 means a user and any other value means a group. On first load
 * it shows the target's name and checks its current roles in rolelist. On OK it calls the remove
 * method with null roles, adds the checked roles, and closes the popup via
 * window.parent.hidePopWin.
 */
using System;
using System.Collections.Generic;

using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;
using Meta.Controls;

using Meta.Passport;

namespace Meta.Web.UI
{
    public class UserRoles : Page
    {
        #region Fields

        protected Button ok, cancel;

        protected RoleCheckBoxList rolelist;

        protected Literal info;

        //ID
        private int id;

        //role or usergroup
        //0 for role
        //1 for user
        private int o;

        #endregion

        #region args
        /// <summary>
        /// The admin check and the User/Business access check run before base.OnLoad.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Validator.AdminCheck();

            Permissions.AccessCheck(ConstIds.User, OID.Business);
            base.OnLoad(e);

            // id and o are read again on every request, postbacks included, because btOK_Click
            // needs them and fields do not survive between requests.
            id = MContext.GetIntFromQueryString("id");

            o = MContext.GetIntFromQueryString("o");

            if (!Page.IsPostBack)
            {
                // User path: info stays empty if the user is not found, but the user's roles are
                // still loaded and checked.
                if (o == 0)
                {
                    var ids = new List<int>();
                    User user = Users.GetUser(id);
                    if (user != null)
                    {
                        info.Text = user.UserName;
                    }

                    List<Role> list = Roles.GetRolesForUser(id);
                    foreach (Role role in list)
                    {
                        ids.Add(role.RoleId);
                    }

                    if (rolelist != null) rolelist.SelectedIds = ids.ToArray();
                }
                else
                {
                    UserGroup group = UserGroups.GetGroup(id);
                    if (group != null) info.Text = group.GroupName;

                    // Group path: the selected ids come straight from RolesInUserGroup; unlike the
                    // user path, rolelist is not null-checked here.
                    rolelist.SelectedIds = RolesInUserGroup.RolesForUserGroup(id);
                }
            }

            ok.Click += new EventHandler(btOK_Click);

            if (cancel != null)
            {
                cancel.Click += new EventHandler(btCancel_Click);
            }
        }
        #endregion

        private void btCancel_Click(object sender, EventArgs e)
        {
            Page.Response.Write("<script>window.parent.hidePopWin();</script>");
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // For either target, the remove call with null for the role set comes first and the
            // add call with the checked ids second. The same o decides which store is written as
            // when the page was loaded.
            if (o == 0)
            {
                Roles.RemoveUsersFromRoles(new int[] { id }, null);
                Roles.AddUsersToRoles(new int[] { id }, rolelist.SelectedIds);
            }
            else
            {
                RolesInUserGroup.RemoveRolesFromUserGroup(id, null);
                RolesInUserGroup.AddRolesToUserGroup(id, rolelist.SelectedIds);
            }

            Page.Response.Write("<script>window.parent.hidePopWin();</script>");
        }
    }
}
