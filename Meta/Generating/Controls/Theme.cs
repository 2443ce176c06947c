/*
 * Writes the configured template path, resolved relative to the control, as bare text so page
 * markup can build theme URLs from it.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Generating.Controls
{
    [ToolboxData("<{0}:Theme runat=server></{0}:Theme>")]
    public class Theme : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
			string path = this.ResolveUrl(GeneratConfig.GetConfig().TemplatePath);
            writer.Write(path);
        }
    }
}
