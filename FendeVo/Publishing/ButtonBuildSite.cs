/*
 * Renders a clickable element that starts a whole-site build through an ASP.NET client callback
 * instead of a postback. OnPreRender emits a per-control script, and its click function calls back
 * to the server. ASP.NET then calls RaiseCallbackEvent, which registers a TaskBuildSite with
 * AsyncTaskManager and stores a message in msg. GetCallbackResult hands that message back to the
 * client response function. Type, Text and Tag are kept in ViewState and shape the markup written
 * by AddAttributesToRender and RenderContents.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using Meta.Web;
using Meta;

namespace FendeVo.Publishing
{
    public class ButtonBuildSite : WebControl, ICallbackEventHandler
    {
        /// <summary>
        /// The bracketed ID and DoCallback markers match the keys filled in OnPreRender. The
        /// response function alerts the server message and blanks the element's onclick, so the
        /// same button cannot start another build until the page reloads.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
 function [ID]_callback(){     
       [DoCallback]; 
 }
function [ID]_Response(args,context){
  alert(args);
  document.getElementById('[ID]').onclick='';
}
</script>";
        /// <summary>
        /// Written by RaiseCallbackEvent and read by GetCallbackResult during the same callback
        /// request.
        /// </summary>
        private string msg = "";
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Appearance")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string Type
        {
            get
            {
                object val = this.ViewState["Type"];
                return (null == val) ? "" : (string)val;
            }
            set { this.ViewState["Type"] = value; }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string Text
        {
            get
            {
                object val = this.ViewState["Text"];
                // With no stored text the control ID is shown, so an unset button still has a
                // label.
                return (null == val) ? this.ID : (string)val;
            }
            set { this.ViewState["Text"] = value; }
        }

        [PersistenceMode(PersistenceMode.Attribute)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Appearance")]
        public HtmlTextWriterTag Tag
        {
            get
            {
                object val = this.ViewState["Tag"];
                return (null == val) ? HtmlTextWriterTag.Button : (HtmlTextWriterTag)val;
            }
            set { this.ViewState["Tag"] = value; }
        }
        protected override HtmlTextWriterTag TagKey
        {
            get { return this.Tag; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(this.Type))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, this.Type);
            }

            // Input elements have no inner content, so Text goes into the value attribute here and
            // RenderContents skips it for that tag.
            if (this.Tag == HtmlTextWriterTag.Input)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, this.Text);
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, this.ClientID + "_callback()");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(this.Text)&& this.Tag != HtmlTextWriterTag.Input)
                writer.Write(this.Text);
            base.RenderContents(writer);
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Meta.Web.Formatting formatting = new Meta.Web.Formatting();
            formatting.Add("ID", this.ClientID);
            formatting.Add("DoCallback", this.Page.ClientScript.GetCallbackEventReference(this, "",
                this.ClientID+"_Response" , null));
            // Keyed by ClientID, so two buttons on one page each register their own callback and
            // response functions.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.ClientID,
                formatting.Format(script));
        }
        public string GetCallbackResult()
        {
            return this.msg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            TaskBuildSite buildSite = new TaskBuildSite();
            AsyncTaskManager.Instance().RegistTask(buildSite, "全站生成");
            this.msg = "全站生成任务已经开始执行!";
        }
    }
}
