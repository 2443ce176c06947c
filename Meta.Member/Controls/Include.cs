/*
 * Panel that, when rendering, replaces its own content with the output of the template resolved
 * from its Template property, if that file exists on disk; otherwise the panel renders its child
 * content normally. The Template path is kept in ViewState and reads as empty when unset.
 */
using System.Web.UI.WebControls;
using Meta.Generating;
using System.Web.UI;
using System.IO;

namespace Meta.Member.Controls
{
    public class Include:Panel
    {

        /// <summary>
        /// 模板
        /// </summary>
        public string Template
        {
            get
            {
                object value = this.ViewState["Template"];
                return value == null ? "" : (string)value;
            }
            set
            {
                this.ViewState["Template"] = value;
            }
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            string ct = TemplateHelper.ResolveUrl(Template);
            
            // The resolved URL is mapped to a physical path only to test that the file exists; the
            // Template is still built from the URL.
            if (File.Exists(MContext.MapPath(ct)))
            {
                Template t = new Template(ct);
                string html = t.Render();
                writer.Write(html);
            }
            else
            {
                base.Render(writer);
            }
        }
    }
}
