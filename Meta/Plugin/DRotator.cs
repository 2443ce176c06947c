/*
 * Script tag that outputs an image rotator. GetPostPage writes the tag attributes into the
 * callback query with defaults: 5 items, 240 by 160 pixels, "px" removed, and the template channel
 * when no cids are given. GetCallbackResult applies the same defaults again and reads the
 * referrer's u parameter. It then loads articles that have images and returns script that loads
 * rotator.js, initialises ImageRotator and adds one slide per article.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using Meta.Web;
using Meta.Data;
using Meta.Diagnostics;
using Meta.Contents;
using Meta.Passport;
using Meta.Web.UI;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Plugin
{
    public class DRotator : ScriptTag
    {
        public DRotator()
			: base("", "")
		{
			
		}

        public DRotator(string expression)
            : base(expression)
        {

        }

		public DRotator(string att, string par)
            : base(att, par)
		{

		}

        protected override string GetPostPage()
        {
			string id = Attributes["id"];
			string cids = Attributes["cids"];
			int re = Attributes.GetInt("re");
			string w = Attributes["w"];
			string h = Attributes["h"];
			int count = Attributes.GetInt("count");
			int len = Attributes.GetInt("len");
			string rep = Attributes["rep"];
			if (rep == null) rep = "";
			if (count == -1) count = 5;
			if (string.IsNullOrEmpty(w)) w = "240";
			if (string.IsNullOrEmpty(h)) h = "160";
			w = w.Replace("px", "");
			h = h.Replace("px", "");
			if (string.IsNullOrEmpty(cids))
			{
				int channelId = this.Template.Attributes.GetInt("channelid");
				cids = channelId.ToString();
			}
			// The short keys ids, c and l are the names GetCallbackResult reads back.
			return base.GetPostPage() + "&id=" + id + "&ids=" + cids + "&re=" + re + "&w=" + w + "&h=" + h + "&c=" + count + "&l=" + len+ "&rep=" + rep;
		}

		public override string GetCallbackResult(HttpRequest request)
		{
			string url = "";
			GeneratConfig config = GeneratConfig.GetConfig();
			// Image and script URLs start with the configured site URL when absolute paths are on,
			// and with the application path otherwise.
			if (config.AbsolutePath)
				url = config.SiteUrl + "/";
			else
				url = MContext.ApplicationPath + "/";
			string id = request["id"];
			string cids = request["ids"];
			int re = TypeParse.ToInt(request["re"]);
			string w = request["w"];
			string h = request["h"];
			int count = TypeParse.ToInt(request["c"]);
			int len = TypeParse.ToInt(request["l"]);
			string rep = request["rep"];
			if (rep == null) rep = "";
			if (count == -1) count = 5;
			if (string.IsNullOrEmpty(w)) w = "240";
			if (string.IsNullOrEmpty(h)) h = "160";
			w = w.Replace("px", "");
			h = h.Replace("px", "");
			// The size is parsed again with 240 and 160 as defaults, because these values are
			// written unquoted into ImageRotator.Init.
			w = TypeParse.ToInt(w, 240).ToString();
			h = TypeParse.ToInt(h, 160).ToString();

			if (string.IsNullOrEmpty(cids))
			{
				int channelId = this.Template.Attributes.GetInt("channelid");
				cids = channelId.ToString();
			}
			string[] idArr = cids.Split(',');
			List<int> idLst = new List<int>();
			foreach (string s in idArr)
			{
				// -2 marks entries that did not parse, and ids of 5000 or more are also dropped.
				// For example, "3,abc,6001" leaves only 3.
				int sid = TypeParse.ToInt(s, -2);
				if (sid != -2 && sid < 5000) idLst.Add(sid);
			}
			int srcId = -1;
			Uri referrer = request.UrlReferrer;
			if (referrer != null)
			{
				UrlParams up = new UrlParams(referrer.Query);
				// The referring page's u query parameter is passed to GetContents as its second
				// argument; it stays -1 when there is no referrer.
				srcId = TypeParse.ToInt(up["u"]);
			}
			// Only page 1 is requested, with count rows, and only articles with hasimage=1.
			ObjectSet objs = Meta.Contents.Accessor.GetContents("art", srcId, idLst.ToArray(), new int[] { re }, DateTime.MinValue, DateTime.MinValue, "hasimage=1",1,count,new SortOrder());
			StringBuilder sb = new StringBuilder();
			// When url is just "/", it is left out so that "/" is not prefixed to the resource
			// URL.
			sb.Append("<script type=\"text/javascript\" src=\"" + (url == "/" ? "" : url) + ResourceLoader.GetWebResourceUrl(GetType(), "Meta.Plugin.Resources.rotator.js") + "\"></script>");
			sb.Append("<script type=\"text/javascript\">\n");
			sb.Append("var ro = ImageRotator.Init(" + w + "," + h + ",'" + HttpUtility.JavaScriptStringEncode(id) + "');\n");
			foreach (Article a in objs.List)
			{
				// Each image goes through t.ashx with s=2 and the rotator size. The whole URL is
				// JavaScript-encoded on the next append.
				string imgurl = url + "t.ashx?src=" + a.ImageUrl + "&s=2&w=" + w + "&h=" + h;
				string title = StringHelper.UnicodeSubString(a.Subject, len, rep);
				string pageUrl = a.PageUrlB;
				sb.Append("ro.add('" + HttpUtility.JavaScriptStringEncode(title) + "','" + HttpUtility.JavaScriptStringEncode(imgurl) + "','" + HttpUtility.JavaScriptStringEncode(pageUrl) + "');\n");
			}
			sb.Append("ro.play();\n");
			sb.Append("</script>\n");
			return sb.ToString();
		}
    }
}
