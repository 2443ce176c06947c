/*
 * Shows the permission page for the role given by the roleid query value, after checking write
 * access to member administration.
 */
using System.Text;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.UC;
using System.Data;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;

namespace FendeVo.Publishing
{
    public class RolePermissions : BaseTemplateControl
    {
        public RolePermissions()
        {
            FileUrl = "skins/RolePermissions.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Write, Meta.UC.Validator.MemberAdmin);
            int roleId = MContext.Current.GetIntFromQueryString("roleid");
            Role role = Roles.GetRole(roleId);
            // An unknown role leaves the page with no breadcrumb nodes and no data binding.
            if (role == null)
                return;

            SiteMap.AddNode(MContext.GetString("title_manageroles"), Urls.GetUrl("rolelist"));
            SiteMap.AddNode(role.RoleName, Urls.FormatUrl("roleeditor", roleId));
            SiteMap.AddNode(MContext.GetString("title_rolepermissions"));
            // Binds the skin's data expressions once the role is known.
            DataBind();
        }
    }
}
