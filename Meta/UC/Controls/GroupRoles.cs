/*
 * Lets an operator replace the set of roles assigned to one user group, named by the groupId query
 * value. AttachChildControls runs the validator, finds the template's controls, shows the group's
 * code and text, preselects the group's saved roles and wires the buttons. The OK handler then
 * removes and re-adds the group's roles, and both buttons return to the group list. The groupId
 * and context fields carry state from AttachChildControls to the click handlers, so the handlers
 * rely on it having run first.
 */
using System;
using System.Text;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;

using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class GroupRoles: Meta.Controls.BaseTemplateControl
    {
        private Button btOK;
        private Button btCancel;
        private RoleCheckBoxList roleList;

        /// <summary>
        /// Read once from the query string during attach and reused by the OK handler, so the
        /// handler writes to the group that was loaded.
        /// </summary>
        private int groupId;
        private Meta.Web.CurrentContext context;

        public GroupRoles()
        {
            this.FileUrl = "skins/ucenter/GroupRoles.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();
            context = MContext.Current;
            this.groupId = context.GetIntFromQueryString("groupId");

            btOK = this.FindControl("btOK") as Button;
            btCancel = this.FindControl("btCancel") as Button;
            roleList = this.FindControl("roleList") as RoleCheckBoxList;

            Literal litName = this.FindControl("litName") as Literal;
            if (litName != null)
            {
                EnumItem group = Enumerations.GetEnumItem(this.groupId);
                if (group != null)
                {
                    litName.Text = group.Code + "/" + group.Text;
                }
            }

            // Fills the list with the group's stored roles so the form opens showing the current
            // assignment.
            roleList.SelectedIds = RolesInUserGroup.RolesForUserGroup(this.groupId);

            // btOK is used without a null check, unlike btCancel, so the template must contain a
            // btOK button.
            btOK.Click += new EventHandler(btOK_Click);
            if (btCancel != null)
            {
                btCancel.Click += new EventHandler(btCancel_Click);
            }

            // Two breadcrumb nodes: the group list with a link, then this page as the last node
            // without a URL.
            SiteMap.AddNode(MContext.GetString("title_managegroups"), Urls.GetUrl("grouplist"));
            SiteMap.AddNode(MContext.GetString("title_grouproles"));
        }

        void btCancel_Click(object sender, EventArgs e)
        {
            this.context.Redirect(Urls.GetUrl("grouplist"));
        }

        void btOK_Click(object sender, EventArgs e)
        {
            // A selection containing any system role sends the user to an error page saying the
            // operation failed because system roles were chosen.
            if(SystemRoles.InSystemRoles(roleList.SelectedIds)){
                Messages.RedirectErrorPage("操作失败.选择的角色中包含有系统角色.");
            }
            // Removal runs before the add so the stored roles are replaced by the selection rather
            // than merged with it.
            RolesInUserGroup.RemoveRolesFromUserGroup(this.groupId, null);
            RolesInUserGroup.AddRolesToUserGroup(this.groupId, roleList.SelectedIds);
            this.context.Redirect(Urls.GetUrl("grouplist"));
        }
    }
}
