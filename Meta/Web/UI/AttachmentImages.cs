/*
 * Renders an image-attachment editor as a div of thumbnails, each with a caption box and delete,
 * move-left and move-right links, and keeps the ordered attachment ids as a comma list in a hidden
 * field. An upload button and a link button both end in a client function that sends an 'a'
 * operation. Every edit goes through an ASP.NET client callback. RaiseCallbackEvent rebuilds the
 * list from the posted ids, applies the operation and stores it in callAtts. GetCallbackResult
 * then serialises that same list back, so the two must run in that order within one request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Data;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using Meta.Contents;
using Meta.Platform;
using System.Web.SessionState;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using System.Security.Cryptography;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class AttachmentImages : WebControl, ICallbackEventHandler, IValue, INamingContainer
    {
        /// <summary>
        /// Client template whose [v], [id], [iid] and [DoCallback] tokens are replaced in
        /// OnPreRender. imagesPost sends operation, id, caption and the current id list. imagesGet
        /// splits the reply on the marker and puts the id list and the HTML back into the page.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
 function imagesPost[iid](p,i,v){
       var flag = 'p='+p+'&i='+i+'&d='+encodeURIComponent(v)+'&v='+document.getElementById('[v]').value; 
       [DoCallback];  
 }
 function imagesGet[iid](args,context){ 
     var arr = args.split('#####');
     document.getElementById('[id]').innerHTML = arr[1];   
     document.getElementById('[v]').value=arr[0]; 
 }
</script>";
        /// <summary>
        /// Created lazily by ValueControl; always read through that property rather than directly.
        /// </summary>
        private HiddenField valueIds;
        /// <summary>
        /// Joined with ';' into the uploader's file_types filter.
        /// </summary>
        string[] ImageFileTypes = new string[] { "*.jpg", "*.jpeg", "*.jpe", "*.gif", "*.png" };
        public AttachmentImages()
        {

        }
        /// <summary>
        /// Working list for one callback, filled by RaiseCallbackEvent and read by
        /// GetCallbackResult and Swap.
        /// </summary>
        List<Attachment> callAtts ;
        /// <summary>
        /// The getter falls back to 120 when nothing is stored in ViewState; HtmlText uses it for
        /// the thumbnail request, the caption width and the cell width.
        /// </summary>
        [Category("Appearance"), PersistenceModeAttribute(PersistenceMode.Attribute), DefaultValue("")]
        public int ImageWidth
        {
            get
            {
                object c = ViewState["ImageWidth"];
                return c == null ? 120 : (int)c;
            }
            set
            {
                ViewState["ImageWidth"] = value;
            }
        }


        [Category("Appearance"), PersistenceModeAttribute(PersistenceMode.Attribute), DefaultValue("")]
        public int ImageHeight
        {
            get
            {
                object c = ViewState["ImageHeight"];
                return c == null ? 120 : (int)c;
            }
            set
            {
                ViewState["ImageHeight"] = value;
            }
        }




        public string UploadfilesPath
        {
            get
            {

                object c = ViewState["UploadfilesPath"];
                return c == null ? "" : (string)c;
            }
            set
            {
                ViewState["UploadfilesPath"] = value;
            }

        }


        /// <summary>
        /// Creates the hidden field on first access and adds it as a child, so its ClientID carries
        /// this control's naming prefix; the client script looks it up by that ClientID.
        /// </summary>
        public HiddenField ValueControl
        {
            get
            {
                if (valueIds == null)
                {
                    valueIds = new HiddenField();
                    valueIds.ID = "ids";
                    Controls.Add(valueIds);
                }
                return valueIds;
            }
        }
        public string ValueIds
        {
            get
            {

                return ValueControl.Value;
            }
            set
            {
                ValueControl.Value = value;
            }
        }
        /// <summary>
        /// Turns a comma list into attachments, dropping any entry that TypeParse.ToInt maps to
        /// zero or less, including its -1 fallback. For example, "3,,x,0,8" keeps ids 3 and 8. With
        /// no usable id it returns an empty list and does not query Attachments.
        /// </summary>
        public List<Attachment> ToImages(string idstr)
        {
            List<Attachment> imgs = null;
            string[] arr = idstr.Split(',');
            List<int> ids = new List<int>();
            foreach (var s in arr)
            {
                int j = TypeParse.ToInt(s, -1);
                if (j > 0)
                {
                    ids.Add(j);
                }
            }
            if (ids.Count > 0)
            {
                imgs = Attachments.GetAttachments(ids.ToArray());
            }
            else
            {
                imgs = new List<Attachment>();
            }
            return imgs;
        }

        /// <summary>
        /// Linear search by Id, returning null when the id is not in the list.
        /// </summary>
        public Attachment GetImage(int id, List<Attachment> imgs)
        {
            foreach (var img in imgs)
            {
                if (id == img.Id)
                {
                    return img;
                }
            }
            return null;
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }


        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute("clear", "both");
            writer.AddStyleAttribute("width", "98%");
        }
        /// <summary>
        /// Writes the upload placeholder span, link button and progress container before the
        /// control's own div opens. The element ids carry the control ID so several instances can
        /// share one page.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div><table width='100%' cellpadding='0' cellspacing='0' border='0'>");
            sb.AppendLine("  <tr>");
            sb.AppendLine("      <td width='70px'><span id=\"spanButtonPlaceholder" + ID + "\"></span></td>");
            sb.AppendLine("      <td width='70px' valign='top'><input type='button' class='xpbutton' value='链接' style='height:22px' onclick=\"+top.showPopWin('" + Urls.ResolveUrl("/[adminpath]/utility/attach.aspx") + "?call=fileuploadSuccess" + this.ID + "',400,200,null);\"/></td>");
            sb.AppendLine("      <td><div id=\"divFileProgressContainer" + ID + "\" style='display:none;width:400px; height:50px; background:#fff; border:2px solid #c0c0c0;'></div></td>");
            sb.AppendLine("  </tr>");
            sb.AppendLine("</table></div>");
            writer.Write(sb.ToString());
            base.RenderBeginTag(writer);
        }

        /// <summary>
        /// Reading ValueIds here also creates the hidden field, which RenderEndTag later renders
        /// directly.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(HtmlText(ToImages(ValueIds)));



        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {


            base.RenderEndTag(writer);
            valueIds.RenderControl(writer);

        }
        /// <summary>
        /// One floating cell per image. The cell is ImageWidth + 2 pixels wide to fit the image's
        /// 1px border on each side, so width 120 gives 122px. Each textarea has id 'c' plus the
        /// attachment id, and every link sends that textarea's text along with its operation
        /// letter.
        /// </summary>
        private string HtmlText(List<Attachment> imgs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var img in imgs)
            {
                sb.AppendLine("<div style='width:" + (ImageWidth + 2) + "px;margin:4px;float:left;'>");
                sb.AppendLine("<table width='100%' cellpadding='0' cellspacing='0' border='0'>");
                sb.AppendLine("    <tr><td><img src='t.ashx?src="+ HttpUtility.HtmlAttributeEncode(img.FullName) + "&s=2&w=" + ImageWidth + "&h=" + ImageHeight + "' style='border:1px solid #eee'/></td></tr>");
                sb.AppendLine("    <tr><td style='height:50px'><textarea id='c" + img.Id + "' style='width:" + ImageWidth + "px;height:50px;border:0;background:#F2F9FC;overflow: auto' onchange='imagesPost" + this.ID + "(\"u\"," + img.Id + ",document.getElementById(\"c" + img.Id + "\").value)'>" + HttpUtility.HtmlEncode(img.Description) + "</textarea></td></tr>");
                sb.AppendLine("    <tr><td style='height:26px;text-align:center'>");
                sb.AppendLine("      <a href='javascript:imagesPost" + this.ID + "(\"d\"," + img.Id + ",document.getElementById(\"c" + img.Id + "\").value)'>删除</a>&nbsp;&nbsp;");
                sb.AppendLine("      <a href='javascript:imagesPost" + this.ID + "(\"p\"," + img.Id + ",document.getElementById(\"c" + img.Id + "\").value)'>&lt;&lt;</a>&nbsp;&nbsp;");
                sb.AppendLine("      <a href='javascript:imagesPost" + this.ID + "(\"n\"," + img.Id + ",document.getElementById(\"c" + img.Id + "\").value)'>&gt;&gt;</a>");
                sb.AppendLine("    </td></tr>");
                sb.AppendLine("</table>");
                sb.AppendLine("</div>");
            }
            return sb.ToString();
        }
        public bool Watermark
        {
            get
            {

                object o = ViewState["Watermark"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["Watermark"] = value;
            }
        }

        /// <summary>
        /// Registered under one fixed key, so the shared uploader scripts appear once per page
        /// however many instances exist.
        /// </summary>
        void Register()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.js") + "\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/handlers.js") + "\"></script>");
            Page.ClientScript.RegisterClientScriptBlock(typeof(string), "reg_upload_script", sb.ToString());
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The key includes the control ID, so each instance registers its own
            // imagesPost/imagesGet pair with its own replaced tokens.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), GetType().FullName + this.ID))
            {
                // GetCallbackEventReference builds the client call that sends the flag variable
                // and routes the reply to imagesGet for this control.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + this.ID, script.Replace("[v]", ValueControl.ClientID).Replace("[id]", this.ClientID).Replace("[iid]", this.ID).Replace("[DoCallback]",
                    Page.ClientScript.GetCallbackEventReference(this, "flag", "imagesGet" + this.ID, null)));
            }

            Register();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\">");
            sb.AppendLine("      var swfu" + this.ID + ";");
            sb.AppendLine("      on(window,'onload',function () {");
            sb.AppendLine("      swfu" + this.ID + " = new SWFUpload({");
            sb.AppendLine("      upload_url: \"" + Urls.ResolveUrl("~/a.ashx") + "\",");
            // The current session ID is sent as a post parameter with each upload.
            sb.AppendLine("      post_params : { \"ASPSESSID\":\"" + Page.Session.SessionID + "\"},");
            sb.AppendLine("      file_size_limit:\"2097152\",");
            sb.AppendLine("      file_types:\"" + string.Join(";", ImageFileTypes) + "\",");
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
            sb.AppendLine("      button_placeholder_id : \"spanButtonPlaceholder" + this.ID + "\",");
            sb.AppendLine("      button_width: 70,");
            sb.AppendLine("      button_height: 22,");
            sb.AppendLine("      button_text : '<span>上传</span>',");
            sb.AppendLine("      button_text_top_padding: 1,");
            sb.AppendLine("      button_text_left_padding: 22,");
            sb.AppendLine("      flash_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.swf") + "\",");
            sb.AppendLine("      flash9_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload_FP9.swf") + "\",");
            sb.AppendLine("      custom_settings : {");
            sb.AppendLine("        upload_target : \"divFileProgressContainer" + this.ID + "\",");

            sb.AppendLine("        upload_callback : fileuploadSuccess" + this.ID);
     
            sb.AppendLine("      },");
            sb.AppendLine("      debug: false");
            sb.AppendLine("    });");
            sb.AppendLine("  })");
            // After an upload or a pick from the popup, this function receives the new attachment
            // id and sends it as an 'a' operation with an empty caption.
            sb.AppendLine("function fileuploadSuccess" + this.ID + "(id){");
            sb.AppendLine("   imagesPost" + this.ID + "('a',id,'');");
            sb.AppendLine("}");
            sb.AppendLine("</script>");
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "initscript" + this.ID, sb.ToString());
        }
        /// <summary>
        /// Produces the comma list in list order, which becomes the hidden field's new value. For
        /// example, ids 7, 5 and 9 become "7,5,9".
        /// </summary>
        private string ToIds(List<Attachment> imgs)
        {

            string[] ids = new string[imgs.Count];
            for (int i = 0; i < ids.Length; i++)
            {

                ids[i] = imgs[i].Id.ToString();

            }
            return string.Join(",", ids);
        }
        /// <summary>
        /// Moves an attachment one place left (factor -1) or right (factor 1) in callAtts. With ids
        /// [5,7,9], Swap(7,-1) finds index 1 and swaps it with index 0, giving [7,5,9]. Swap(5,-1)
        /// gets swapIndex -1 and leaves the list unchanged. An unknown id leaves att null, so
        /// nothing moves.
        /// </summary>
        void Swap(int id, int factor)
        {
            Attachment att = null;
            int index = 0;
            for (index = 0; index < callAtts.Count; index++)
            {
                Attachment old = callAtts[index];
                if (old.Id == id)
                {
                    att = old;
                    break;
                }
            }
            int swapIndex = index + factor;
            if (att != null && swapIndex > -1 && swapIndex < callAtts.Count)
            {

                callAtts[index] = callAtts[swapIndex];
                callAtts[swapIndex] = att;


            }
        }
        /// <summary>
        /// The '#####' marker matches the split in imagesGet: ids come first, HTML second.
        /// </summary>
        public string GetCallbackResult()
        {
            return ToIds(callAtts) +"#####"+ HtmlText(callAtts);
        }
        /// <summary>
        /// The posted 'v' list is the client's current state, so ordering and adds act on that and
        /// are not saved here. Only 'u' and 'd' call Attachments.AttAccess. Unknown operation
        /// letters leave the rebuilt list as it was.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable arg = ToArray(eventArgument);
            string op = arg["p"].ToString();
            int id = TypeParse.ToInt(arg["i"], -1);
            string desc = arg["d"].ToString();
            string valueIds = arg["v"].ToString();
            callAtts = ToImages(valueIds);
            if (op == "a")
            {
                // The new attachment is appended at the end, so it shows last.
                Attachment att = Attachments.GetAttachment(id);
             
                callAtts.Add(att);
            }
            else if (op == "u")
            {
                Attachment att = GetImage(id, callAtts);
                att.Description = desc;
                Attachments.AttAccess(att, ActionType.Update);
            }
            else if (op == "d")
            {
                Attachment att = GetImage(id, callAtts);
                Attachments.AttAccess(att, ActionType.Delete);
                // Removed from the list after the delete call, so the returned ids and HTML no
                // longer contain it.
                callAtts.Remove(att);
            }
            else if (op == "p")
            {
                Swap(id, -1);
            }
            else if (op == "n")
            {
                Swap(id, 1);
            }

        }
        /// <summary>
        /// Splits the flag on '&amp;' and '=' and URL-decodes each value. Pairs without '=' are
        /// skipped, and only the text before a second '=' is kept. Hashtable.Add throws if a key
        /// appears twice.
        /// </summary>
        private Hashtable ToArray(string data)
        {
            Hashtable arr = new Hashtable();
            foreach (string kv in data.Split('&'))
            {
                string[] ds = kv.Split('=');
                if (ds.Length > 1)
                {
                    arr.Add(ds[0], HttpUtility.UrlDecode(ds[1]));
                }
            }
            return arr;
        }


        #region IValue 成员

        /// <summary>
        /// The setter only fills an empty id list and ignores null or empty input, so it never
        /// overwrites ids that are already set.
        /// </summary>
        public object Value
        {
            get
            {
                return this.ValueIds;
            }
            set
            {
                if (value != null && value.ToString() != "")
                {
                    if (string.IsNullOrEmpty(this.ValueIds))
                    {
                        this.ValueIds = value.ToString();
                    }
                }
            }
        }

        public Control GetControl()
        {
            return this;
        }

        #endregion

        #region IValue 成员


        /// <summary>
        /// Reads ImageWidth and ImageHeight from a UrlParams string. When a value cannot be read,
        /// the defaults here are 80 and 120, not the getters' 120 and 120.
        /// </summary>
        public void SetParam(object o)
        {
            UrlParams param = new UrlParams(o.ToString());
            ImageWidth = TypeParse.ToInt(param["ImageWidth"], 80);
            ImageHeight = TypeParse.ToInt(param["ImageHeight"], 120);

        }

        #endregion
    }

}
