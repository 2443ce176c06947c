/*
 * Extends the FreeTextBox image gallery with an admin-only gate, localized markup and watermarking
 * of uploads. OnLoad checks the current user's group against the configured admin groups before
 * the base control loads. After the base control handles an upload postback, the saved file is
 * reopened, copied into a fresh bitmap, watermarked by DoWatermark using GeneralConfig settings,
 * and written back to the same path. Render has the base control render into a buffer and then
 * swaps its English labels for localized text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Configuration;
using Meta;

using Meta.Web.Security;
using Meta.Passport;
using System.IO;
using Meta.Web.Common;
using System.Drawing;
using Meta.Contents;

namespace Meta.Web.Common
{
    public class FTBImageGallery : FreeTextBoxControls.ImageGallery
    {
        public override void RaisePostBackEvent(string eventArgument)
        {
            base.RaisePostBackEvent(eventArgument);
            // The base call has already stored the posted file, so the path is rebuilt from the
            // current folder and the posted file name in order to reopen it.
            if (eventArgument == "UploadImage")
            {
                string imagePath = Page.Server.MapPath(
                   this.CurrentImagesFolder + "/" + System.IO.Path.GetFileName(this.inputFile.PostedFile.FileName));

                System.Drawing.Image img = System.Drawing.Image.FromFile(imagePath);
                // Image.FromFile keeps the file open until the image is disposed, so the picture
                // is copied into a new bitmap and the original is disposed before saving over the
                // same path.
                Bitmap bitmap = new Bitmap(img.Width, img.Height, img.PixelFormat);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                g.DrawImage(img, 0, 0, img.Width, img.Height);
                img.Dispose();
                img = bitmap;
                DoWatermark(img);
                img.Save(imagePath); 
                img.Dispose();
                g.Dispose();

            }

        }

        /// <summary>
        /// Returns true when gId equals the Id of any enum item whose code appears in the
        /// comma-separated AdminUserGroups setting; an empty setting falls back to the single code
        /// administrators. Codes are not trimmed, and codes with no matching enum item are skipped.
        /// </summary>
        private bool InAdminGroups(int gId)
        {
            string strUserGroups= GeneralConfig.GetValue("AdminUserGroups");
            if (string.IsNullOrEmpty(strUserGroups))
            {
                strUserGroups = "administrators";
            }

            string[] groupCodes = strUserGroups.Split(',');
            List<EnumItem> items = new List<EnumItem>();
            foreach (string s in groupCodes)
            {
                EnumItem item = Enumerations.GetEnumItem(s);
                if (item !=null)
                {
                    if (gId == item.Id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        protected override void OnLoad(EventArgs e)
        {
            User user = MContext.Current.User;
            // Redirects to the error page before base.OnLoad runs when the user's group is not one
            // of the admin groups.
            if (!InAdminGroups(user.GroupId))
            {
                Messages.RedirectErrorPage("无法访问该页面!");
            }
 
            base.OnLoad(e);
 
        }
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(ChineseGallery());
        }
        /// <summary>
        /// Replacements run in order over the whole rendered string. Patterns that include
        /// surrounding markup, such as legend tags or closing option tags, limit which occurrences
        /// change, while bare words like Align or Title change every occurrence.
        /// </summary>
        private string ChineseGallery()
        {
            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter myWriter = new HtmlTextWriter(sw);
            base.Render(myWriter);
            string html = sw.ToString();
            html = html.Replace("Image Gallery", "图片库");
            html = html.Replace("There are no images:", "现在还没有图片");
            html = html.Replace("Upload File", "上传图片");
            html = html.Replace("Status</div>", "状态</div>");
            html = html.Replace("Selected Image", "选中的图片");
            html = html.Replace("Create Folder", "创建目录");
            html = html.Replace("Delete Image", "删除该图片");
            html = html.Replace("\"Upload\"", "'上传'");
            html = html.Replace("<legend>Preview", "<legend>预览图片");
            html = html.Replace("<legend>Dimensions", "<legend>设置显示尺寸");
            html = html.Replace("Original Size", "原图大小");
            html = html.Replace("Custom Size", "设置为");
            html = html.Replace("Lock image ratio", "锁定尺寸比例");
            html = html.Replace("Percentage", "百分比");
            html = html.Replace("Image Gallery", "我的像册");
            html = html.Replace("<legend>Properties", "<legend>图片属性");
            html = html.Replace("Align", "对齐");
            html = html.Replace("Border", "边框");
            html = html.Replace("VSpace", "左边距");
            html = html.Replace("HSpace", "上边距");
            html = html.Replace("Alt", "文字");
            html = html.Replace("Title", "标题");
            html = html.Replace("value=\"Insert\"", "value='插入到编辑器'");
            html = html.Replace("NotSet</option>", "未设置</option>");
            html = html.Replace("Top</option>", "顶</option>");
            html = html.Replace("Bottom</option>", "底</option>");
            html = html.Replace("Left</option>", "左</option>");
            html = html.Replace("Right</option>", "右</option>");
            html = html.Replace("Center</option>", "中</option>");
            html = html.Replace("AbsMiddle</option>", "绝对</option>");
            html = html.Replace("Delete Folder", "删除目录");
            html = html.Replace("Message", "信息");
            html = html.Replace("Navigated to", "地址:");
            return html;
        }

        /// <summary>
        /// Draws the configured watermark onto img in place, and the caller saves it afterwards. A
        /// watermarktype of -1 skips all work. A type of 1 loads an image pattern from the
        /// watermarks folder, and 0 builds a text pattern from the font name, font size and text
        /// settings.
        /// </summary>
        public void DoWatermark(System.Drawing.Image img)
        {
            int watermarkstatus = GeneralConfig.GetIntFromSettings("watermarkstatus");            
            int watermarktype = GeneralConfig.GetIntFromSettings("watermarktype");
            int watermarktransparency = GeneralConfig.GetIntFromSettings("watermarktransparency");
            string watermarktext = GeneralConfig.GetValue("watermarktext");
            string watermarkpic = GeneralConfig.GetValue("watermarkpic");
            string watermarkfontname = GeneralConfig.GetValue("watermarkfontname");
            int watermarkfontsize = GeneralConfig.GetIntFromSettings("watermarkfontsize");

            if (watermarktype == -1)
            {
                return;
            }

            Meta.Contents.Pattern pattern = null;

            if (watermarktype == 1)
            {
                pattern = new ImagePattern();
                ImagePattern ipattern = (ImagePattern)pattern;
                ipattern.Image = System.Drawing.Image.FromFile(MContext.Current.MapPath("~/watermarks/" + watermarkpic));
            }
            else if (watermarktype == 0)
            {
                pattern = new FontPattern();
                ((FontPattern)pattern).Font = new Font(watermarkfontname, watermarkfontsize);
                ((FontPattern)pattern).DrawString = watermarktext;
            }

            // Any exception while positioning or drawing is swallowed, so the caller still goes on
            // to save the image.
            try
            {
                // watermarkstatus 1 to 4 picks the signs of offsets of 10: status 1 gives Left 10
                // and Top 10, 2 negates Left, 3 negates Top, and 4 negates both. Any other status
                // leaves the pattern's offsets as they were.
                if (watermarkstatus == 1)
                {
                    pattern.Left = 10;
                    pattern.Top = 10;
                }
                else if (watermarkstatus == 2)
                {
                    pattern.Left = -10;
                    pattern.Top = 10;
                }
                else if (watermarkstatus == 3)
                {
                    pattern.Left = 10;
                    pattern.Top = -10;
                }
                else if (watermarkstatus == 4)
                {
                    pattern.Left = -10;
                    pattern.Top = -10;
                }
                Meta.Contents.Watermarker watermarker = new Watermarker();
                watermarker.Add(pattern);
                watermarker.Draw(img);
            }
            catch
            {
            }
        }


    }
}
