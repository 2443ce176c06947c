/*
 * Provides an editor control that uploads, links or deletes a single attachment, whose numeric ID
 * is kept as text in a hidden field in the template. AttachChildControls finds the template's
 * child controls by ID and hooks up the server-side delete. ValueControl finds the hidden field
 * the first time it is needed, and ValueID and Value read and write it as an int. OnPreRender
 * shows a link to the current attachment and hides delete when there is no ID. It also emits
 * script that builds a SWFUpload instance posting to a.ashx. Its success callback writes the new
 * ID into the hidden field, so the next postback reads it.
 */
using System;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Passport;
using Meta.Data;
using Meta.Contents;
using Meta.Controls;

namespace Meta.Web.UI
{
    /// <summary>
    /// 附件编辑控件
    /// </summary>
    public class AttachmentControl : BaseTemplateControl, IValue
    {
        public AttachmentControl()
        {
            // Template whose controls AttachChildControls later looks up by ID.
            this.FileUrl = UIUtils.ResolveControlUrl("attctl.ascx");
        }

        #region 初始化控件

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!Page.IsPostBack)
            {
                // Set only on the first request, so the timestamp stays fixed across postbacks of
                // the same page.
                ViewState["SessionID"] = DateTime.Now.ToFileTime().ToString();
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        protected override void AttachChildControls()
        {
            // Each lookup uses `as`, so a template missing one of these IDs leaves that field
            // null, and the Style.Add, Click hookup or OnPreRender use then throws.
            fileName = FindControl("fileName") as Label;
            spanButtonPlaceholder = FindControl("spanButtonPlaceholder") as Label;
            divFileProgressContainer = FindControl("divFileProgressContainer") as Panel;
            // The progress panel starts hidden; its client ID is handed to the upload script as
            // upload_target.
            divFileProgressContainer.Style.Add("display", "none");
            divFileProgressContainer.Style.Add("border", "2px solid #c0c0c0");
            divFileProgressContainer.Style.Add("background", "#fff");
            del = FindControl("del") as Button;
            url = FindControl("url") as Button;
            // Only delete has a server handler; url is wired purely on the client in OnPreRender.
            del.Click += new EventHandler(del_Click);
        }

        private void del_Click(object sender, EventArgs e)
        {
            // Only a positive ID is looked up in the store. The ID is reset to -1 in every case,
            // so OnPreRender hides the delete button afterwards.
            if (this.ValueID > 0)
            {
                var att = Meta.Contents.Attachments.GetAttachment(ValueID);
                if (att != null)
                    Attachments.AttAccess(att, ActionType.Delete);
            }
            ValueID = -1;
        }
        #endregion

        #region IEditor 成员

        private Button del;
        private Button url;
        private Panel divFileProgressContainer;
        private Label spanButtonPlaceholder;

        private Label fileName;
        private HiddenField valueid;

        public HiddenField ValueControl
        {
            get
            {
                // Looked up once and cached, so ValueID works even before AttachChildControls has
                // run.
                if (valueid == null)
                {
                    valueid = FindControl("valueid") as HiddenField;
                }
                return valueid;
            }
        }

        public int ValueID
        {
            get
            {
                // The ID round-trips as text in the hidden field, so a value written there by
                // client script is what this returns on the next postback.
                return TypeParse.ToInt(ValueControl.Value);
            }
            set
            {
                ValueControl.Value = value.ToString();
            }
        }

        public string FileTypes
        {
            get
            {
                // Falls back to the default list when never set. The comma-separated list is
                // turned into SWFUpload's pattern in OnPreRender.
                var v = ViewState["FileTypes"];
                if (v != null) return (string)v;
                return "rar,zip,pdf,chm";
            }
            set
            {
                ViewState["FileTypes"] = value;
            }
        }

        private string[] VideoFileTypes = new string[] { 
            "rm","rmvb","mpeg1","mpeg1","mpeg2","mpeg3","mpeg4",
            "mov","mtv","dat","wmv","avi","3gp","amv","dmv"};

        #endregion


        /// <summary>
        /// Renders the outer element as a table; OnPreRender adds its cellpadding and cellspacing.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Table; }
        }

