/*
 * Modal dialog that previews an uploaded image named by the value of a sibling input control.
 * Before rendering it finds the control with InputId and reads its IValue value. If that value is
 * non-empty, the dialog points at the modal page wrapping the preview page for Path plus that
 * value. Otherwise, or on any error, the dialog hides itself.
 */
using System;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
namespace FendeVo.Controls
{
    public class ImagePreview : ModalDialog
    {
        public string Path
        {
            get
            {
                object obj = ViewState["Path"];
                if (obj != null)
                {
                    return (string)obj;
                }
                // Default folder put in front of the input value, so photo.jpg resolves from
                // ~/upload/photo.jpg.
                return "~/upload/";
            }
            set
            {
                ViewState["Path"] = value;
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            try
            {
                Control control = Parent.FindControl(base.InputId);
                IValue ivalue = control as IValue;
                if (ivalue.Value != null && ivalue.Value.ToString() != "")
                {
                    // Nested URLs: the image path is resolved and placed in the preview page URL,
                    // which is resolved in turn and placed in the modal page's src.
                    base.FormURL = "~/utility/modalpage.aspx?src=" + this.ResolveUrl("~/utility/imagepreview.aspx?src=" + this.ResolveUrl(this.Path + ivalue.Value.ToString()));
                }
                else
                {
                    this.Visible = false;
                }
            }
            catch
            {
                // A missing control, a control without IValue (leaving ivalue null), or any other
                // failure hides the dialog.
                this.Visible = false;
            }
            base.OnPreRender(e);
        }
    }
}
