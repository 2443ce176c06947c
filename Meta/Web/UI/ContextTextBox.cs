/*
 * A read-only text box that picks a content item through a dialog page: the box shows the item's
 * subject and a hidden field holds its Guid. CreateChildControls adds the hidden field. Render
 * writes the box, the hidden field and a select link that opens DivDialog on the dialog page with
 * the content type. OnPreRender registers the dialog script and one popback callback, which the
 * dialog calls with value and text. Value converts between the hidden field and a Guid, loading
 * the subject when set; dialog size, content type and page URL live in view state with defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class ContextTextBox : TextBox, INamingContainer, IValue
    {
        /// <summary>
        /// Holds the selected item's Guid as text; its ID is this control's ID plus "_value".
        /// </summary>
        HiddenField txtValue = new HiddenField();

        public int DlgHeight
        {
            get
            {
                object obj = this.ViewState["DlgHeight"];
                // Without a set value the dialog is 260 high and 400 wide.
                return (int)(obj == null ? 260 : obj);
            }
            set
            {
                this.ViewState["DlgHeight"] = value;
            }
        }

        public int DlgWidth
        {
            get
            {
                object obj = this.ViewState["DlgWidth"];
                return (int)(obj == null ? 400 : obj);
            }
            set
            {
                this.ViewState["DlgWidth"] = value;
            }
        }

        public string ContentType
        {
            get
            {
                object obj = this.ViewState["ContentType"];
                // Unset means "art"; an empty string set here makes Render take the type from the
                // channel's parameters.
                return (string)(obj == null ? "art" : obj);
            }
            set
            {
                this.ViewState["ContentType"] = value;
            }
        }

        public string DlgPageUrl
        {
            get
            {
                object obj = this.ViewState["DlgPageUrl"];
                return (string)(obj == null ? Locations.Fomat("~/[adminpath]/utility/selectct.aspx") : obj);
            }
            set
            {
                this.ViewState["DlgPageUrl"] = value;
            }
        }

        /// <summary>
        /// popback(v,t) puts t into the text box and v into the hidden field; [id], [id2] and
        /// [hide] are replaced in OnPreRender. Each link reassigns ctxTextBoxIds before opening the
        /// dialog, so with several boxes on a page the one whose link was clicked last receives the
        /// result.
        /// </summary>
        private string script = @"
<script type='text/javascript'> 
 var ctxTextBoxIds = ['[id]','[id2]'];
 function popback(v,t){      
     var et = document.getElementById(ctxTextBoxIds[0]); 
     var ev = document.getElementById(ctxTextBoxIds[1]);
     et.value=t;
     ev.value=v;  
     [hide]
 }
</script>";

        /// <summary>
        /// 是否在控件里自动注册对话框所有js脚本
        /// </summary>
        public bool RegistDialogScript
        {
            get
            {
                object obj = this.ViewState["RegistDialogScript"];
                // Unset counts as true.
                return (obj == null || (bool)obj);
            }
            set
            {
                this.ViewState["RegistDialogScript"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            this.txtValue.RenderControl(writer);
            writer.Write("&nbsp;&nbsp;");

            HyperLink link = new HyperLink();
            link.Text = "选择内容";
            
            string contentType = this.ContentType;

            // With no content type, the "ownertype" parameter of the channel in query "cid" is
            // used, matching the code case-insensitively. If none is found the link is rendered
            // with no target.
            if (string.IsNullOrEmpty(contentType))
            {
                int cid = MContext.GetIntFromQueryString("cid");
                List<ChannelParameter> parameters = Channels.GetParams(cid);
                foreach (ChannelParameter parameter in parameters)
                {
                    if (parameter.ParamCode.ToLower() == "ownertype")
                    {
                        contentType = parameter.ParamValue;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(contentType))
            {
                string url = this.DlgPageUrl;
                // A relative URL such as one starting with "~/" is resolved against this control
                // before the type is appended as "?t=".
                if (!StringHelper.IsAbsoluteUrl(url))
                {
                    url = this.ResolveUrl(url);
                }
                url = url + "?t=" + contentType;
                // The link first points ctxTextBoxIds at this box and its hidden field, then runs
                // the dialog script.
                link.NavigateUrl = "javascript:ctxTextBoxIds=['" + this.ClientID + "','" + this.txtValue.ClientID + "'];"
                    + DivDialog.GetDialogScript(url, this.DlgWidth, this.DlgHeight);
            }

            link.RenderControl(writer);

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.RegistDialogScript)
            {
                DivDialog.RegistDialogScript(Page);
            }

            // The script block is registered once per page under one key; each instance's link sets
            // the element ids that the callback fills.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("ContextTextBox"))
            {
                // With RegistDialogScript false the callback also calls hidePopWin(false) after
                // filling the fields.
                string hide = this.RegistDialogScript ? "" : "hidePopWin(false);" ;
                
                this.Page.ClientScript.RegisterClientScriptBlock(
                    this.GetType(),
                    "ContextTextBox",
                    this.script.Replace("[id]", this.ClientID).Replace("[id2]",this.txtValue.ClientID).Replace("[hide]",hide));
            }
        }

        protected override void CreateChildControls()
        {
            this.txtValue.ID = this.ID + "_value";
            this.Controls.Add(this.txtValue);
            // Read-only, so the text changes only through the dialog or Value.
            this.ReadOnly = true;
        }

        #region IValue 成员

        public object Value
        {
            get
            {
                try
                {
                    // An empty or non-Guid hidden value yields Guid.Empty.
                    return new Guid(this.txtValue.Value);
                }
                catch
                {
                    return Guid.Empty;
                }
            }
            set
            {
                // Null is ignored. Any other value is stored, then looked up as a content Guid; a
                // value that is no Guid or names no item leaves Text unchanged.
                if (value != null)
                {
                    this.txtValue.Value = value.ToString();
                    try
                    {
                        Meta.Contents.Content ct = Meta.Contents.Accessor.GetContent(new Guid(value.ToString()));
                        if (ct != null)
                        {
                            this.Text = ct.Subject;
                        }
                    }
                    catch
                    {
                    }

                }
            }
        }
        #endregion

        #region IValue 成员


        public void SetParam(object o)
        {
           
        }

        #endregion
    }
}