        private void Register()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.js") + "\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/handlers.js") + "\"></script>");
            // Registered under a fixed type and key, so several instances on one page emit the
            // script tags only once.
            Page.ClientScript.RegisterClientScriptBlock(typeof(string), "reg_upload_script", sb.ToString());
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Attributes.Add("cellpadding", "0");
            this.Attributes.Add("cellspacing", "0");
            // A non-positive ID means no attachment, so only the upload path is offered.
            if (ValueID > 0)
            {
                var att = Attachments.GetAttachment(ValueID);
                if (att != null)
                {
                    // The file name is HTML-encoded because it is placed inside markup; the ID is
                    // an int and needs no encoding.
                    fileName.Text = "<a href='a.ashx?d=" + ValueID + "'>" + HttpUtility.HtmlEncode(att.FileName) + "</a>";
                    fileName.ToolTip = att.FullName;
                }
            }
            else
                del.Visible = false;
            Register();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<script type=\"text/javascript\">");
            // Names are suffixed with the control ID, so ID "att1" gives swfuatt1 and
            // fileuploadSuccessatt1 and instances do not collide. This requires the ID to use only
            // characters valid in a JavaScript identifier.
            sb.AppendLine("     var swfu" + ID + ";");
            sb.AppendLine("     on(window,'onload',function () {");
            sb.AppendLine("     swfu" + ID + " = new SWFUpload({");
            sb.AppendLine("     upload_url: \"" + Urls.ResolveUrl("~/a.ashx") + "\",");
            sb.AppendLine("     post_params : {");
            // The session ID is always posted. attid is added only when an attachment already
            // exists, so the handler receives the current ID.
            string ps = "          \"ASPSESSID\":\"" + Page.Session.SessionID + "\"";
            if (ValueID > 0)
                ps += ",\"attid\":\"" + ValueID + "\"";
            sb.AppendLine(ps);
            sb.AppendLine("      },");
            // 2097152 bytes is 2 MB.
            sb.AppendLine("      file_size_limit:\"2097152 B\",");
            // For example, "rar,zip" becomes "*.rar;*.zip".
            sb.AppendLine("      file_types:\"*." + FileTypes.Replace(",", ";*.") + "\",");
            sb.AppendLine("      file_types_description : \"Image Files\",");
            sb.AppendLine("      file_upload_limit:\"0\",");
            sb.AppendLine("      swfupload_preload_handler : preLoad,");
            sb.AppendLine("      swfupload_load_failed_handler : loadFailed,");
            sb.AppendLine("      file_queue_error_handler : fileQueueError,");
            sb.AppendLine("      file_dialog_complete_handler : fileDialogComplete,");
            sb.AppendLine("      upload_progress_handler : uploadProgress,");
            sb.AppendLine("      upload_error_handler : uploadError,");
            sb.AppendLine("      upload_success_handler : uploadSuccess,");
            sb.AppendLine("      upload_complete_handler : uploadComplete,");
            sb.AppendLine("      button_image_url : \"" + Urls.ResolveUrl("~/[adminpath]/images/XPButton.png") + "\",");
            sb.AppendLine("      button_placeholder_id : \"" + spanButtonPlaceholder.ClientID + "\",");
            sb.AppendLine("      button_width: 69,");
            sb.AppendLine("      button_height: 22,");
            sb.AppendLine("      button_text : '<span>上传</span>',");
            sb.AppendLine("      button_text_top_padding: 1,");
            sb.AppendLine("      button_text_left_padding: 22,");
            sb.AppendLine("      flash_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.swf") + "\",");
            sb.AppendLine("      flash9_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload_FP9.swf") + "\",");
            sb.AppendLine("      custom_settings : {");
            sb.AppendLine("        upload_target : \"" + divFileProgressContainer.ClientID + "\",");
            // Refers to the per-instance function emitted just below in the same block.
            sb.AppendLine("        upload_callback : fileuploadSuccess" + ID);
            sb.AppendLine("      },");
            sb.AppendLine("      debug: false");
            sb.AppendLine("    });");
            sb.AppendLine("  })");

            sb.AppendLine("function fileuploadSuccess" + ID + "(id){");
            sb.AppendLine("  document.getElementById('" + ValueControl.ClientID + "').value=id;");
            // Later uploads from the same page send the newly returned ID as attid.
            sb.AppendLine("  swfu" + ID + ".addPostParam('attid',id);");
            sb.AppendLine("  document.getElementById('" + fileName.ClientID + "').innerHTML='<a href=\"a.ashx?d='+id+'\" target=\"_blank\">'+id+'</a>'");
            sb.AppendLine("}");
            sb.AppendLine("</script>");
            // The key includes the ID, so each instance registers its own setup script.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "initscript" + this.ID, sb.ToString());
            // The popup gets this instance's callback name and current ID; "return false" stops
            // the button from posting back.
            url.OnClientClick = "javascript:top.showPopWin('" + Urls.ResolveUrl("/[adminpath]/utility/attach.aspx") + "?call=fileuploadSuccess" + this.ID + "&att=" + ValueID + "',400,200,null);return false;";
        }

        public void SetParam(object o)
        {
            UrlParams p = new UrlParams(o.ToString());
            // The object's string form is parsed as URL-style parameters, and only FileTypes is
            // read from it.
            FileTypes = p["FileTypes"];
        }

        #region IValue 成员

        public object Value
        {
            get
            {
                return this.ValueID;
            }
            set
            {
                // Conversion goes through TypeParse.ToInt, so whatever is assigned ends up stored
                // as integer text in the hidden field.
                ValueID = TypeParse.ToInt(value);
            }
        }

        #endregion
    }
}
