/*
 * Serves a resized copy of an image from inside the site: the src path is mapped to a full path
 * and answered with 404 unless it lies under the site root and exists, then the thumbnail is
 * written to a temporary file, sent with the source file's MIME type and deleted.
 */
using System;
using System.IO;
using System.Web;

namespace Meta.Contents
{
    /// <summary>
    /// 缩略图 (t.ashx?src=图片地址&amp;w=宽&amp;h=高&amp;s=ThumbnailStyle): 站点内的图片按尺寸缩放后输出
    /// </summary>
    public class ThumbnailHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string src = context.Request["src"];
            string root = Path.GetFullPath(context.Server.MapPath("~/"));
            // Values containing :// are refused outright rather than mapped.
            string file = string.IsNullOrEmpty(src) || src.Contains("://") ? null : Path.GetFullPath(context.Server.MapPath(src));
            if (file == null || !file.StartsWith(root) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            int width = TypeParse.ToInt(context.Request["w"], 100);
            int height = TypeParse.ToInt(context.Request["h"], 100);
            ThumbnailStyle style = (ThumbnailStyle)TypeParse.ToInt(context.Request["s"], 0);
            // The finally block deletes the temporary file even when thumbnail creation or the
            // write throws.
            string thumbnail = Path.GetTempFileName();
            try
            {
                PageHelper.CreateThumbnail(file, width, height, style, thumbnail);
                context.Response.ContentType = MimeMapping.GetMimeMapping(file);
                context.Response.BinaryWrite(File.ReadAllBytes(thumbnail));
            }
            finally
            {
                File.Delete(thumbnail);
            }
        }
    }
}
