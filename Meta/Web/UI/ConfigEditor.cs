/*
 * Binds this template control to the configeditor.ascx template. When child controls are attached,
 * it sends the embedded ConfigControl's redirect to the URL keyed by the "ret" query value and
 * adds a site-map node naming the file from the "name" query value.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace Meta.Web.UI
{
    public class ConfigEditor : Meta.Controls.BaseTemplateControl
    {
        public ConfigEditor()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("configeditor.ascx");
        }

        protected override void AttachChildControls()
        {
            ConfigControl config = this.FindControl("config") as ConfigControl;
            config.RedirectUrl = Urls.GetUrl(Page.Request["ret"]);
            SiteMap.AddNode(this.GetLang("config", " file") + "(" + MContext.GetQueryString("name") + ")");
        }
    }
}
