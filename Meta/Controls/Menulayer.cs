/*
 * Attaches client-side menu layers to labels. During Load, each instance adds its ClientID,
 * Argument, Event and Callback to a list kept for the request in HttpContext.Current.Items. During
 * PreRender, it builds a startup script that creates the layer and calls menulayer.set once for
 * each collected item. Load runs for the page's controls before PreRender, so the list is normally
 * complete when the script is built. The script is registered under one fixed key, so only the
 * first instance to pre-render has its script output, and that script covers every item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.Web;

namespace Meta.Controls {
    [ToolboxData("<{0}:Menulayer runat=server ></{0}:Menulayer>")]
    [ToolboxBitmap(typeof(Helpicon), "Resource.Control.bmp")]
    public class Menulayer : Label
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);            
            Menulayers.Add(new LayerItem(ClientID, Argument, Event, Callback));
        }

        /// <summary>
        /// Read-only snapshot of one control's layer settings, taken at Load time. Property changes
        /// made later in the page lifecycle do not reach it.
        /// </summary>
        public class LayerItem
        {
            public readonly string ClientID;
            public readonly string Argument;
            public readonly string Callback;
            public readonly string Event; 

            public LayerItem(string id, string a, string e, string c)
            {
                ClientID = id;
                Argument = a;
                Callback = c;
                Event = e;
            }
        }

        public static List<LayerItem> Menulayers
        {
            get
            {
                // Keeping the list in the request's Items shares it across every Menulayer and
                // Helpicon in one request, and a new request starts with an empty list.
                var d = HttpContext.Current.Items["Menulayers"] as List<LayerItem>;
                if (d == null) 
                {
                    HttpContext.Current.Items["Menulayers"] = d = new List<LayerItem>();
                }
                return d;
            }
        }
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        public string Argument
        {
            get
            {
                var d = ViewState["Argument"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "";
            }
            set
            {
                ViewState["Argument"] = value;
            }
        }
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Callback
        {
            get
            {
                var d = ViewState["Callback"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "";
            }
            set
            {
                ViewState["Callback"] = value;
            }
        }
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Event
        {
            get
            {
                var d = ViewState["Event"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "";
            }
            set
            {
                ViewState["Event"] = value;
            }
        }
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        public string LayerClass
        {
            get
            {
                var d = ViewState["LayerClass"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "";
            }
            set
            {
                ViewState["LayerClass"] = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptResource(typeof(Menulayer), "Meta.Controls.Resources.menulayer.js");
            
            var items = Menulayers;
            var v = new StringBuilder();
            v.AppendLine("<script type='text/javascript'>");
            // Only the LayerClass of the instance whose script is actually registered reaches
            // create; the classes of the other instances are not used.
            v.AppendLine("menulayer.create('"+HttpUtility.JavaScriptStringEncode(LayerClass)+"');");
            foreach (var item in items)
            {
                // Argument and Event are encoded as quoted JavaScript strings. Callback is
                // appended unquoted as an expression and left out when empty. For example,
                // ClientID "c1", Argument "Hi", Event "" and Callback "onOpen" give
                // menulayer.set('c1','Hi','',onOpen);
                v.AppendLine("menulayer.set('"+item.ClientID + "','" + HttpUtility.JavaScriptStringEncode(item.Argument) + "','" + HttpUtility.JavaScriptStringEncode(item.Event) + "'" +(string.IsNullOrEmpty(item.Callback)?"":","+item.Callback)+ ");");
            }
            v.AppendLine("</script>");

            // RegisterStartupScript ignores later registrations with the same type and key, so
            // calls from the other instances add nothing.
            Page.ClientScript.RegisterStartupScript(typeof(Menulayer), "menulayer_init", v.ToString());
        }
    }
}
