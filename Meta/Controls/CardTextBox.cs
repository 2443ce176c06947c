/*
 * A text box that accepts typed input but blocks pasting. TimeOut milliseconds after a key press,
 * client script disables the box. When ClientValueChanaged names a client function, it then sends
 * the box's value to the server through an ASP.NET callback. The page framework runs
 * RaiseCallbackEvent and then GetCallbackResult, and the stored result goes back to that client
 * function.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Drawing;
using System.Security.Permissions;

namespace Meta.Controls
{
    [ToolboxBitmap(typeof(LinkageList), @"Resource.Control.bmp")]
    [ToolboxData("<{0}:CardTextBox runat=server></{0}:CardTextBox>")]
    public class CardTextBox : TextBox,ICallbackEventHandler
    {
        [DefaultValue("")]
        [Category("Appearance")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public int TimeOut
        {
            get
            {
                // Falls back to 500 milliseconds when never set.
                object o = ViewState["TimeOut"];
                if (o != null)
                    return (int)o;
                else return 500;
            }
            set
            {
                this.ViewState["TimeOut"] = value;
            }
        }
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string ClientValueChanaged
        {
            get
            {
                object o = ViewState["ClientValueChanaged"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["ClientValueChanaged"] = value;
            }
        }
        /// <summary>
        /// OnPreRender replaces [DoCallback]. Inside it, e is the element found by setenable, so
        /// "e.value" sends the box's text. The disabled check lets the callback run once even when
        /// several key-press timers fire.
        /// </summary>
        string script = @"
<script type='text/javascript'> 
 function setenable(id)
 {      
     var e = document.getElementById(id);    
     if ( e.disabled == false) {
        e.disabled = true; 
       [DoCallback]
     }   
 }
</script>";
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("onkeypress", "setTimeout('setenable(\\'" + this.ClientID + "\\')'," + this.TimeOut + ")");
            writer.AddAttribute("onpaste", "return false");
        }
        string result = "";
        protected override void OnPreRender(EventArgs e)
        {            
            base.OnPreRender(e);
            string s = "";
            if (!string.IsNullOrEmpty(ClientValueChanaged))
            {
                this.AutoPostBack = true;
                s=this.Page.ClientScript.GetCallbackEventReference(
                    this, "e.value", ClientValueChanaged, null);
            }            
            // Keyed by the type's full name, so a page with several of these boxes gets one
            // setenable, built from whichever instance registers first.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), this.GetType().FullName, script.Replace("[DoCallback]", s));
        }

        protected virtual string CallbackResult(string args)
        {
            return args;
        }
        public string GetCallbackResult()
        {
            return result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                // If an override throws, result keeps its earlier value, so the client gets that
                // value or the empty string.
                result = CallbackResult(eventArgument);
            }
            catch { }
        }
    }
}
