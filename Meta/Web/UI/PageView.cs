/*
 * Renders the template page whose integer id is in query "t": its template is loaded by full name,
 * rendered to HTML and written; an unknown id writes nothing.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Web.UI
{
    [ToolboxData("<{0}:PageView runat=server></{0}:PageView>")]
    public class PageView : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            int id = MContext.GetIntFromQueryString("t");
            TemplatePage page = Templates.GetTemplatePage(id);
            if (page != null)
            {
                Template template = new Template(page.GetFullName);
                string html = template.Render();
                writer.Write(html);
            }
        }
    }
}
