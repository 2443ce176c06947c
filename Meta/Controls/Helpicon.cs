/*
 * Help trigger rendered as an anchor. During Load it turns HelpText, a resource key, into the text
 * the menu layer shows, and passes that text on as the inherited Argument. The base Menulayer then
 * registers and scripts the layer as usual.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;

namespace Meta.Controls
{
    [ToolboxData("<{0}:Helpicon runat=server ></{0}:Helpicon>")]
    [ToolboxBitmap(typeof(Helpicon), "Resource.Control.bmp")]
    public class Helpicon : Menulayer
    {
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        public string HelpText
        {
            get
            {
                var d = ViewState["HelpText"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "";
            }
            set
            {
                ViewState["HelpText"] = value;
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            string text = HelpText;

            // A leading "$" is dropped, so "$HelpSave" and "HelpSave" look up the same resource
            // key.
            if (text.StartsWith("$")) 
            {
                text = text.Substring(1);
            }

            // Argument and LayerClass must be set before base.OnLoad runs, because the base
            // records Argument into the shared layer list at that point.
            Argument = ResourceLoader.GetString(text);
            // A non-breaking space gives the anchor visible content, since the help text itself
            // goes into the layer, not the tag.
            Text = "&nbsp;";

            if (string.IsNullOrEmpty(LayerClass))
            {
                LayerClass = "menulayer helplayer";
            }

            base.OnLoad(e);
        }
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.A;
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // This default is set after base.OnPreRender but still before rendering, so it reaches
            // the output tag.
            if (string.IsNullOrEmpty(CssClass))
            {
                CssClass = "helpicon";
            }
        }
    }
}
