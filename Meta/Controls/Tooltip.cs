/*
 * Renders a help icon image whose client-side mouse handlers swap the icon between two embedded
 * images and pass the control's Text to a client-side Tooltip script. The static helper wires the
 * same Tooltip.init/schedule call onto any web control's chosen event attribute. Both paths
 * register the embedded tooltip2.js startup script under one shared key and type, and the icon's
 * image and script are set in OnPreRender before its attributes are rendered.
 */
namespace Meta.Controls {
    using Meta.Controls;
    using System;
    using System.Drawing;
    using System.Web;
    using System.Web.UI;
    using System.ComponentModel;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    
    
    //<summary>
    // Represents a help icon that displays its text as a tooltip
    //</summary>
    [ToolboxData("<{0}:Tooltip runat=server ></{0}:Tooltip>"),
    ToolboxBitmap(typeof(Tooltip), "Resource.Control.bmp")]
    public class Tooltip : System.Web.UI.WebControls.Image {
        /// <summary>
        /// Text lives in ViewState so it survives postbacks; when never set, the getter returns an
        /// empty string rather than null.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(""),
        PersistenceMode(PersistenceMode.Attribute)]
        public string Text {
            get {
                object o = ViewState["Text"];
                if (o != null)
                    return ((string)o);
                return "";
            }
            set {
                ViewState["Text"] = value;
            }
    }
        
        protected override void OnPreRender(System.EventArgs e) {
            base.OnPreRender(e);
            // ImageUrl is reassigned on every prerender, so any ImageUrl given in markup or code
            // is replaced by the embedded help_out.gif.
            ImageUrl = Page.ClientScript.GetWebResourceUrl(typeof(Tooltip), "Meta.Controls.Resources.help_out.gif");
            string key = "CF28C49D-2493-4db1-BD91-8B340F985753_2";
            if (!Page.ClientScript.IsClientScriptBlockRegistered(key)) {
                string script = string.Format("<script type='text/javascript' src='{0}'></script>", Page.ClientScript.GetWebResourceUrl(typeof(Tooltip), "Meta.Controls.Resources.tooltip2.js"));
                Page.ClientScript.RegisterStartupScript(typeof(Tooltip), key, script);
            }
        }
        
        
        //<summary>
        //Applies tooltip to any control
        //</summary>
        public static void TooltipToControls(System.Web.UI.WebControls.WebControl ctrl, string _event, string text) {
            // The text is JavaScript-string encoded because it is placed inside a single-quoted
            // literal; a quote in the text would otherwise end the literal early.
            ctrl.Attributes.Add(_event, "Tooltip.init('" + HttpUtility.JavaScriptStringEncode(text) + "');Tooltip.schedule(this,event);");
            string key = "CF28C49D-2493-4db1-BD91-8B340F985753_2";
            if (!ctrl.Page.ClientScript.IsClientScriptBlockRegistered(key)) {
                string script = string.Format("<script type='text/javascript' src='{0}'></script>", ctrl.Page.ClientScript.GetWebResourceUrl(typeof(Tooltip), "Meta.Controls.Resources.tooltip2.js"));
                ctrl.Page.ClientScript.RegisterStartupScript(typeof(Tooltip),key, script);
            }
        }
        /// <summary>
        /// TabIndex -1 keeps the icon out of keyboard tab order, and the onclick handler stops the
        /// click from bubbling and cancels its default action.
        /// </summary>
        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer) {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("TabIndex", "-1");
            writer.AddAttribute("onclick", "event.cancelBubble=true;return(false);");
            // The mouseout handler restores help_out.gif and then calls Tooltip.init and
            // Tooltip.schedule, while the mousemove handler shows help_hover.gif.
            writer.AddAttribute("onmouseout", string.Format("this.src='{0}';Tooltip.init('{1}');Tooltip.schedule(this,event);", Page.ClientScript.GetWebResourceUrl(typeof(Tooltip), "Meta.Controls.Resources.help_out.gif"), HttpUtility.JavaScriptStringEncode(Text)));
            writer.AddAttribute("onmousemove", string.Format("this.src='{0}'", Page.ClientScript.GetWebResourceUrl(typeof(Tooltip), "Meta.Controls.Resources.help_hover.gif")));
            writer.AddStyleAttribute("cursor", "help");
        }
    }
}
