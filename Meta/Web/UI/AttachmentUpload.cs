/*
 * Admin form control that manages a list of attachments whose ids are kept in a hidden field as a
 * comma-separated string. It renders an upload button and a link button, then a table with a
 * description box and delete, up and down links for each attachment. Every client action posts p
 * (the action), i (the id), d (the description) and v (the current id list) through an ASP.NET
 * client callback. RaiseCallbackEvent rebuilds the list from v and applies the action.
 * GetCallbackResult then returns the new id list and the table HTML joined by #####, which
 * imagesGet writes back into the hidden field and the control's div.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class AttachmentUpload : WebControl, ICallbackEventHandler, IValue, INamingContainer
    {
        /// <summary>
        /// Created lazily by ValueControl and added to Controls there; RenderEndTag uses this field
        /// directly, relying on RenderContents having already created it through ValueIds.
        /// </summary>
        private HiddenField valueIds = null;
        /// <summary>
        /// Working list for one callback: RaiseCallbackEvent fills it and GetCallbackResult reads
        /// it, since ASP.NET calls the two in that order within the same request.
        /// </summary>
        private List<Attachment> callAtts;

        #region Property

        /// <summary>
        /// Defaults to "*" when unset and replaces [types] as the uploader's file_types.
        /// </summary>
        public string FileTypes
        {
            get
            {
                object o = ViewState["FileTypes"];
                if (o != null)
                    return (string)o;

                return "*";
            }
            set { ViewState["FileTypes"] = value; }
        }

        [DefaultValue("")]
        [Category("Appearance")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string UploadfilesPath
        {
            get
            {
                object o = ViewState["UploadfilesPath"];
                if (o != null)
                    return (string)o;

                return "";
            }
            set { ViewState["UploadfilesPath"] = value; }
        }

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
            get { return ValueControl.Value; }
            set { ValueControl.Value = value; }
        }

        #endregion


        #region Public method

        /// <summary>
        /// Non-numeric, zero and negative ids are dropped, so "3,x,-1,7" -&gt; [3,7]. If none
        /// remain, including for an empty string, an empty list is returned without querying
        /// Attachments.
        /// </summary>
        public List<Attachment> ToImages(string idstr)
        {
            List<Attachment> list = null;
            string[] ids = idstr.Split(',');
            List<int> validIds = new List<int>();
            int n;
            foreach (string s in ids)
            {
                n = TypeParse.ToInt(s, -1);
                if (n > 0)
                    validIds.Add(n);
            }
            if (validIds.Count > 0)
            {
                list = Attachments.GetAttachments(validIds.ToArray());
            }
            else
            {
                list = new List<Attachment>();
            }
            return list;
        }

        public Attachment GetImage(int id, List<Attachment> imgs)
        {
            foreach (Attachment item in imgs)
            {
                if (id == item.Id)
                    return item;
            }
            return null;
        }

        #endregion

        #region Private method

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
            writer.AddStyleAttribute("width", "400px");
        }

        /// <summary>
        /// The toolbar is written before the outer div. spanButtonPlaceholder{ID} is where
        /// SWFUpload places its button, the link button opens the attach dialog with
        /// call=fileuploadSuccess{ID}, and divFileProgressContainer{ID} shows progress. These ids
        /// use ID rather than ClientID, so two instances on one page need different IDs.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div><table width='100%' cellpadding='0' cellspacing='0' border='0'>");
            sb.AppendLine("  <tr>");
            sb.AppendLine("      <td width='70px'><span id=\"spanButtonPlaceholder" + this.ID + "\"></span></td>");
            sb.AppendLine("      <td width='70px' valign='top'><input type='button' class='xpbutton' value='链接' style='height:22px' onclick=\"top.showPopWin('" + Urls.ResolveUrl("/[adminpath]/utility/attach.aspx") + "?call=fileuploadSuccess" + this.ID + "',400,200,null);\"/></td>");
            sb.AppendLine("      <td><div id=\"divFileProgressContainer" + this.ID + "\" style='display:none;width:400px; height:50px; background:#fff; border:2px solid #c0c0c0;'></div></td>");
            sb.AppendLine("  </tr>");
            sb.AppendLine("</table></div>");

            writer.Write(sb.ToString());

            base.RenderBeginTag(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The table is rebuilt from the hidden field's ids on every render, so it follows the
            // last posted id list.
            writer.Write(HtmlText(ToImages(ValueIds)));
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            valueIds.RenderControl(writer);
        }

        /// <summary>
        /// Each row sends one action letter to imagesPost{ID}: u when the description changes, d to
        /// delete, p to move up and n to move down, each with the attachment id and the current
        /// text of box c{id}.
        /// </summary>
        private string HtmlText(List<Attachment> imgs)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<table style='width:500px' cellpadding='0' cellspacing='0' border='0'>");
            foreach (Attachment item in imgs)
            {
                sb.AppendLine("  <tr>");
                sb.AppendLine("    <td style='width:120px'><a href='a.ashx?d=" + item.Id + "'>" + Encode(item.FileName) + "</a></td>");
                sb.AppendLine("    <td style='width:260px'><input id='c" + item.Id + "' style='width:260px;' value='" + Encode(item.Description) + "' onchange='imagesPost" + this.ID + "(\"u\"," + item.Id + ",document.getElementById(\"c" + item.Id + "\").value)'/></td>");
                sb.AppendLine("    <td style='height:26px;text-align:center'>");
                sb.AppendLine("      <a href='javascript:imagesPost" + this.ID + "(\"d\"," + item.Id + ",document.getElementById(\"c" + item.Id + "\").value)'>删除</a>&nbsp;&nbsp;");
                sb.AppendLine("      <a href='javascript:imagesPost" + this.ID + "(\"p\"," + item.Id + ",document.getElementById(\"c" + item.Id + "\").value)'>∧</a>&nbsp;&nbsp;");
                sb.AppendLine("      <a href='javascript:imagesPost" + this.ID + "(\"n\"," + item.Id + ",document.getElementById(\"c" + item.Id + "\").value)'>∨</a>");
                sb.AppendLine("    </td>");
                sb.AppendLine("  </tr>");
            }
            sb.AppendLine("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// Apostrophes are encoded as well because the values go into single-quoted attributes;
        /// null or empty text is returned unchanged.
        /// </summary>
        private static string Encode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return HttpUtility.HtmlEncode(text).Replace("'", "&#39;");
        }

        private void Register()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.js") + "\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/handlers.js") + "\"></script>");

            Page.ClientScript.RegisterClientScriptBlock(typeof(string), "reg_upload_script", sb.ToString());
        }

        /// <summary>
        /// Placeholders: [iid] becomes ID, [v] the hidden field's ClientID, [id] this control's
        /// ClientID, and [DoCallback] the callback call that sends flag and passes the result to
        /// imagesGet{ID}, which splits it on ##### into the id list and the table HTML.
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

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Keyed by ClientID, so each instance registers its own pair of functions once.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), GetType().FullName + this.ClientID))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + this.ClientID, script.Replace("[v]", ValueControl.ClientID).Replace("[iid]", ID).Replace("[id]", this.ClientID).Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "imagesGet" + this.ID, null)));
            }

            // The swfupload and handlers scripts are registered under one fixed key, so several
            // instances include them only once.
            Register();
            // Uploads go to a.ashx with the session id posted as ASPSESSID and a 2097152-byte size
            // limit. fileuploadSuccess{ID} is given as upload_callback and is also named in the
            // attach dialog URL; it posts action a with the new attachment id.
            string js = @"<script type=""text/javascript"">
      var swfu[id];
      on(window,'onload',function () {
      swfu[id] = new SWFUpload({
      upload_url: """ + Urls.ResolveUrl("~/a.ashx") + @""",
      post_params : { ""ASPSESSID"":""[sessionid]""},
      file_size_limit:""2097152"",
      file_types:""[types]"",
      file_types_description : ""Files"",
      file_upload_limit:""0"",
      swfupload_preload_handler : preLoad,
      swfupload_load_failed_handler : loadFailed,
      file_queue_error_handler : fileQueueError,
      file_dialog_complete_handler : fileDialogComplete,
      upload_progress_handler : uploadProgress,
      upload_error_handler : uploadError,
      upload_success_handler : uploadSuccess,
      upload_complete_handler : uploadComplete,
      button_image_url : """ + Urls.ResolveUrl("~/[adminpath]/images/XPButton.png") + @""",
      button_placeholder_id : ""spanButtonPlaceholder[id]"",
      button_width: 70,
      button_height: 22,
      button_text : '<span>上传</span>',
      button_text_top_padding: 1,
      button_text_left_padding: 22,
      flash_url : """ + Urls.ResolveUrl("~/[adminpath]/data/swfupload.swf") + @""",
      flash9_url : """ + Urls.ResolveUrl("~/[adminpath]/data/swfupload_FP9.swf") + @""",
      custom_settings : {
        upload_target : ""divFileProgressContainer[id]"",
        upload_callback : fileuploadSuccess[id]
      },
      debug: false
    });
  })
function fileuploadSuccess[id](id){
   imagesPost[id]('a',id,'');
}
</script>
";
            js = js.Replace("[id]", this.ID).Replace("[sessionid]", Page.Session.SessionID).Replace("[types]", FileTypes);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "initscript" + this.ID, js);
        }

        private string ToIds(List<Attachment> imgs)
        {
            string[] ss = new string[imgs.Count];
            for (int i = 0; i < ss.Length; i++)
                ss[i] = imgs[i].Id.ToString();
            return String.Join(",", ss);
        }

        /// <summary>
        /// Swaps the attachment with the item factor places away. Nothing moves when the id is
        /// absent (i ends at Count) or the target is out of range, as when the first item moves up
        /// (j = -1). Example: ids [3,7,9] with Swap(9,-1) -&gt; [3,9,7].
        /// </summary>
        private void Swap(int id, int factor)
        {
            Attachment source = null;
            int i = 0;
            for (i = 0; i < callAtts.Count; i++)
            {
                if (callAtts[i].Id == id)
                {
                    source = callAtts[i];
                    break;
                }
            }
            int j = i + factor;
            if (source != null && j > -1 && j < callAtts.Count)
            {
                callAtts[i] = callAtts[j];
                callAtts[j] = source;
            }
        }

        #endregion
        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            // Format is "ids#####html", the split that imagesGet expects.
            return ToIds(callAtts) + "#####" + HtmlText(callAtts);
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Keys p, i, d and v must all be present; a missing key makes ToString throw.
            Hashtable h = ToArray(eventArgument);
            string a = h["p"].ToString();
            int i = TypeParse.ToInt(h["i"], -1);
            string d = h["d"].ToString();
            string v = h["v"].ToString();
            // The list is rebuilt from the client's v on every call, so the order held on the
            // client decides the result; only u and d write to storage.
            callAtts = ToImages(v);

            if (a == "a")
            {
                Attachment img = Attachments.GetAttachment(i);
                callAtts.Add(img);
            }
            else if (a == "u")
            {
                Attachment img = GetImage(i, callAtts);
                img.Description = d;
                Attachments.AttAccess(img, ActionType.Update);
            }
            else if (a == "d")
            {
                Attachment img = GetImage(i, callAtts);
                Attachments.AttAccess(img, ActionType.Delete);
                callAtts.Remove(img);

            }
            else if (a == "p")
            {
                Swap(i, -1);
            }
            else if (a == "n")
            {
                Swap(i, 1);
            }
        }

        /// <summary>
        /// 转换为数组
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Hashtable ToArray(string data)
        {
            // Splits on & and then on =, and URL-decodes only the value: "p=u&i=5&d=a%20b" -> p=u,
            // i=5, d="a b". Pairs without = are skipped and text after a second = is dropped. A
            // repeated key makes Hashtable.Add throw; d stays intact because imagesPost encodes it
            // with encodeURIComponent.
            Hashtable ht = new Hashtable();
            string[] ss = data.Split('&');
            if (ss.Length > 0)
            {
                foreach (string s in ss)
                {
                    string[] nv = s.Split('=');
                    if (nv.Length > 1)
                        ht.Add(nv[0], HttpUtility.UrlDecode(nv[1]));
                }
            }
            return ht;
        }

        #endregion

        #region IValue 成员

        public object Value
        {
            get
            {
                return ValueIds;
            }
            set
            {
                // Null or empty input is ignored, and an id list that is already in the hidden
                // field is never overwritten.
                if (value != null && value.ToString() != "" && string.IsNullOrEmpty(ValueIds))
                    ValueIds = value.ToString();
            }
        }

        #endregion

        #region IValue 成员

        public Control GetControl()
        {
            return this;
        }

        public void SetParam(object o)
        {
            // The text form of o is parsed by UrlParams, and its FileTypes entry replaces the
            // allowed upload types.
            UrlParams p = new UrlParams(o.ToString());
            FileTypes = p["FileTypes"];
        }

        #endregion
    }
}
