/*
 * Stores a string per session under SettingId and replays it to a client-side function on each
 * render. During PreRender a click on the named control is wired to an ASP.NET client callback. A
 * startup script then calls the Callback function with the stored value. When the callback
 * arrives, RaiseCallbackEvent saves its argument into the session table and GetCallbackResult
 * echoes it back to Callback.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    [ToolboxData("<{0}:ViewSettings runat=server></{0}:ViewSettings>")]
    [ToolboxBitmap(typeof(ViewSettings), "Resource.Control.bmp")]
    public class ViewSettings : Literal, ICallbackEventHandler
    {
        /// <summary>
        /// Holds the last callback argument between RaiseCallbackEvent and GetCallbackResult of the
        /// same request.
        /// </summary>
        private string info = "";

        [Category("Appearance"), Bindable(true), DefaultValue(false)]
        public string Callback
        {
            get
            {
                if (ViewState["Callback"] != null)
                    return (string)ViewState["Callback"];

                return "";
            }
            set
            {
                ViewState["Callback"] = value;
            }
        }

        [Category("Appearance"), Bindable(true), DefaultValue(false)]
        public string SettingId
        {
            get
            {
                if (ViewState["SettingId"] != null)
                    return (string)ViewState["SettingId"];

                return "";
            }
            set
            {
                ViewState["SettingId"] = value;
            }
        }

        [Category("Appearance"), Bindable(true), DefaultValue(false)]
        public string Control
        {
            get
            {
                if (ViewState["Control"] != null)
                    return (string)ViewState["Control"];

                return "";
            }
            set
            {
                ViewState["Control"] = value;
            }
        }

        /// <summary>
        /// There is one table per session, shared by every ViewSettings instance on every page, so
        /// two controls with the same SettingId read and write the same entry.
        /// </summary>
        private Hashtable Settings
        {
            get
            {
                if (Page.Session["__ViewSettings"] == null)
                {
                    Page.Session["__ViewSettings"] = new Hashtable();
                }
                return Page.Session["__ViewSettings"] as Hashtable;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Nothing is wired or emitted unless Control names a target.
            if (!string.IsNullOrEmpty(Control))
            {
                // The search starts from the parent; if no server control matches, Control is used
                // as a client-side id in the emitted on(...) call.
                WebControl ctrl = Parent.FindControl(Control) as WebControl;
                string value = StringHelper.ToString(this.Settings[this.SettingId]);
                StringBuilder str = new StringBuilder();
                str.AppendLine("<script type='text/javascript'>");
                if (ctrl != null)
                {
                    // SettingId is passed as the callback argument expression, so the browser
                    // evaluates it as script and its result is what gets stored.
                    ctrl.Attributes.Add("onclick", Page.ClientScript.GetCallbackEventReference(this, this.SettingId, this.Callback, null));
                }
                else
                {
                    str.AppendLine("on('" + Control + "','click',function(){" + Page.ClientScript.GetCallbackEventReference(this, this.SettingId, this.Callback, null) + "})");
                }
                // The stored value is JavaScript-string-encoded before it is placed inside single
                // quotes.
                str.AppendLine(this.Callback + "('" + System.Web.HttpUtility.JavaScriptStringEncode(value) + "');");
                str.AppendLine("</script>");
                // The key is the UniqueID, so each instance registers its own startup script.
                Page.ClientScript.RegisterStartupScript(this.GetType(), this.UniqueID, str.ToString());
            }
        }

        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return this.info;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            this.info = eventArgument;
            this.Settings[this.SettingId] = eventArgument;
        }
        #endregion
    }
}
