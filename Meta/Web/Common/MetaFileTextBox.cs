/*
 * A text box holding a file name under FilePath that, when the name has an image extension, also
 * renders an image-preview dialog sized to the picture. OnPreRender builds that dialog into a
 * placeholder, and Render writes the placeholder right after the text box. Rendering therefore
 * needs OnPreRender to have run first.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Data;
using System.Drawing.Drawing2D;
using Meta.Web.Configuration;
using Meta;
using System.Web.UI;

namespace Meta.Web.Common
{
    public class MetaFileTextBox : System.Web.UI.WebControls.TextBox, Meta.Controls.IValue
    {
        public void SetParam(object o) { }
        private System.Web.UI.WebControls.PlaceHolder contentArea;

        public bool ImageFile(string e)
        {
            // Each extension in the list ends with a comma and the argument gets one added, so
            // ".png" matches as ".png," and ".pn" does not; the caller passes the extension
            // lower-cased.
            string imageTypes = ".jpg,.jpeg,.jpe,.gif,.png,.bmp,";

            if (imageTypes.IndexOf(e + ",") > -1)
            {
                return true;
            }

            return false;
        }

        public string FilePath
        {
            get
            {
                object obj = ViewState["FilePath"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set
            {
                ViewState["FilePath"] = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            contentArea = new System.Web.UI.WebControls.PlaceHolder();

            if (!string.IsNullOrEmpty(this.Text) && ImageFile(Path.GetExtension(this.Text.ToLower())))
            {
                // Any failure here, such as a missing or unreadable image, is swallowed and the
                // box renders with no preview.
                try
                {
                    Controls.ModalDialog md = new Meta.Web.Controls.ModalDialog();

                    md.Text = MContext.GetString("cmd_imagepreview");

                    md.InputId = this.ID;

                    // The image is opened from disk only to read its size, and the dialog is 60
                    // pixels larger on each side: a 400x300 picture gives a 460x360 dialog.
                    string imgsrc = MContext.Current.MapPath(GeneralConfig.FileUrl + this.FilePath + this.Text);

                    Bitmap bitmap = new Bitmap(imgsrc);

                    md.DialogHeight = bitmap.Height + 60;
                    md.DialogWidth = bitmap.Width + 60;

                    // The preview page gets the relative path FilePath + Text, while the size was
                    // read from that path under GeneralConfig.FileUrl.
                    md.FormURL = ResolveUrl("~/utility/imagepreview.aspx?src=" + this.FilePath + this.Text);

                    contentArea.Controls.Add(md);

                    bitmap.Dispose();
                }
                catch
                {
                }
            }

            this.Controls.Add(contentArea);
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            contentArea.RenderControl(writer);
        }

        private void del_Click(object sender, EventArgs e)
        {
            try
            {
                string localfile = MContext.Current.MapPath(this.FilePath + this.Text);
                if (System.IO.File.Exists(localfile))
                {
                    System.IO.File.Delete(localfile);
                }
            }
            catch
            {
            }
            this.Text = "";
        }

        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return this.Text;
            }
            set
            {
                // A null value clears the box.
                this.Text = value == null ? "" : value.ToString();
            }
        }

        #endregion
    }
}
