/*
 * A panel that renders with display:none, so it and its child controls stay hidden until client
 * script changes that style. It also keeps four text settings in ViewState: an owner control, a
 * client event, a callback and an argument. Each setting survives postbacks and falls back to a
 * fixed default when it has never been set.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;
using System.Security.Permissions;

namespace Meta.Controls
{
    [ToolboxData("<{0}:DropDownMenu runat=server ></{0}:DropDownMenu>")]
    [ToolboxBitmap(typeof(ContextMenu), @"Resource.Control.bmp")]
    public class ContextMenu : Panel    
    {
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // Applied on every render, so the panel starts hidden again after each postback.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]     
        public string OwnerControl 
        {
            get
            {
                // Empty string when unset, as with ClientEvent and Argument.
                object o = ViewState["OwnerControl"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["OwnerControl"] = value;
            }
        }
        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)] 
        public string ClientEvent 
        {
            get
            {
                object o = ViewState["ClientEvent"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["ClientEvent"] = value;
            }
        }
        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string Callback 
        {
            get
            {
                object o = ViewState["Callback"];
                if (o != null)
                    return (string)o;
                else return "null";
            }
            set
            {
                this.ViewState["Callback"] = value;
            }
        }
        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string Argument
        {
            get
            {
                object o = ViewState["Argument"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["Argument"] = value;
            }
        }

    }
}
