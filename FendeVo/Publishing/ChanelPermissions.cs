/*
 * Shows a role-permissions page for the role given by the "roleid" query string, after an admin
 * check. If no such role exists, it returns early and skips both the site-map nodes and the data
 * binding. Otherwise it builds a site-map trail of role list, role editor, then permissions, and
 * data-binds the skin.
 */
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using System.Web.UI;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web.Configuration;
using Meta.UC;

namespace FendeVo.Publishing
{
    public class ChanelPermissions : BaseTemplateControl
    {
        public ChanelPermissions()
        {
            FileUrl = "skins/ChanelPermissions.ascx";
        }
        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, Meta.UC.Validator.MemberAdmin);
            // The role id comes from the query string; a value that matches no role makes GetRole
            // return null, handled just below.
            int roleID = MContext.Current.GetIntFromQueryString("roleid");
            Role role = Roles.GetRole(roleID);
            if (role == null)
            {
                return;
            }

            SiteMap.AddNode(MContext.GetString("title_manageroles"),Urls.GetUrl("rolelist"));
           
            // Links the role's name to its editor page by passing roleID to the "roleeditor" URL
            // format.
            SiteMap.AddNode(role.RoleName, Urls.FormatUrl("roleeditor", roleID));
            SiteMap.AddNode(MContext.GetString("title_rolepermissions"));
            this.DataBind();


        }

 
    }
}
