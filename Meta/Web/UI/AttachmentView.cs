/*
 * Renders an image-attachment picker as a table built from the attview.ascx template: a thumbnail
 * of the current attachment, a delete button, a browse button and a Flash-based SWFUpload button.
 * The current attachment ID lives in the template's hidden field valueid. ValueID, Value and the
 * client-side callback all read and write that same field. AttachChildControls must run before
 * OnPreRender, because OnPreRender uses the fields it sets. On pre-render the control emits the
 * uploader setup script and a per-instance callback that writes a newly uploaded ID back into the
 * hidden field and refreshes the thumbnail.
 */
using System;
using System.Text;
using Meta.Contents;
using System.Web.UI.WebControls;
using Meta.Controls;
using System.Web.UI;
using Meta.Data;
using System.Web.UI.HtmlControls;

namespace Meta.Web.UI
{
    /// <summary>
    /// Implements IValue so generic editors can pass settings through SetParam and read or write
    /// the attachment ID as an object through Value.
    /// </summary>
    public class AttachmentView : BaseTemplateControl, IValue
    {
        /// <summary>
        /// Makes the control's own outer element a table; OnPreRender later adds zero cellpadding
        /// and cellspacing attributes to it.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Table;
            }
        }

        private Image view;
        private Button del;
        private Button url;
        private Label spanButtonPlaceholder;
        private Panel divFileProgressContainer;
        private HiddenField valueid;
        /// <summary>
        /// Joined with semicolons into the uploader's file_types setting, giving
        /// "*.jpg;*.jpeg;*.jpe;*.gif;*.png".
        /// </summary>
        private string[] ImageFileTypes = new string[] { "*.jpg", "*.jpeg", "*.jpe", "*.gif", "*.png" };

        public AttachmentView()
        {
            // Points the template control at attview.ascx, resolved relative to the control; that
            // template supplies the child controls looked up by ID in AttachChildControls.
            FileUrl = UIUtils.ResolveControlUrl("attview.ascx");
        }

        protected override void AttachChildControls()
        {
            // The template must contain controls with these IDs and types. Each lookup uses an
            // as-cast, so a missing or differently typed control leaves the field null and the
            // style and size lines below throw.
            del = this.FindControl("del") as Button;
            url = this.FindControl("url") as Button;
            view = this.FindControl("view") as Image;
            spanButtonPlaceholder = FindControl("spanButtonPlaceholder") as Label;
            divFileProgressContainer = FindControl("divFileProgressContainer") as Panel;

            // The progress panel starts hidden; its client ID is later handed to the client-side
            // handlers as upload_target.
            divFileProgressContainer.Style.Add("display", "none");
            divFileProgressContainer.Style.Add("border", "2px solid #c0c0c0");
            divFileProgressContainer.Style.Add("background", "#fff");

            // Copies the ViewState-backed size onto the image, which is 60 by 60 unless set. The
            // server thumbnail URL and the client callback both read this size, so they agree.
            view.Width = ViewWidth;
            view.Height = ViewHeight;

            // Wiring Click here lets a postback from del reach del_Click.
            del.Click += new EventHandler(del_Click);
        }

        /// <summary>
        /// Deletes the stored attachment only when ValueID is positive and the record is found. It
        /// then always writes -1, so a missing record still clears the value, and OnPreRender shows
        /// the placeholder image and hides del.
        /// </summary>
        void del_Click(object sender, EventArgs e)
        {
            if (ValueID > 0)
            {
                Attachment att = Attachments.GetAttachment(ValueID);
                if (att != null)
                    Attachments.AttAccess(att, ActionType.Delete);
            }
            ValueID = -1;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            // Set only on the first request. On postbacks ViewState brings the same time-based
            // string (from DateTime.ToFileTime) back, so it stays fixed for the page's lifetime.
            if (!Page.IsPostBack)
            {
                this.ViewState["SessionID"] = System.DateTime.Now.ToFileTime().ToString();
            }
        }

        /// <summary>
        /// Falls back to 60 pixels when nothing is stored in ViewState; ViewHeight uses the same
        /// default.
        /// </summary>
        public int ViewWidth
        {
            get
            {
                object ec = ViewState["ViewWidth"];
                if (ec != null)
                    return (int)ec;
                else
                    return 60;

            }
            set
            {
                ViewState["ViewWidth"] = value;
            }
        }


        public int ViewHeight
        {
            get
            {
                object ec = ViewState["ViewHeight"];
                if (ec != null)
                    return (int)ec;
                else
                    return 60;

            }
            set
            {
                ViewState["ViewHeight"] = value;
            }
        }

        /// <summary>
        /// Looks up the valueid hidden field on first access and caches it in the valueid field for
        /// later calls.
        /// </summary>
        public HiddenField ValueControl
        {
            get
            {
                if (valueid == null)
                {
                    valueid = FindControl("valueid") as HiddenField;
                }
                return valueid;
            }
        }

        /// <summary>
        /// 获取当前附件的ID
        /// </summary>
        public int ValueID
        {
            get
            {
                // Parses the hidden field's text with TypeParse.ToInt. Throughout this control, a
                // non-positive result, such as the -1 written by del_Click, means there is no
                // attachment.
                return TypeParse.ToInt(ValueControl.Value);
            }
            set
            {
                // Written as text into the hidden field, so the ID travels with the posted form
                // and is read back on the next postback.
                ValueControl.Value = value.ToString();
            }
        }
        

        /// <summary>
        /// 允许的附件类型
        /// </summary>
        public string FileTypes
        {
            get
            {
                // Returns an empty string when unset; SetParam assigns it from the FileTypes entry
                // of its parameter string.
                object ec = ViewState["FileTypes"];
                if (ec != null)
                    return (string)ec;
                else
                    return "";

            }
            set
            {
                ViewState["FileTypes"] = value;
            }
        }

        /// <summary>
        /// 添加水印
        /// </summary>
        public bool Watermark
        {
            get
            {
                // Defaults to false. When true, OnPreRender adds wm=1 to the upload post
                // parameters.
                object ec = ViewState["Watermark"];
                if (ec != null)
                    return (bool)ec;
                else
                    return false;

            }
            set
            {
                ViewState["Watermark"] = value;
            }
        }

        private void Register()
        {
            StringBuilder registerStr = new StringBuilder();
            registerStr.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.js") + "\"></script>");
            registerStr.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/handlers.js") + "\"></script>");
            // Registered under the fixed key reg_upload_script with typeof(string), so several
            // instances on one page emit the shared script tags only once.
            Page.ClientScript.RegisterClientScriptBlock(typeof(string), "reg_upload_script", registerStr.ToString());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Added on every pre-render to the outer table tag produced by TagKey.
            Attributes.Add("cellpadding", "0");
            Attributes.Add("cellspacing", "0");
            
            // For an existing record, the thumbnail comes from t.ashx with the attachment's
            // FullName and the Unit text of the image size, such as w=60px&h=60px for the default.
            // If the record is not found, the image keeps its template URL and del stays visible.
            if (ValueID > 0)
            {
                Attachment att = Attachments.GetAttachment(ValueID);
                if (att != null)
                {
                    view.ImageUrl = "t.ashx?src=" + att.FullName + "&w=" + view.Width + "&h=" + view.Height + "&s=2";
                    view.ToolTip = att.FileName;
                }
            }
            else
            {
                // Without an attachment, the embedded nopic.gif resource is shown and del is
                // hidden, since there is nothing to delete.
                view.ImageUrl = ResourceLoader.GetWebResourceUrl(typeof(PageHelper), "Meta.Resources.nopic.gif");
                del.Visible = false;
            }

            Register();

            StringBuilder initScript = new StringBuilder();
            initScript.AppendLine("<script type=\"text/javascript\">");
            // The swfu variable and the fileuploadSuccess function take the control's ID as a
            // suffix, so several uploaders on one page get distinct globals. This requires IDs
            // that are unique and valid inside JavaScript identifiers.
            initScript.AppendLine("     var swfu" + ID + ";");
            // The uploader is constructed only after window load, once the placeholder element it
            // replaces exists in the page.
            initScript.AppendLine("      on(window,'onload',function () {");
            initScript.AppendLine("     swfu" + ID + " = new SWFUpload({");
            initScript.AppendLine("     upload_url: \"" + Urls.ResolveUrl("~/a.ashx") + "\",");
            initScript.AppendLine("     post_params : {");
            // Sends the server session ID as ASPSESSID. It adds attid when an attachment exists
            // and wm=1 when Watermark is on; for example, ID 7 with a watermark appends
            // ,"attid":"7","wm":"1".
            string post_params = "          \"ASPSESSID\":\"" + Page.Session.SessionID + "\"";
            if (ValueID > 0)
                post_params += ",\"attid\":\"" + ValueID + "\"";

            if (Watermark)
                post_params += ",\"wm\":\"1\"";

            initScript.AppendLine(post_params);

            initScript.AppendLine("      },");           
            initScript.AppendLine("      file_size_limit:\"2097152\",");
            initScript.AppendLine("      file_types:\""+string.Join(";",ImageFileTypes)+"\",");
            initScript.AppendLine("      file_types_description : \"Image Files\",");
            initScript.AppendLine("      file_upload_limit:\"0\",");
            // These handler names must exist as global functions by the time the onload handler
            // runs.
            initScript.AppendLine("      swfupload_preload_handler : preLoad,");
            initScript.AppendLine("      swfupload_load_failed_handler : loadFailed,");
            initScript.AppendLine("      file_queue_error_handler : fileQueueError,");
            initScript.AppendLine("      file_dialog_complete_handler : fileDialogComplete,");
            initScript.AppendLine("      upload_progress_handler : uploadProgress,");
            initScript.AppendLine("      upload_error_handler : uploadError,");
            initScript.AppendLine("      upload_success_handler : uploadSuccess,");
            initScript.AppendLine("      upload_complete_handler : uploadComplete,");
            initScript.AppendLine("      button_image_url : \"" + Urls.ResolveUrl("~/[adminpath]/images/XPButton.png") + "\",");
            initScript.AppendLine("      button_placeholder_id : \"" + spanButtonPlaceholder.ClientID + "\",");
            initScript.AppendLine("      button_width: 69,");
            initScript.AppendLine("      button_height: 22,");
            initScript.AppendLine("      button_text : '<span>上传</span>',");
            initScript.AppendLine("      button_text_top_padding: 1,");
            initScript.AppendLine("      button_text_left_padding: 22,");
            initScript.AppendLine("      flash_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.swf") + "\",");
            initScript.AppendLine("      flash9_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload_FP9.swf") + "\",");
            initScript.AppendLine("      custom_settings : {");
            // custom_settings passes the hidden progress panel's client ID and this instance's
            // callback to the client-side handlers.
            initScript.AppendLine("        upload_target : \"" + divFileProgressContainer.ClientID + "\",");
            initScript.AppendLine("        upload_callback : fileuploadSuccess" + ID);            
            initScript.AppendLine("      },");            
            initScript.AppendLine("      debug: false");
            initScript.AppendLine("    });"); 
            initScript.AppendLine("  })");
            
            // Handles a new attachment ID in three steps. It stores the ID in the hidden field so
            // the next postback's ValueID sees it. It updates the attid post parameter so later
            // uploads send this ID. It points the thumbnail at a.ashx with the current width and
            // height.
            initScript.AppendLine("function fileuploadSuccess" + ID + "(id){");
            initScript.AppendLine("  document.getElementById('" + ValueControl.ClientID + "').value=id;");
            initScript.AppendLine("  swfu" + ID + ".addPostParam('attid',id);");
            initScript.AppendLine("  document.getElementById('" + view.ClientID + "').src='a.ashx?a='+id+'&s=2&w=" + view.Width + "&h=" + view.Height + "'");
            initScript.AppendLine("}");

            initScript.AppendLine("</script>");
            // Keyed by GetType() plus the control ID, so each instance registers its own block
            // once.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "initscript" + ID, initScript.ToString());

            // Opens attach.aspx in a popup through top.showPopWin, passing this instance's
            // callback name and the current ValueID; return false keeps the button from posting
            // back.
            url.OnClientClick = "javascript:top.showPopWin('" + Urls.ResolveUrl("/[adminpath]/utility/attach.aspx") + "?call=fileuploadSuccess" + ID + "&att=" + ValueID + "',400,200,null);return false;";
        }

        #region IValue Members

        /// <summary>
        /// Parses o's string form as UrlParams, so o must not be null. It sets FileTypes directly
        /// and Watermark through TypeParse.ToBoolean, with true as the second argument.
        /// </summary>
        public void SetParam(object o)
        {
            UrlParams ups = new UrlParams(o.ToString());
            FileTypes= ups["FileTypes"];
            Watermark = TypeParse.ToBoolean(ups["Watermark"],true);
        }

        /// <summary>
        /// Exposes the attachment ID as a boxed int; the setter converts any object with
        /// TypeParse.ToInt and writes the result to the hidden field.
        /// </summary>
        public object Value
        {
            get
            {
                return ValueID;
            }
            set
            {
                ValueID = TypeParse.ToInt(value);   
            }
        }

        #endregion
    }



}
