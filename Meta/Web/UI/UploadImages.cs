/*
 * Manages an ordered set of image attachments whose ids are kept as a comma-separated list in a
 * hidden field. It renders a toolbar with upload and link buttons, a thumbnail block per image
 * with a caption box and delete and move links, and then the hidden field. Every client action
 * calls imagesPost, which sends an ASP.NET callback; RaiseCallbackEvent rebuilds the list from the
 * posted ids and applies the action, and GetCallbackResult returns the ids and markup that
 * imagesGet writes back. Finished uploads take the same path as an add.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Meta.Contents;
using Meta.Controls;
using Meta.Data;

namespace Meta.Web.UI
{
    public class UploadImages : WebControl, ICallbackEventHandler, IValue, INamingContainer
    {
        /// <summary>
        /// Created lazily by ValueControl; RenderEndTag reads this field directly and relies on
        /// OnPreRender and RenderContents having created it first.
        /// </summary>
        private HiddenField valueIds;

        /// <summary>
        /// OnPreRender fills [iid] with the control ID so each instance gets its own function
        /// names, [v] and [id] with the client ids of the hidden field and the div, and
        /// [DoCallback] with the framework's callback call. The request carries p (action), i
        /// (attachment id), d (the encoded caption) and v (the current id list); the reply is split
        /// on ##### into ids and markup.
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

        [Category("Appearance"), DefaultValue(""), PersistenceMode(PersistenceMode.Attribute)]
        public int ImageWidth
        {
            get
            {
                object o = ViewState["ImageWidth"];
                if (o != null)
                    return (int)o;
                return 120;
            }
            set {
                ViewState["ImageWidth"] = value;
            }
        }

        [Category("Appearance"), DefaultValue(""), PersistenceMode(PersistenceMode.Attribute)]
        public int ImageHeight
        {
            get
            {
                object o = ViewState["ImageHeight"];
                if (o != null)
                    return (int)o;
                return 120;
            }
            set {
                ViewState["ImageHeight"] = value;
            }
        }

        public string UploadfilesPath
        {
            get
            {
                object o = ViewState["UploadfilesPath"];
                if (o != null)
                    return (string)o;
                return "";
            }
            set {
                ViewState["UploadfilesPath"] = value;
            }
        }

        /// <summary>
        /// Joined with semicolons for the upload filter, giving *.jpg;*.jpeg;*.jpe;*.gif;*.png.
        /// </summary>
        string[] ImageFileTypes = new string[] { "*.jpg", "*.jpeg", "*.jpe", "*.gif", "*.png" };


        /// <summary>
        /// Adds the hidden field with ID ids on first access, so its client id and posted value
        /// stay the same across requests.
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
        /// Entries that are not positive integers are dropped, e.g. 3,x,,0,5 keeps 3 and 5; when
        /// none remain an empty list is returned without a lookup. idstr must not be null.
        /// </summary>
        public List<Attachment> ToImages(string idstr)
        {
            List<Attachment> atts = null;
            string[] arr = idstr.Split(',');
            List<int> ids = new List<int>();
            foreach (string s in arr)
            {
                int n = TypeParse.ToInt(s, -1);
                if (n > 0)
                    ids.Add(n);
            }
            if (ids.Count > 0)
            {
                atts = Attachments.GetAttachments(ids.ToArray());
            }
            else
            {
                atts = new List<Attachment>();
            }
            return atts;
        }

        /// <summary>
        /// Linear search by id; returns null when imgs holds no attachment with that id.
        /// </summary>
        public Attachment GetImage(int id, List<Attachment> imgs)
        {
            foreach (Attachment att in imgs)
            {
                if (id == att.Id)
                    return att;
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

        /// <summary>
        /// The base attributes, including the id that imagesGet targets, are written first; the
        /// style then clears floats and takes nearly full width.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute("clear", "both");
            writer.AddStyleAttribute("width", "98%");
        }

        /// <summary>
        /// The toolbar is written before the div's begin tag, so it lies outside the element whose
        /// contents each callback replaces and survives every update. The link button opens the
        /// attach popup and passes this instance's fileuploadSuccess function name as call.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div><table width='100%' cellpadding='0' cellspacing='0' border='0'>");
            sb.AppendLine("  <tr>");
            sb.AppendLine("      <td width='70px'><span id=\"spanButtonPlaceholder" + this.ID + "\"></span></td>");
            sb.AppendLine("      <td width='70px'  valign='top'><input type='button' class='xpbutton' value='链接' style='height:22px' onclick=\"+top.showPopWin('" + Urls.ResolveUrl("/[adminpath]/utility/attach.aspx") + "?call=fileuploadSuccess" + this.ID + "',400,200,null);\"/></td>");
            sb.AppendLine("      <td><div id=\"divFileProgressContainer" + this.ID + "\" style='display:none;width:400px; height:50px; background:#fff; border:2px solid #c0c0c0;'></div></td>");
            sb.AppendLine("  </tr>");
            sb.AppendLine("</table></div>");
            writer.Write(sb.ToString());
            base.RenderBeginTag(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(HtmlText(ToImages(ValueIds)));
        }

        /// <summary>
        /// The hidden field goes after the div closes for the same reason: replacing the div's
        /// contents must not remove the id list.
        /// </summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            valueIds.RenderControl(writer);
        }

        /// <summary>
        /// Each block is ImageWidth + 2 pixels wide to fit the thumbnail and its 1px border on both
        /// sides, e.g. 122px for the default 120. The caption box id is c plus the attachment id;
        /// editing it posts u with the new text, and the links post d, p and n with the same id.
        /// Captions are HTML-encoded.
        /// </summary>
        private string HtmlText(List<Attachment> imgs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Attachment img in imgs)
            {
                sb.AppendLine("<div style='width:" + (ImageWidth + 2) + "px;margin:4px;float:left;'>");
                sb.AppendLine("<table width='100%' cellpadding='0' cellspacing='0' border='0'>");
                sb.AppendLine("    <tr><td><img src='t.ashx?src=" + img.FullName + "&s=2&w=" + ImageWidth + "&h=" + ImageHeight + "' style='border:1px solid #eee'/></td></tr>");
                sb.AppendLine("    <tr><td style='height:50px'><textarea id='c" + img.Id + "' style='width:" + ImageWidth + "px;height:50px;border:0;background:#F2F9FC;overflow: auto' onchange='imagesPost" + this.ID + "(\"u\"," + img.Id + ",document.getElementById(\"c" + img.Id + "\").value)'>" + System.Web.HttpUtility.HtmlEncode(img.Description) + "</textarea></td></tr>");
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

        /// <summary>
        /// A fixed type and key mean the shared upload scripts are registered once per page however
        /// many instances there are.
        /// </summary>
        private void Register()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.js") + "\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/handlers.js") + "\"></script>");
            Page.ClientScript.RegisterClientScriptBlock(typeof(string), "reg_upload_script", sb.ToString());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Keyed by type name plus ID, so each instance with a distinct ID gets its own
            // imagesPost and imagesGet; flag is the request string the template builds, and
            // imagesGet receives the reply.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), this.GetType().FullName + this.ID))
            {
                //状态变更脚本 postback发送参数，返回的结果在javascript方法imagesGet中处理
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName + this.ID, script.Replace("[v]", ValueControl.ClientID).Replace("[id]", this.ClientID).Replace("[iid]", this.ID).Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "imagesGet" + this.ID, null)));
            }
            Register();
            //上传初始化脚本
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\">");
            sb.AppendLine("      var swfu" + this.ID + ";");
            sb.AppendLine("      on(window,'onload',function () {");
            sb.AppendLine("      swfu" + this.ID + " = new SWFUpload({");
            sb.AppendLine("      upload_url: \"" + Urls.ResolveUrl("~/a.ashx") + "\",");
            sb.AppendLine("      post_params : { \"ASPSESSID\":\"" + this.Page.Session.SessionID + "\"},");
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
            // Names this instance's fileuploadSuccess function, defined below, so a finished
            // upload becomes an add callback.
            sb.AppendLine("        upload_callback : fileuploadSuccess" + this.ID);
            sb.AppendLine("      },");
            sb.AppendLine("      debug: false");
            sb.AppendLine("    });");
            sb.AppendLine("  })");
            //上传成功回调
            sb.AppendLine("function fileuploadSuccess" + this.ID + "(id){");
            // Sends action a with the new id and an empty caption, so d arrives as an empty
            // string.
            sb.AppendLine("   imagesPost" + this.ID + "('a',id,'');");            
            sb.AppendLine("}");
            sb.AppendLine("</script>");
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "initscript" + this.ID, sb.ToString());
        }

        /// <summary>
        /// Joins ids in list order, e.g. attachments 4 and 7 give 4,7; an empty list gives an empty
        /// string.
        /// </summary>
        private string ToIds(List<Attachment> imgs)
        {
            string[] arr = new string[imgs.Count];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = imgs[i].Id.ToString();
            return string.Join(",", arr);
        }

        /// <summary>
        /// Working list for one callback: RaiseCallbackEvent builds and edits it from the posted
        /// ids, then GetCallbackResult, which the framework calls afterwards, renders it.
        /// </summary>
        List<Attachment> callAtts;

        /// <summary>
        /// Swaps the attachment with its neighbour; factor -1 moves it left, 1 right. For ids
        /// 4,7,9, Swap(7,-1) gives 7,4,9. An unknown id leaves att null, and a move past either
        /// end, such as Swap(4,-1), is ignored.
        /// </summary>
        void Swap(int id, int factor)
        {
            Attachment att = null;
            int index = 0;
            for (index = 0; index < callAtts.Count; index++)
            {
                if (callAtts[index].Id == id)
                {
                    att = callAtts[index];
                    break;
                }
            }
            int newIndex = index + factor;
            if (att != null && newIndex > -1 && newIndex < callAtts.Count)
            {
                callAtts[index] = callAtts[newIndex];
                callAtts[newIndex] = att;
            }
        }

        /// <summary>
        /// Reply is the id list, #####, then the markup, e.g. 4,7#####&lt;div...; imagesGet splits
        /// on the marker.
        /// </summary>
        public string GetCallbackResult()
        {
            return ToIds(callAtts) + "#####" + HtmlText(callAtts);
        }

        /// <summary>
        /// The argument must contain p, i, d and v. The list is always rebuilt from v, so the ids
        /// the browser holds decide membership and order.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            System.Collections.Hashtable ht = ToArray(eventArgument);
            string p = ht["p"].ToString();
            int i = TypeParse.ToInt(ht["i"], -1);
            string d = ht["d"].ToString();
            string v = ht["v"].ToString();
            callAtts = ToImages(v);
            // a appends the attachment by id; u saves a new caption and d deletes the stored
            // attachment and drops it from the list, both needing i to be in the current list; p
            // and n move it left or right.
            if (p == "a")
            {//add
                Attachment a = Attachments.GetAttachment(i);
                callAtts.Add(a);
            }
            else if (p == "u")
            {//update
                Attachment att = GetImage(i, callAtts);
                att.Description = d;
                Attachments.AttAccess(att, ActionType.Update);
            }
            else if (p == "d")
            {//remove
                Attachment att = GetImage(i, callAtts);
                Attachments.AttAccess(att, ActionType.Delete);
                callAtts.Remove(att);
            }
            else if (p == "p")
            {
                Swap(i, -1);
            }
            else if (p == "n")
            {
                Swap(i, 1);
            }
        }

        public bool Watermark
        {
            get
            {
                object o = this.ViewState["Watermark"];
                if (o != null)
                    return (bool)o;
                return false;
            }
            set {
                this.ViewState["Watermark"] = value;
            }
        }

        /// <summary>
        /// Splits a query-style string on &amp; and = and URL-decodes values; a part without = is
        /// skipped, while d= is kept as an empty string. Text after a second = is dropped, and each
        /// key may appear only once because Hashtable.Add rejects duplicates.
        /// </summary>
        private System.Collections.Hashtable ToArray(string data)
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            string[] arr = data.Split('&');
            foreach (string s in arr)
            {
                string[] pair = s.Split('=');
                if (pair.Length > 1)
                {
                    ht.Add(pair[0], System.Web.HttpUtility.UrlDecode(pair[1]));
                }
            }
            return ht;
        }

        /// <summary>
        /// The setter ignores null or empty values and only fills an empty id list, so ids already
        /// posted in the hidden field are not overwritten.
        /// </summary>
        public object Value
        {
            get
            {
                return ValueIds;
            }
            set
            {
                if (value != null && value.ToString() != "" && string.IsNullOrEmpty(ValueIds))
                    ValueIds = value.ToString();
            }
        }

        public Control GetControl()
        {
            return this;
        }

        /// <summary>
        /// A missing or unparseable width falls back to 80 and height to 120, unlike the property
        /// defaults of 120 for both.
        /// </summary>
        public void SetParam(object o)
        {
            UrlParams p = new UrlParams(o.ToString());
            ImageWidth = TypeParse.ToInt(p["ImageWidth"], 80);
            ImageHeight = TypeParse.ToInt(p["ImageHeight"], 120);
        }
    }
}
