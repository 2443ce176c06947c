/*
 * A check box for choosing products to compare. Each click calls the client function check with
 * SortId, the box's client id and Name. Before rendering, the control registers the embedded
 * compare.js resource and writes its captions, limit and messages into a startup script. That
 * script sets page-level variables such as compareCount and compareUrl and then calls redraw.
 * Captions and messages are kept in ViewState and fall back to built-in Chinese texts.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using System.Security.Permissions;
namespace Meta.Controls
{
    [ToolboxBitmap(typeof(CompareControl), @"Resource.Control.bmp")]
    [ToolboxData("<{0}:CompareControl runat=server></{0}:CompareControl>")]
    public class CompareControl : CheckBox
    {
        public CompareControl()
            : base()
        {

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string ClearButtonCaption
        {
            get
            {
                object o = ViewState["ClearButtonCaption"];
                if (o != null)
                    return (string)o;
                else 
                    return "全部清空";
            }
            set
            {
                this.ViewState["ClearButtonCaption"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string CompareButtonCaption
        {
            get
            {
                object o = ViewState["CompareButtonCaption"];
                if (o != null)
                    return (string)o;
                else return "开始对比";
            }
            set
            {
                this.ViewState["CompareButtonCaption"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public int Max
        {
            get
            {
                // Highest number of boxes allowed, 5 when unset. It becomes compareCount and fills
                // the {0} of MessageOverrunString.
                object o = ViewState["Max"];
                if (o != null)
                    return (int)o;
                else return 5;
            }
            set
            {
                this.ViewState["Max"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string CompareUrl    
        {
            get
            {
                // Stored under the ViewState key "NavigateUrl", not under the property's own name.
                object o = ViewState["NavigateUrl"];
                if (o != null)
                    return (string)o;
                else return string.Empty;
            }
            set
            {
                this.ViewState["NavigateUrl"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string ContentPanelId
        {
            get
            {
                object o = ViewState["ContentPanelId"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["ContentPanelId"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string SortId
        {
            get
            {
                object o = ViewState["SortId"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["SortId"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string Name
        {
            get
            {
                object o = ViewState["Name"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["Name"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string MessageOverrunString
        {
            get
            {
                object o = ViewState["MessageOverrunString"];
                if (o != null)
                    return (string)o;
                else return "对不起，您只能选择{0}款同类产品比较！";
            }
            set
            {
                this.ViewState["MessageOverrunString"] = value;
            }

        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string MessageDeficientString
        {
            get
            {
                object o = ViewState["MessageDeficientString"];
                if (o != null)
                    return (string)o;
                else return "系统提示：请至少选择两款产品进行对比！";
            }
            set
            {
                this.ViewState["MessageDeficientString"] = value;
            }

        }

        /// <summary>
        /// Each bracketed name matches a key added in OnPreRender. Values land inside single
        /// quotes, except compareCount, which is written bare as the number from Max.
        /// </summary>
        string _script = @"
<script type='text/javascript'> 
<!--
compareUrl='[compareUrl]';
msg_overrun='[msg_overrun]';
msg_cannot='[msg_cannot]';
panelId='[panelId]'
compareText='[compareText]';
compareCount=[compareCount];
compareClear='[compareClear]';
redraw();
//-->
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            Meta.Formatting.TextFormatting formatting = new Meta.Formatting.TextFormatting();
            formatting.Add("panelId", ContentPanelId);
            formatting.Add("compareText", CompareButtonCaption);
            formatting.Add("compareCount", Max.ToString());
            formatting.Add("compareUrl", CompareUrl);
            formatting.Add("msg_cannot", MessageDeficientString);
            formatting.Add("msg_overrun", string.Format(MessageOverrunString, Max));
            formatting.Add("compareClear", ClearButtonCaption);
            string scripts = formatting.Format(_script);
            // The resource goes in as a script reference near the start of the form. The startup
            // script, which calls redraw at once, is placed near the end of the form.
            Page.ClientScript.RegisterClientScriptResource(typeof(CompareControl),
                           "Meta.Controls.Resources.compare.js");
            // The type and the empty key are the same for every instance, so only one copy of the
            // startup script reaches the page. It holds the settings of the first instance that
            // registers.
            Page.ClientScript.RegisterStartupScript(typeof(CompareControl), "", scripts);
            base.OnPreRender(e);
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {           
            // SortId and Name go inside single quotes as they are. For example, SortId "phones"
            // and Name "A1" give check('phones',this.id,'A1');
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, string.Format("javascript:check('{0}',this.id,'{1}');", SortId, Name));
            base.AddAttributesToRender(writer);
        }     
    }


}
