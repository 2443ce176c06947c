/*
 * Builds a share text and image for a content item. The client function fun(g,t,f,i) posts the id,
 * type, field list and flag to the callback. GetCallbackResult formats the chosen fields into a
 * text block and renders it once to a cached JPEG under the uploads weibo folder. It then returns
 * script that calls the validated call function with a summary, the image URL and the flag. All
 * values are escaped for single-quoted JavaScript.
 */
using System; 
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// 内容分享
    /// </summary>
    public class Share : MetahodTag
    {
        public Share() : base("") { }
        public Share(string expression) : base(expression) { }
        public Share(string att, string par) : base(att, par) { }

        protected override string Metahod()
        {
            // The client function takes g, t, f and i, which GetPostPage maps onto id, type, field
            // and flag.
            return Attributes["fun"] + "(g,t,f,i)";
        }

        protected override string GetPostPage()
        {
            // The '+g+' style fragments splice the client function's parameters into the URL at
            // run time.
            return base.GetPostPage() + "&call=" + Attributes["call"] + "&id='+g+'&type='+t+'&flag='+i+'&field='+ f+'";
        }

        /// <summary>
        /// 根据回调请求返回要在客户端执行的脚本
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>客户端脚本</returns>
        public override string GetCallbackResult(HttpRequest request)
        {
            try
            {
                Content content = Accessor.GetContent(request["type"], new Guid(request["id"]));
                string flag = request["flag"];
                string call = request["call"];
                SiteConfig config = SiteConfig.GetConfig();
                // call must be a plain or dotted JavaScript identifier, such as "share" or
                // "app.weibo.post", because it is written unquoted into the returned script.
                if (content == null || call == null || !Regex.IsMatch(call, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
                {
                    return "lormetia_fun:alert('参数不正确.')";
                }

                string dir = MContext.MapPath(config.UploadfilesPath + "weibo/");
                string file = dir + content.ContentId.ToString() + ".jpg";
                string[] fields = request["field"].Split(',');
                // The fields "title,summary" become "{title}\r\n{summary}", followed by a
                // separator line and a source line with the site title and host path.
                string format = "{" + string.Join("}\r\n{", fields) + "}";
                format += "\r\n------------------------------------------------\r\n";
                format = format + "来自:" + config.SiteTitle + " " + GeneratConfig.GetConfig().Hostpath;
                string text = TypeFormatting.Format(content, format);

                // The image is generated only when no file exists for this content id, so an
                // existing image is reused even if the content changes.
                if (!File.Exists(file))
                {
                    System.Drawing.Image image = StringHelper.TexttoImage(text, "宋体", 14, 438);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    image.Save(file);
                }

                string url = GeneratConfig.GetConfig().Hostpath + content.PageUrlB;
                string pic = GeneratConfig.GetConfig().Hostpath + Urls.ResolveUrl(config.UploadfilesPath + "weibo/" + content.ContentId.ToString() + ".jpg");
                string summary = StringHelper.ClearHtml(text);
                summary = summary.Replace(" ", "").Replace("\r\n", " ");
                // The summary is cut to leave room for the URL within 260 characters. For example,
                // a 60-character URL leaves 200 characters for the text. "... " and the URL are
                // always appended, even when nothing was cut.
                int max = 260 - url.Length;
                if (summary.Length > max)
                {
                    summary = StringHelper.UnicodeSubString(summary, max, "");
                }
                summary = summary + "... " + url;
                // Entities are decoded before escaping, so the script receives plain characters.
                summary = HttpUtility.HtmlDecode(summary);
                summary = ToScriptString(summary);

                return "lormetia_fun:" + call + "('" + summary + "','" + ToScriptString(pic) + "','" + ToScriptString(flag) + "');";
            }
            catch (Exception ex)
            {
                // Quotes and line breaks are stripped from the message so it cannot end the alert
                // string.
                return "lormetia_fun:alert('系统错误:" + ex.Message.Replace("'", "").Replace("\r", "").Replace("\n", "") + "')";
            }
        }

        private static string ToScriptString(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            // Backslashes are escaped first so the later escapes are not doubled. The angle
            // brackets become \x3C and \x3E so the text cannot close a surrounding script element.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"")
                .Replace("\r", "\\r").Replace("\n", "\\n").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029")
                .Replace("<", "\\x3C").Replace(">", "\\x3E");
        }
    }
}
