/*
 * Cropping image control. Mouse handlers write the dragged rectangle as x,y,width,height into a
 * hidden input named after the control. Because the control registers for postback data,
 * LoadPostData receives that string, validates it and crops the image file in place.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Member.Controls
{
    /// <summary>
    /// 图片裁剪: 显示 ImageUrl 的图片, 在图上拖选区域后回发, 把该区域裁下并存回原文件
    /// </summary>
    public class ImageCropper : System.Web.UI.WebControls.Image, IPostBackDataHandler
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registering ensures LoadPostData runs on postback even though the hidden input is
            // written by hand.
            this.Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.Attributes["onmousedown"] = "var r=this.getBoundingClientRect();this._x=Math.round(event.clientX-r.left);this._y=Math.round(event.clientY-r.top);return false;";
            // Min and Abs normalize a drag in any direction: dragging from (50,40) to (10,90)
            // yields "10,40,40,50".
            this.Attributes["onmouseup"] = "var r=this.getBoundingClientRect(),x=Math.round(event.clientX-r.left),y=Math.round(event.clientY-r.top);"
                + "document.getElementById('" + ClientID + "_crop').value=Math.min(x,this._x)+','+Math.min(y,this._y)+','+Math.abs(x-this._x)+','+Math.abs(y-this._y);";
            base.Render(writer);
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_crop\" name=\"" + UniqueID + "\" value=\"\" />");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] v = (postCollection[postDataKey] ?? "").Split(',');
            // Anything but exactly four parts, such as the empty value when no drag happened, is
            // ignored.
            if (v.Length != 4 || string.IsNullOrEmpty(this.ImageUrl))
                return false;
            // Unparsable parts become 0, so a bad width or height fails the size check.
            Rectangle rect = new Rectangle(TypeParse.ToInt(v[0], 0), TypeParse.ToInt(v[1], 0), TypeParse.ToInt(v[2], 0), TypeParse.ToInt(v[3], 0));
            if (rect.Width < 1 || rect.Height < 1)
                return false;
            Crop(MContext.MapPath(this.ImageUrl), rect);
            return true;
        }

        /// <summary>
        /// No change event is raised; the crop already happens in LoadPostData.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }

        /// <summary>
        /// 把图片文件裁成 rect 区域(超出图片的部分截去)
        /// </summary>
        public static void Crop(string file, Rectangle rect)
        {
            Bitmap cropped;
            ImageFormat format;
            using (Bitmap src = new Bitmap(file))
            {
                // Clips to the bitmap: on a 100x100 image, rect (80,80,50,50) becomes
                // (80,80,20,20). A rect wholly outside the image leaves the file unchanged.
                rect.Intersect(new Rectangle(0, 0, src.Width, src.Height));
                if (rect.Width < 1 || rect.Height < 1)
                    return;
                // The original format is kept, and saving happens after src, which was opened from
                // the same file, is disposed.
                format = src.RawFormat;
                cropped = src.Clone(rect, src.PixelFormat);
            }
            using (cropped)
                cropped.Save(file, format);
        }
    }
}
