/*
 * Renders a script block for an image rotator tag. It reads size, count and channel settings from
 * the tag attributes, fetches up to count articles that have an image from the chosen channels,
 * and writes one ro.add call per article after ImageRotator.Init. The rotator script is registered
 * on the template head, and each image is requested through t.ashx at the tag's width and height.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Generating.Tags;
using Meta.Generating;
using Meta.Data;
using Meta.Contents;

namespace Meta.Plugin
{
    public class Rotator : Tag
    {
        public Rotator(string expression)
            : base(expression)
        {
        }

        public Rotator(string att, string par)
            : base(att, par)
        {

        }

        public override string RenderContents()
        {
            string siteUrl = "";
            GeneratConfig config = GeneratConfig.GetConfig();
            // Image URLs start with the configured site URL when absolute paths are on, otherwise
            // with the application path; both end with "/".
            if (config.AbsolutePath) siteUrl = config.SiteUrl + "/";
            else
                siteUrl = MContext.ApplicationPath + "/";
            Template.Head.AddScript(ResourceLoader.GetWebResourceUrl(GetType(), "Meta.Plugin.Resources.rotator.js"));
            string id = Attributes["id"];
            int aid = Attributes.GetInt("aid");
            string strCids = Attributes["cids"];
            int re = Attributes.GetInt("re");
            string w = Attributes["w"];
            string h = Attributes["h"];
            int count = Attributes.GetInt("count");
            string css = Attributes["cls"];
            if (css == null) css = "";
            int leng = Attributes.GetInt("len");
            string end = Attributes["rep"];
            if (end == null) end = "";
            // A count of -1 becomes 5, and an empty w or h becomes 240 or 160; "px" is removed, so
            // "300px" is passed as 300.
            if (count == -1) count = 5;
            if (string.IsNullOrEmpty(w)) w = "240";
            if (string.IsNullOrEmpty(h)) h = "160";
            w = w.Replace("px", "");
            h = h.Replace("px", "");

            int typeId = ((Parser)Template).Attributes.GetInt("channelid");

            // Without cids, the ids of channels found by the name attribute under the template's
            // channelid are joined, for example "7,9"; without a name, that channelid itself is
            // used.
            if (string.IsNullOrEmpty(strCids))
            {
                string channelName = Attributes["name"];
                if (!string.IsNullOrEmpty(channelName))
                {
                    List<Channel> channels = Channels.GetChannelsByName(typeId, channelName);
                    for (int i = 0; i < channels.Count; i++)
                    {
                        strCids += (i > 0 ? "," : "") + channels[i].ChannelId;
                    }
                }
                else
                    strCids = typeId.ToString();
            }

            string[] ss = strCids.Split(',');
            List<int> cids = new List<int>();
            foreach (string s in ss)
            {
                // Parts that are not numbers map to -2 and are skipped, so "3,x,5" gives 3 and 5.
                int k = TypeParse.ToInt(s, -2);
                if (k != -2) cids.Add(k);
            }

            ObjectSet os = Accessor.GetContents("art", -1, aid, cids.ToArray(), new int[] { re }, -1, DateTime.MinValue, DateTime.MinValue, "hasimage=1", 1, count, new SortOrder());
            StringBuilder sb = new StringBuilder();
            string csss = "','";
            // Class names become quoted array items: "a,b" gives 'a','b', and an empty cls gives
            // an empty array.
            csss = string.Join(csss, css.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            if (!string.IsNullOrEmpty(csss)) csss = "'" + csss + "'";
            sb.Append("<script type=\"text/javascript\">\n");
            sb.Append("var ro = ImageRotator.Init(" + w + "," + h + ",'" + id + "',[" + csss + "]);\n");
            foreach (Article a in os.List)
            {
                string imageSrc = siteUrl+"t.ashx?src=" + a.ImageUrl + "&s=2&w=" + w + "&h=" + h;
                // UnicodeSubString cuts titles to len and appends rep; subject, image and link are
                // each JavaScript-escaped inside their quotes.
                string subject = StringHelper.UnicodeSubString(a.Subject, leng, end);
                string url = a.PageUrlB;
                sb.Append("ro.add('" + System.Web.HttpUtility.JavaScriptStringEncode(subject) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(imageSrc) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(url) + "');\n");
            }
            sb.Append("ro.play();\n");
            sb.Append("</script>\n");
            return sb.ToString();
        }
    }
}
