/*
 * Renders an image rotator for one article's attachments. It registers the rotator script in the
 * page head and reads size, caption and style options from the tag attributes. It then emits an
 * inline script that initialises an ImageRotator, adds one slide per attachment and starts
 * playback. Each image URL goes through the t.ashx handler, under either the configured site URL
 * or the application path.
 */
using System;
using System.Text;
using Meta.Contents;
using Meta.Generating.Tags;
using Meta.Generating;

namespace Meta.Plugin
{
    /// <summary>
    /// 图片轮播
    /// </summary>
    [TagName("attimgs")]
    public class AttImgs : Tag
    {
        public AttImgs(string expression) : base(expression) { }
        public AttImgs(string att, string par) : base(att, par) { }

        public override string RenderContents()
        {
            //相对路径
            string relativeUrl = "";
            GeneratConfig config = GeneratConfig.GetConfig();
            // Image URLs are absolute when the config asks for it and are otherwise rooted at the
            // application path. Both forms end with a slash, so t.ashx can be appended directly.
            if (config.AbsolutePath)
            {
                relativeUrl = config.SiteUrl + "/";
            }
            else
            {
                relativeUrl = MContext.ApplicationPath + "/";
            }
            // The rotator script must be on the page before the inline script below calls
            // ImageRotator.Init.
            Template.Head.AddScript(ResourceLoader.GetWebResourceUrl(this.GetType(), "Meta.Plugin.Resources.rotator.js"));

            string id = Attributes["id"];
            int cid = Attributes.GetInt("cid");
            string w = Attributes["w"];
            string h = Attributes["h"];
            int count = Attributes.GetInt("count");
            //缩略图css风格
            string cls = Attributes["cls"];
            int len = Attributes.GetInt("len");
            string rep = Attributes["rep"];
            rep = rep == null ? "" : rep;

            if (count == -1) count = 5;
            if (string.IsNullOrEmpty(w)) w = "240";
            if (string.IsNullOrEmpty(h)) h = "160";

            // A width of "300px" becomes 300, because w and h are written into the script as bare
            // numbers as well as into each image URL.
            w = w.Replace("px", "");
            h = h.Replace("px", "");
            string contentType = "art";

            Article content = Accessor.GetContent(contentType, cid) as Article;


            StringBuilder bld = new StringBuilder();
            // A cls of "a,,b" splits into a and b and joins as a','b. The next line quotes it into
            // 'a','b', the body of a JavaScript array literal. An empty or missing cls leaves the
            // array empty.
            string css = string.Join("','", (cls ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            if (css.Length > 0) css = "'" + css + "'";

            bld.Append("<script type=\"text/javascript\">\n");
            bld.Append("var ro = ImageRotator.Init(" + w + "," + h + ",'" + id + "',[" + css + "]);\n");

            foreach (Meta.Contents.Attachment item in content.AttArray)
            {
                string image = relativeUrl + "t.ashx?src=" + item.UploadFilename + "&s=2&w=" + w + "&h=" + h + "";
                // Captions pass through StringHelper.UnicodeSubString with len and rep. They are
                // then escaped so they fit inside the single-quoted script argument.
                string t = System.Web.HttpUtility.JavaScriptStringEncode(StringHelper.UnicodeSubString(item.Description, len, rep));
                bld.Append("ro.add('" + t + "','" + image + "','');\n");
            }
            bld.Append("ro.play();\n");
            bld.Append("</script>\n");
            return bld.ToString();
        }

    }
}
