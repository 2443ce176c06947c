/*
 * Image that opens the images dialog in a div popup when clicked. When ValueControl names a
 * control, that control's ClientID is added to the dialog URL as c.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Meta.Web.UI
{
    public class ImageDialog : Image
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string url = ResolveUrl(Urls.GetUrl("images"));

            if (!string.IsNullOrEmpty(ValueControl))
            {
                // The lookup goes through Parent, so the named control must sit in the same naming
                // container as this image.
                Control control = Parent.FindControl(ValueControl);
                if (control != null)
                    url += "?c=" + control.ClientID;
            }

            ImageUrl = ResourceLoader.GetWebResourceUrl(GetType(), "Meta.Web.UI.Resources.pictures.png");
            Attributes.Add("onclick", DivDialog.GetDialogScript(url, 560, 400));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The dialog script is registered at pre-render so the onclick set in OnLoad has a
            // function to call.
            DivDialog.RegistDialogScript(this.Page);
        }

        public string ValueControl
        {
            get {
                object o = ViewState["ValueControl"];
                if (o != null)
                    return (string)o;

                return ""; }
            set { ViewState["ValueControl"] = value; }
        }
    }
}
