/*
 * Admin page that replaces a user's role memberships. AttachChildControls calls Validator.Check,
 * reads the userId query value and shows the encoded user name and nickname. It then pre-checks
 * the user's current roles, wires the buttons and adds breadcrumb nodes. btOK_Click sends a
 * selection that contains system roles to the error page, and otherwise removes every role from
 * the user, adds the checked ones and returns to the user list.
 */
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using System.Collections.Generic;
using System;

namespace Meta.UC.Controls
{
    public class UserRoles : BaseTemplateControl
    {
        Button btOK;
        Button btCancel;
        RoleCheckBoxList roleList;
        Meta.Web.CurrentContext context;
        int userId;

        public UserRoles()
        {
            FileUrl = "skins/ucenter/UserRoles.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();

            context = MContext.Current;
            userId = context.GetIntFromQueryString("userId");
            btOK = this.FindControl("btOK") as Button;
            btCancel = this.FindControl("btCancel") as Button;
            roleList = this.FindControl("roleList") as RoleCheckBoxList;

            Literal litUserName = this.FindControl("litUserName") as Literal;
            if (litUserName != null)
            {
                User user = Users.GetUser(userId);
                if (user != null)
                {
                    // The name and nickname are joined as name[nickname] before encoding, so both
                    // parts are escaped together.
                    litUserName.Text = System.Web.HttpUtility.HtmlEncode(user.UserName+"["+user.NickName+"]");
                }
            }
            var roles=Roles.GetRolesForUser(userId);
            var ids=new List<int>();
            foreach(var r in roles)
            {
                ids.Add(r.RoleId);
            }
            if (roleList != null)
            {
                roleList.SelectedIds = ids.ToArray();
            }

            // btOK is used without a null check, so the skin must contain it, while btCancel is
            // optional.
            btOK.Click += new System.EventHandler(btOK_Click);
            if (btCancel != null)
            {
                btCancel.Click += new System.EventHandler(btCancel_Click);
            }

            // Adds two breadcrumb nodes: the user list with its URL, then this page's title with
            // no URL given.
            SiteMap.AddNode(MContext.GetString("title_manageusers"), Urls.GetUrl("manageusers"));
            SiteMap.AddNode(MContext.GetString("title_userroles"));
        }

        void btCancel_Click(object sender, EventArgs e)
        {
            context.Context.Response.Redirect(Urls.GetUrl("manageusers"));
        }

        void btOK_Click(object sender, System.EventArgs e)
        {
            if (SystemRoles.InSystemRoles(this.roleList.SelectedIds))
            {
                Messages.RedirectErrorPage("操作失败.选择的角色中包含有系统角色.");
            }
            
            // Memberships are replaced, not merged: all roles are removed first and then the
            // checked ids are added. Unchecking a role therefore drops it, and an empty selection
            // leaves the user with no roles.
            Roles.RemoveUserFromRoles(userId);
            Roles.AddUserToRoles(userId, this.roleList.SelectedIds);
            
            context.Context.Response.Redirect(Urls.GetUrl("manageusers"));
        }
    }
}
