/*
 * Writes straight to the current HttpResponse. It can send a whole message or error page, an alert
 * script, a file attachment, or save a resized image to disk. The page and download methods clear
 * the buffered output and call Response.End, so code after them in the same request does not run.
 * Alert scripts go to the Page's startup scripts when a Page can be found, and are otherwise
 * written into the response where it stands.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Meta
{
    /// <summary>
    /// 页面输出: 提示页、脚本提示框、文件下载与缩略图
    /// </summary>
    public static class PageHelper
    {
        private static HttpResponse Response
        {
            get { return HttpContext.Current.Response; }
        }

        /// <summary>
        /// Escapes text for use inside a single-quoted JavaScript string. Null becomes "".
        /// </summary>
        private static string Js(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text ?? "");
        }

        /// <summary>
        /// 输出一个提示页并结束请求, url 不为空时给出转向链接
        /// </summary>
        public static void WriterMessagePage(string title, string message, string url, int width, int height)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/><title>").Append(HttpUtility.HtmlEncode(title)).Append("</title></head><body>");
            sb.AppendFormat("<div class=\"message\" style=\"width:{0}px;min-height:{1}px;margin:60px auto;border:1px solid #ccc;padding:10px\">", width, height);
            // The title is HTML-encoded but the message is added as-is, so callers may pass
            // markup. RedirectErrorPage encodes its text before calling.
            sb.Append("<h3>").Append(HttpUtility.HtmlEncode(title)).Append("</h3><p>").Append(message).Append("</p>");
            if (!string.IsNullOrEmpty(url))
                sb.Append("<p><a href=\"").Append(HttpUtility.HtmlAttributeEncode(url)).Append("\">").Append(ResourceLoader.GetString("Return")).Append("</a></p>");
            sb.Append("</div></body></html>");
            // Clearing first makes this page the only body sent, dropping any output buffered
            // earlier.
            Response.Clear();
            Response.ContentType = "text/html";
            Response.ContentEncoding = Encoding.UTF8;
            Response.Write(sb.ToString());
            Response.End();
        }

        public static void RedirectMessagePage(string title, string message)
        {
            RedirectMessagePage(title, message, "");
        }

        public static void RedirectMessagePage(string title, string message, string url)
        {
            // The default box is 400 by 120 pixels.
            WriterMessagePage(title, message, url, 400, 120);
        }

        public static void RedirectErrorPage(string message)
        {
            RedirectErrorPage(message, "");
        }

        public static void RedirectErrorPage(string message, string url)
        {
            WriterMessagePage(ResourceLoader.GetString("Error"), HttpUtility.HtmlEncode(message), url, 400, 120);
        }

        public static void RedirectErrorPage(Exception ex)
        {
            // Uses an MException's message, looking at the exception itself and then one level of
            // InnerException. Otherwise it shows ex.ToString(), which includes type and stack.
            MException mex = ex as MException ?? ex.InnerException as MException;
            RedirectErrorPage(mex != null ? mex.Message : ex.ToString());
        }

        private static void Alert(Control owner, string message, string then)
        {
            // The page is taken from owner itself, then owner's Page, then the current handler.
            Page page = owner as Page ?? (owner != null ? owner.Page : null) ?? HttpContext.Current.Handler as Page;
            string script = "alert('" + Js(message) + "');" + then;
            if (page != null)
                page.ClientScript.RegisterStartupScript(typeof(PageHelper), Guid.NewGuid().ToString(), script, true);
            else
                Response.Write("<script type=\"text/javascript\">" + script + "</script>");
        }

        public static void ShowMessageBox(string message)
        {
            Alert(null, message, "");
        }

        public static void ShowMessageBox(Control owner, string message)
        {
            Alert(owner, message, "");
        }

        public static void ShowMessageBox(Control owner, string title, string message)
        {
            // The title and message go into one alert, separated by a line break.
            Alert(owner, title + "\n" + message, "");
        }

        public static void ShowDialog(string message, Control owner)
        {
            Alert(owner, message, "");
        }

        /// <summary>
        /// 提示后转到 url, url 为空时留在本页
        /// </summary>
        public static void ShowDialog(string message, string url)
        {
            // The URL is escaped for the JavaScript string so quotes in it do not end the literal.
            Alert(null, message, string.IsNullOrEmpty(url) ? "" : "location.href='" + Js(url) + "';");
        }

        /// <summary>
        /// 提示后按 back 返回上一页
        /// </summary>
        public static void ShowDialog(string message, bool back)
        {
            Alert(null, message, back ? "history.back();" : "");
        }

        public static void GoHistory()
        {
            Response.Clear();
            Response.Write("<script type=\"text/javascript\">history.back();</script>");
            Response.End();
        }

        /// <summary>
        /// 把文本作为附件下载
        /// </summary>
        public static void Export(string fileName, string content)
        {
            // The text is UTF-8 encoded and copied out in 1 KB chunks.
            Download(new MemoryStream(Encoding.UTF8.GetBytes(content ?? "")), 1024, fileName);
        }

        /// <summary>
        /// 把流作为附件下载
        /// </summary>
        public static void Download(Stream stream, int bufferSize, string fileName)
        {
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlPathEncode(fileName));
            // Rewinding requires a seekable stream and makes sure content already written to it is
            // sent from the start.
            stream.Position = 0;
            byte[] buffer = new byte[bufferSize];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                Response.OutputStream.Write(buffer, 0, read);
            Response.End();
        }

        public static void CreateThumbnail(string source, double width, double height, ThumbnailStyle style, string thumbnail)
        {
            using (Image image = Image.FromFile(source))
            {
                // The sizes are truncated, so 120.7 becomes 120.
                CreateThumbnail(image, (int)width, (int)height, style, thumbnail);
            }
        }

        /// <summary>
        /// 生成缩略图: Proportion 按比例缩入, Fill 拉伸, Exscind 按比例裁切填满, FillBackground 按比例缩入并以白色补足
        /// </summary>
        public static void CreateThumbnail(Image image, int width, int height, ThumbnailStyle style, string thumbnail)
        {
            // For 800x600 into 200x200, Min gives 0.25, so Proportion yields a 200x150 canvas and
            // FillBackground centres 200x150 on a white 200x200 one.
            double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
            // Exscind scales by Max, 0.333, giving 267x200. It is drawn at x=-33 on a 200x200
            // canvas, so the sides are cropped.
            if (style == ThumbnailStyle.Exscind) scale = Math.Max((double)width / image.Width, (double)height / image.Height);
            int w = style == ThumbnailStyle.Fill ? width : (int)Math.Round(image.Width * scale);
            int h = style == ThumbnailStyle.Fill ? height : (int)Math.Round(image.Height * scale);
            int cw = style == ThumbnailStyle.Proportion ? w : width;
            int ch = style == ThumbnailStyle.Proportion ? h : height;
            // Math.Max keeps a zero or negative size from producing a zero-sized bitmap.
            using (Bitmap bmp = new Bitmap(Math.Max(cw, 1), Math.Max(ch, 1)))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // The white clear forms the padding bars in FillBackground.
                g.Clear(Color.White);
                g.DrawImage(image, (cw - w) / 2, (ch - h) / 2, w, h);
                // Images with no file format of their own (MemoryBmp) are saved as JPEG. Others
                // keep their source format.
                bmp.Save(thumbnail, image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp) ? System.Drawing.Imaging.ImageFormat.Jpeg : image.RawFormat);
            }
        }
    }
}
