/*
 * Renders an HTML template into the page. The template comes from Src, or, when Src is empty, from
 * the "t" request value under the admin views folder. During load it also adds the site-map
 * entries named in the "m" query value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Web.UI
{
    public class TemplateView : Literal
    {
        [
        DefaultValue(""),
        Category("Appearance"),
        PersistenceMode(PersistenceMode.Attribute)
        ]
        public string Src
        {
            get
            {
                // Kept in ViewState. If it was never set, it reads as "".
                object o = ViewState["Src"];

                if (o != null)
                {
                    return (string)o;
                }

                return "";
            }
            set
            {
                ViewState["Src"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string map = MContext.GetQueryString("m");
            if (!string.IsNullOrEmpty(map))
            {
                // Entries are separated by '|', and empty ones are skipped, so "Tasks||Edit" adds
                // two nodes.
                string[] maps = map.Split('|');
                foreach (string m in maps)
                {
                    if (!string.IsNullOrEmpty(m))
                    {
                        SiteMap.AddNode(m);
                    }
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string src = Src;
            if (string.IsNullOrEmpty(src))
            {
                string type = Page.Request["t"];
                // If the type is empty or contains "..", nothing is rendered.
                if (string.IsNullOrEmpty(type) || type.Contains(".."))
                {
                    return;
                }

                // For t = "user/list", the path is "~/[adminpath]/views/user/list.htm", which is
                // then resolved by Urls.ResolveUrl.
                src = Urls.ResolveUrl("~/[adminpath]/views/" + type + ".htm");
            }
            // Only the template output is written. The Literal's own Text never appears, because
            // Render is replaced.
            Template template = new Template(src);
            string result = template.Render();
            writer.Write(result);
        }
    }
}
