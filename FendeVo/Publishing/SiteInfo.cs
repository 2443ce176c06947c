/*
 * Edits the site configuration through ObjectEditorControl. CreateObject checks the modify
 * permission on the system console, adds a breadcrumb from PageHeader.CurrentPageTitle and returns
 * the SiteConfig instance. Update writes the edited object to "general.config".
 */
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using System.Text;

namespace FendeVo.Publishing
{
    public class SiteInfo : ObjectEditorControl
    {
        public SiteInfo()
        {
            FileUrl = "skins/SiteInfo.ascx";
        }
        protected override object CreateObject()
        {
            Validator.Check(PermissionAccess.Modify, ConsolePermissions.SystemConsole);
            SiteMap.AddNode(Meta.Web.ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));
            return SiteConfig.Instance();
        }
        protected override void Update(object data)
        {
            // The cast with "as" yields null if the editor hands back anything other than a
            // SiteConfig.
            SiteConfig config = data as SiteConfig;
            ConfigManager.SaveConfig("general.config", config);
        }
    }
}
