/*
 * Renders a scrolling image carousel as an inline script. It first adds the embedded rotator.js
 * resource to the page head. It then reads the tag attributes and fills in defaults, and turns
 * explicit ids, a channel-name lookup or the template's own channel into a list of channel ids. It
 * fetches up to `count` items of the requested type. For each item it adds one slide with a sized
 * thumbnail URL, a trimmed title and a link, and finally starts playback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Meta.Contents;
using Meta.Web.UI;
using System.Web;
using Meta.Data;
using Meta.Generating.Tags;
using Meta.Generating;

namespace Meta.Plugin
{
    /// <summary>
    /// 滚动图片
    /// </summary>
    public class Carousel : Tag
    {
        #region Tag 成员

        public Carousel(string expression)
            : base(expression)
        {
        }

        public Carousel(string att, string par): base(att, par)
        {
        }

        public override string RenderContents()
        {
            // Prefix for thumbnail URLs, always ending in "/". It is the configured site URL when
            // absolute paths are enabled, otherwise the application path.
            string webroot = "";
            GeneratConfig gc = GeneratConfig.GetConfig();
            if (gc.AbsolutePath)
                webroot = gc.SiteUrl + "/";
            else
                webroot = MContext.ApplicationPath + "/";

            Template.Head.AddScript(ResourceLoader.GetWebResourceUrl(this.GetType(), "Meta.Plugin.Resources.rotator.js"));
            string id = Attributes["id"];
            int articleid = Attributes.GetInt("aid");
            int stickid = Attributes.GetInt("sid");
            //cids，channelids不为空，以设置的值为主
            string cids = Attributes["cids"];
            int removeid = Attributes.GetInt("re");  //要排除的节目
            string w = Attributes["w"];    //图片宽
            string h = Attributes["h"];    //图片高
            int count = Attributes.GetInt("count");   //获取条数
            string classname = Attributes["cls"];   //样式类名
            int slen = Attributes.GetInt("len"); //截取标题长度
            string suffix = Attributes["rep"];
            if (suffix == null)
                suffix = "";
            if (classname == null)
                classname = "";
            // -1 is what this code treats as an unset count, and it becomes 5. Zero or any other
            // value passes through unchanged.
            if (count == -1)
                count = 5; //默认5条
            if (string.IsNullOrEmpty(w))
                w = "240";
            if (string.IsNullOrEmpty(h))
                h = "160";
            //宽高都去除单位px，防止用户在界面误输入
            w = w.Replace("px", "");
            h = h.Replace("px", "");

            // The template's channel id serves two purposes: it is the parent scope for the name
            // lookup and the fallback when neither cids nor name is given.
            int channelid = Template.Attributes.GetInt("channelid");

            //未指定channelids、channelnames以channelid为主
            if (string.IsNullOrEmpty(cids))
            {
                string cname = Attributes["name"];
                if (!string.IsNullOrEmpty(cname))
                {
                    List<Channel> list = Channels.GetChannelsByName(channelid, cname);
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Builds a comma list from the matched channels, e.g. channels 3 and 7
                        // give "3,7".
                        cids += (i > 0 ? "," : "") + list[i].ChannelId;
                    }
                }
                else
                    cids = channelid.ToString();
            }


            string[] sCids = cids.Split(new char[] { ',' });

            List<int> channelids = new List<int>();
            foreach (string strid in sCids)
            {
                // Entries that do not parse map to -2 and are dropped, so "3,x,7" yields [3, 7].
                int sid = TypeParse.ToInt(strid, -2);
                if (sid != -2)
                {
                    channelids.Add(sid);
                }
            }

            string type = Attributes["type"];
            if (string.IsNullOrEmpty(type))
                type = "art";

            // Requests page 1 of size `count`, excludes the `re` item, filters by sticky id `sid`,
            // and applies no date bounds.
            ObjectSet os = Accessor.GetContents(type, -1, articleid, channelids.ToArray(), new int[] { removeid }, stickid, DateTime.MinValue, DateTime.MinValue, "", 1, count, new SortOrder());

            StringBuilder sb = new StringBuilder();
            // Turns the class list into JavaScript string literals: "a,,b" becomes "a','b" and
            // then "'a','b'". An empty class attribute leaves an empty array [].
            string css = string.Join("','", classname.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            if (!string.IsNullOrEmpty(css))
                css = "'" + css + "'";
            sb.Append("<script type=\"text/javascript\">\n");
            sb.Append("var ro = ImageRotator.Init(" + w + "," + h + ",'" + id + "',[" + css + "]);\n");
            for (int i = 0; i < os.List.Count; i++)
            {
                Article curart = (Article)os.List[i];
                // Thumbnails go through the t.ashx handler with s=2 and the same width and height
                // as the rotator.
                string murl = webroot + "t.ashx?src=" + curart.ImageUrl + "&s=2&w=" + w + "&h=" + h;
                string title = StringHelper.UnicodeSubString(curart.Subject, slen, suffix);
                string turl = curart.PageUrlB;
                // Each value is JavaScript-string-encoded because it is placed inside
                // single-quoted literals in the generated script.
                sb.Append("ro.add('" + HttpUtility.JavaScriptStringEncode(title) + "','" + HttpUtility.JavaScriptStringEncode(murl) + "','" + HttpUtility.JavaScriptStringEncode(turl) + "');\n");
            }
            sb.Append("ro.play();\n");
            sb.Append("</script>\n");
            return sb.ToString();
        }
        #endregion

        
    }
}
