/*
 * Renders the $rotatea tag as an inline-script slideshow of image articles. ToHtmlText reads the
 * tag attributes and fetches the first page of image articles for a channel and recommend value.
 * It writes one JavaScript img/url pair per slot and pads unused slots with '#' up to count. The
 * emitted script writes its styles and markup with document.write. change_img then cycles the
 * pictures every 4000 ms, and the numbered links jump to a slot. The tagid is appended to every
 * variable, function and element id, so each tag's script keeps its own names.
 */
using System;
using System.Text;
using System.Web;
using Meta.Portal.Tags;
using FendeVo.Articles;
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace FendeVo.Template
{
	#region 图片轮显
	/// <summary>
	/// 图片轮显 $rotatea[]
	/// </summary>
	public class RotateA : Tag
	{
		public RotateA(string expression)
			: base(expression)
		{
		}

		public RotateA(string att, string par)
			: base(att, par)
		{
		}


		public override string ToHtmlText()
		{
			string id = Attributes["tagid"];
			int channelid = Attributes.GetInt("channelid");
			int recommend = Attributes.GetInt("recommend");
			string width = Attributes["width"];
			string height = Attributes["height"];
			int count = Attributes.GetInt("count");
			int titlelength = Attributes.GetInt("titlelength");
			string replace = Attributes["replace"];
			if (replace == null)
				replace = "";
			// A count of -1 becomes 5 slots; other values pass through unchanged.
			if (count == -1)
				count = 5;

			if (string.IsNullOrEmpty(width))
				width = "240";
			if (string.IsNullOrEmpty(height))
				height = "160";

			// Strips 'px' so the values can be written as bare JavaScript numbers, e.g. '240px'
			// becomes 240.
			width = width.Replace("px", "");
			height = height.Replace("px", "");

			// Requests page 1 with count as the page size, so the fetched page holds at most count
			// articles.
			ObjectSet os = ArticleAccess.GetImageArticles(channelid, recommend, 1, count);
			string texts = "";
			string urls = "";
			int i = 0;
			foreach (Article art in os.List)
			{
				i++;
				// Slots are numbered from 1 to match the nn counter and the xxjdjj link ids in the
				// script. The title is cut by UnicodeSubString to titlelength with the replace
				// text.
				texts = texts + "img" + id + i + "=new Image ();img" + id + i + ".src='" + HttpUtility.JavaScriptStringEncode(art.ImageUrl) + "';img" + id + i + ".title='" + HttpUtility.JavaScriptStringEncode(Utils.UnicodeSubString(art.Subject, titlelength, replace)) + "';\n";
				// The article page URL is kept in an Image object's src only as a holder that
				// change_img later reads into the link href.
				urls = urls + "url" + id + i + "=new Image ();url" + id + i + ".src='" + HttpUtility.JavaScriptStringEncode(art.PageUrl) + "';\n";
			}

			// Pads to count slots when fewer articles come back: with count 5 and 3 articles,
			// slots 4 and 5 get '#' and an empty title.
			for (int j = i; j < count; j++)
			{
				i++;
				texts = texts + "img" + id + i + "=new Image ();img" + id + i + ".src='#';img" + id + i + ".title='';\n";
				urls = urls + "url" + id + i + "=new Image ();url" + id + i + ".src='#';\n";
			}

			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\">\n");
			sb.Append(" var widths" + id + "=" + width + ";\n");
			sb.Append("var heights" + id + "=" + height + ";\n");
			sb.Append("var counts" + id + "=" + count + ";\n");
			sb.Append(texts);
			sb.Append(urls);
			sb.Append("var nn" + id + " = 1;\n");
			sb.Append("var key" + id + " = 0;\n");
			sb.Append("function change_img" + id + "()\n");
			// The first call only sets key, so the transition filter is skipped on initial load
			// and applied on later changes where document.all exists.
			sb.Append("{if(key" + id + "==0){key" + id + "=1;}\n");
			sb.Append("else if(document.all)\n");
			sb.Append("{document.getElementById(\"pic" + id + "\").filters[0].Apply();document.getElementById(\"pic" + id + "\").filters[0].Play(duration=2);}\n");
			sb.Append("eval('document.getElementById(\"pic" + id + "\").src=img" + id + "'+nn" + id + "+'.src');\n");
			sb.Append("eval('document.getElementById(\"url" + id + "\").href=url" + id + "'+nn" + id + "+'.src');\n");
			sb.Append("eval('document.getElementById(\"url" + id + "\").target=\"_blank\"');\n");
			sb.Append("eval('document.getElementById(\"title" + id + "\").innerText=img" + id + "'+nn" + id + "+'.title');\n");
			sb.Append("eval('document.getElementById(\"title" + id + "\").href=url" + id + "'+nn" + id + "+'.src');\n");
			sb.Append("eval('document.getElementById(\"title" + id + "\").target=\"_blank\"');\n");
			sb.Append("for (var i=1;i<=counts" + id + ";i++){document.getElementById(\"xxjdjj" + id + "\"+i).className='axx';}\n");
			sb.Append("document.getElementById(\"xxjdjj" + id + "\"+nn" + id + ").className='bxx';\n");
			// Advances to the next slot and wraps back to 1 after counts; with 5 slots, 5 goes to
			// 1.
			sb.Append(" nn" + id + "++; if (nn" + id + " > counts" + id + ") { nn" + id + " = 1; }\n");
			// Reschedules itself after 4000 ms, chaining through setTimeout.
			sb.Append("tt" + id + "=setTimeout('change_img" + id + "()',4000);}\n");
			// Clicking a number sets nn to that slot and calls change_img straight away.
			sb.Append("function changeimg" + id + "(n){nn" + id + "=n;window.clearInterval(tt" + id + ");change_img" + id + "();}\n");
			sb.Append("document.write('<style>');\n");
			sb.Append("document.write('.axx{padding:1px 7px;border-left:#cccccc 1px solid;}');\n");
			sb.Append("document.write('a.axx:link,a.axx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#666;}');\n");
			sb.Append("document.write('a.axx:active,a.axx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#999;}');\n");
			sb.Append("document.write('.bxx{padding:1px 7px;border-left:#cccccc 1px solid;}');\n");
			sb.Append("document.write('a.bxx:link,a.bxx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n");
			sb.Append("document.write('a.bxx:active,a.bxx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n");
			sb.Append("document.write('.title{text-decoration:none;color:#000;line-height:12px;font:10px sans-serif;}');\n");
			sb.Append("document.write('</style>');\n");

			// The outer box is 18 px taller than the image to fit the number bar and the title
			// line.
			sb.Append("document.write('<div style=\"width:'+widths" + id + "+'px;height:'+(heights" + id + "+18)+'px;overflow:hidden;text-overflow:clip;\">');\n");
			sb.Append("document.write('<div><a id=\"url" + id + "\"><img id=\"pic" + id + "\" style=\"border:0px;filter:progid:dximagetransform.microsoft.wipe(gradientsize=1.0,wipestyle=4, motion=forward)\" width='+widths" + id + "+' height='+heights" + id + "+' /></a></div>');\n");
			sb.Append("document.write('<div style=\"filter:alpha(style=1,opacity=10,finishOpacity=80);background: #888888;width:100%-2px;text-align:right;top:-12px;position:relative;margin:1px;height:12px;padding:0px;margin:0px;border:0px;\">');\n");
			sb.Append("for(var i=1;i<counts" + id + "+1;i++){document.write('<a href=\"javascript:changeimg" + id + "('+i+');\" id=\"xxjdjj" + id + "'+i+'\" class=\"axx\" target=\"_self\">'+i+'</a>');}\n");
			sb.Append("document.write('</div>');\n");
			sb.Append("document.write('<div style=\"border:0px;text-align:center;width:'+widths" + id + "+'px;position:relative;top:-6px;height:12px\"><a class=\"title\" id=\"title" + id + "\" target=\"_blank\"></a></div>');\n");
			sb.Append("document.write('</div>');\n");
			// Shows the first slide only after the markup is written, since the functions find
			// their elements by id.
			sb.Append("change_img" + id + "();\n");
			sb.Append("</script>\n");

			return sb.ToString();
		}
	}
	#endregion
}
