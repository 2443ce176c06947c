/*
 * Builds thumbnails for local images through PageHelper.
 */
using System.IO;

namespace Meta.Web.Controls
{
    /// <summary>
    /// 旧版的缩略图: 由站内图片 image 在 fileUrl 目录下生成 thumb_{文件名}, 返回其地址;
    /// 图片不在本站或生成失败时返回原来的 thumbnail
    /// </summary>
    public static class Thumbnail
    {
        public static string CreateThumbnail(string image, double width, double height, ThumbnailStyle style, string fileUrl, string thumbnail)
        {
            // Empty or absolute image paths, sizes under 1, a missing source file, and any
            // exception from PageHelper.CreateThumbnail all return the given thumbnail unchanged.
            if (string.IsNullOrEmpty(image) || StringHelper.IsAbsoluteUrl(image) || width < 1 || height < 1) return thumbnail;
            string source = Meta.MContext.MapPath(image);
            if (!File.Exists(source)) return thumbnail;
            // For fileUrl /files/ and source a.jpg this gives /files/thumb_a.jpg. Images with the
            // same file name map to the same thumbnail path.
            string url = fileUrl.TrimEnd('/') + "/thumb_" + Path.GetFileName(source);
            try
            {
                PageHelper.CreateThumbnail(source, width, height, style, Meta.MContext.MapPath(url));
            }
            catch (System.Exception) { return thumbnail; }
            return url;
        }
    }
}
