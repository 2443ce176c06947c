/*
 * Renders a div holding an image, an embed element for .swf files, or plain text, and can wrap
 * that content in a link. Each property lives in ViewState, and each getter supplies a default
 * when nothing is stored. RenderContents opens the anchor first and then queues attributes, which
 * HtmlTextWriter applies to the next tag begun, so width, height, style, src and border land on
 * the img or embed element rather than on the anchor.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;

namespace Meta.Controls
{
    [ToolboxData("<{0}:ExtendImage runat=server></{0}:ExtendImage>"), ToolboxBitmap(typeof(Meta.Controls.ExtendImage), "Resource.Control.bmp")]
    public class ExtendImage : WebControl
    {
        /// <summary>
        /// An empty value, the default, means no anchor is rendered.
        /// </summary>
        [Category("Appearance"), PersistenceMode(PersistenceMode.Attribute),
        DefaultValue("")]
        public string NavigateUrl
        {
            get
            {
                object value = ViewState["NavigateUrl"];
                if (value != null)
                    return (String)value;
                else
                    return String.Empty;
            }

            set
            {
                ViewState["NavigateUrl"] = value;
            }
        }


        [Category("Appearance"), PersistenceMode(PersistenceMode.Attribute),
        DefaultValue("")]
        public string Target
        {
            get
            {
                // Falls back to "_blank" when unset, so links open in a new window; assigning an
                // empty string suppresses the target attribute.
                object value = ViewState["Target"];
                if (value != null)
                    return (String)value;
                else
                    return "_blank";
            }

            set
            {
                ViewState["Target"] = value;
            }
        }


        /// <summary>
        /// 获取或设置控件文本。
        /// </summary>
        [Category("Appearance"), PersistenceMode(PersistenceMode.Attribute), DefaultValue("")]
        public string Text
        {
            get
            {
                // Stored under the ViewState key "Value", not "Text".
                object value = ViewState["Value"];
                if (value != null)
                {
                    return (String)value;
                }
                return "";
            }
            set
            {
                ViewState["Value"] = value;

            }
        }

        /// <summary>
        /// 获取或设置图片地址。
        /// </summary>
        [Category("Appearance"), PersistenceMode(PersistenceMode.Attribute), DefaultValue("")]
        public string ImageUrl
        {
            get
            {
                object value = ViewState["ImageUrl"];
                if (value != null)
                {
                    return (String)value;
                }
                return String.Empty;
            }
            set
            {
                ViewState["ImageUrl"] = value;

            }
        }

        /// <summary>
        /// 获取或设置图片宽度。
        /// </summary>
        [Category("Appearance"), PersistenceMode(PersistenceMode.Attribute), DefaultValue("")]
        public Unit ImageWidth
        {
            get
            {
                // Unit.Empty marks an unset width, which RenderContents checks before writing the
                // attribute.
                object value = ViewState["ImageWidth"];
                if (value != null)
                {
                    return (Unit)value;
                }
                return Unit.Empty;
            }
            set
            {
                ViewState["ImageWidth"] = value;

            }
        }

        /// <summary>
        /// 获取或设置图片高度。
        /// </summary>
        [Category("Appearance"), PersistenceMode(PersistenceMode.Attribute), DefaultValue("")]
        public Unit ImageHeight
        {
            get
            {
                object value = ViewState["ImageHeight"];
                if (value != null)
                {
                    return (Unit)value;
                }
                return Unit.Empty;
            }
            set
            {
                ViewState["ImageHeight"] = value;

            }
        }

        /// <summary>
        /// Makes the outer element a div, which WebControl.Render wraps around the output of
        /// RenderContents.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (NavigateUrl != string.Empty)
            {
                string url = NavigateUrl;
                // A value with neither a dot nor a slash goes through Urls.GetUrl first: "home"
                // does, while "~/news.aspx" is only resolved by ResolveUrl.
                if (url.IndexOf(".") < 0 && url.IndexOf("/") < 0)
                {
                    url = Urls.GetUrl(url);
                }
                url = ResolveUrl(url);
                writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
                if (Target != string.Empty)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Target, Target);
                }
                // The anchor is left open so the image or text below nests inside it; it is closed
                // at the end of the method.
                writer.RenderBeginTag(HtmlTextWriterTag.A);
            }
            // Width and height are only written when there is an image, so text content never gets
            // them.
            if (ImageUrl != string.Empty && ImageWidth != System.Web.UI.WebControls.Unit.Empty)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Width, ImageWidth.ToString());
            }

            if (ImageUrl != string.Empty && ImageHeight != System.Web.UI.WebControls.Unit.Empty)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Height, ImageHeight.ToString());
            }
            // This style is queued as well, so it is written on the image tag.
            if (ImageUrl != string.Empty)
            {
                writer.AddStyleAttribute("white-space", "nowrap");
            }
            if (ImageUrl != string.Empty)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, this.ResolveUrl(ImageUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
                // ToLower makes the test case-insensitive, so "Banner.SWF" also renders as an
                // embed.
                if (System.IO.Path.GetExtension(ImageUrl).ToLower() == ".swf")
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Embed);
                }
                else
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                }
                writer.RenderEndTag();
            }
            else
            {
                // Without an image, Text goes into the output unencoded, so any markup in it
                // reaches the page as is.
                writer.Write(Text);
            }
            // Must repeat the opening NavigateUrl test so the anchor is closed exactly when it was
            // opened.
            if (NavigateUrl != string.Empty)
            {
                writer.RenderEndTag();
            }
        }
    }
}
