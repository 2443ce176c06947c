/*
 * Sets up the passport configuration editor: after saving, the config control returns to the
 * passport management page, and the breadcrumb gets that page plus the current page title with the
 * "name" query value.
 */
using System.Text;
using System.Web;

namespace FendeVo.Publishing
{
    public class PassportConfigEditor : Meta.Controls.BaseTemplateControl
    {
        public PassportConfigEditor()
        {
            this.FileUrl = "skins/passportconfigeditor.ascx";
        }

        protected override void AttachChildControls()
        {
            ConfigControl cc = FindControl("config") as ConfigControl;
            cc.RedirectUrl = ResolveUrl(Meta.Urls.GetUrl("managepassport"));
            Web.Common.SiteMap.AddNode(Web.ResourceManager.GetString("title_managepassport"), Meta.Urls.GetUrl("managepassport"));
            // The name query value is HTML-encoded before it goes into the breadcrumb text.
            Web.Common.SiteMap.AddNode(Web.ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle) + "(" + HttpUtility.HtmlEncode(Meta.MContext.Current.GetQueryString("name")) + ")");
        }
    }
}
