/*
 * Rewrites <img> tags in HTML so that remote images are copied into the site's upload folder. For
 * each match, the src is resolved and downloaded with WebClient into a year-month subfolder, then
 * registered as an Attachment. The tag's src is then replaced by the attachment's address. Any
 * failure leaves that tag unchanged.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Meta.Contents;
using Meta.Data;

namespace Meta.Plugin
{
    /// <summary>
    /// 保存 html 中的图片到本地
    /// </summary>
    public static class HtmlAttachments
    {
        /// <summary>
        /// The \2 backreference requires the closing quote to match the opening quote captured by
        /// hhh.
        /// </summary>
        private static string imgRegexp = "<img(?<Attributes1>[\\s\\S]*?)src=(?<hhh>['\"\"]?)(?<picture>[^\\[^>]*?[gif|jpg|jpeg|bmp|bmp])\\2(?<Attributes2>[\\s\\S]*?)>";

        /// <summary>
        /// 远程图片下载到上传目录并登记为附件，src 换成本地地址；相对地址以前缀补全后下载，无前缀时视为本站图片。
        /// 下载失败的图片保持原样。
        /// </summary>
        public static void UploadImageInHtml(ref string html, string srcPrefix)
        {
            if (string.IsNullOrEmpty(html)) return;
            html = Regex.Replace(html, imgRegexp, delegate(Match match)
            {
                string src = match.Groups["picture"].Value;
                // A relative src with no prefix resolves to an empty string, and that tag is left
                // untouched.
                string url = StringHelper.IsAbsoluteUrl(src) ? src : (string.IsNullOrEmpty(srcPrefix) ? "" : srcPrefix + src);
                SiteConfig config = SiteConfig.GetConfig();
                // Images already under the site's own URL are not downloaded again.
                if (url == "" || url.StartsWith(config.SiteUrl + "/", StringComparison.OrdinalIgnoreCase)) return match.Value;
                try
                {
                    string dir = config.UploadfilesPath.TrimEnd('/') + "/";
                    string sub = DateTime.Now.ToString("yyyyMM");
                    // The subfolder name comes from the current year and month, and the file name
                    // from DateTime.Now.ToFileTime(), keeping the extension of the URL path.
                    string fpath = sub + "/" + DateTime.Now.ToFileTime().ToString() + Path.GetExtension(new Uri(url).AbsolutePath);
                    Directory.CreateDirectory(MContext.MapPath(dir + sub));
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(url, MContext.MapPath(dir + fpath));
                    }
                    Attachment att = new Attachment();
                    att.FileName = Path.GetFileName(new Uri(url).AbsolutePath);
                    att.FilePath = fpath;
                    Attachments.AttAccess(att, ActionType.Create);
                    // Replaces every occurrence of the original src text inside the matched tag
                    // with the attachment address.
                    return match.Value.Replace(src, att.FullName);
                }
                catch
                {
                    return match.Value;
                }
            }, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
        }
    }
}
