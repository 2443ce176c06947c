/*
 * Server control that, when rendered, loads the template file named by Src, renders it and writes
 * the resulting markup in place of the control tag.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace Meta.Generating.Controls
{
    [ToolboxData("<{0}:Include runat=server></{0}:Include>")]
    public class Include : WebControl
    {
        [Category("Appearance"), DefaultValue(""), PersistenceMode(PersistenceMode.Attribute)]
        public string Src
        {
            get
            {
                // Src lives in ViewState so it survives postbacks; an unset value reads as an
                // empty string rather than null.
                object o = this.ViewState["Src"];
                return o == null ? "" : (string)o;
            }
            set
            {
                this.ViewState["Src"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var t = new Template(TemplateHelper.ResolveUrl(this.Src));
            string ht = t.Render();
            writer.Write(ht);
        }
    }
}
