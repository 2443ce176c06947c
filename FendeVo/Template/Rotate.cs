/*
 * Renders a rotating image banner as an inline script. It fetches up to count image articles and
 * declares numbered JavaScript Image objects that hold each picture, title and page link. It pads
 * the set out to count, then writes the styles and markup with document.write. A timer then swaps
 * the picture every four seconds, and numbered links jump straight to a slide.
 */
namespace FendeVo.Template {
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Meta.Portal.Channels;
    using Meta.Portal.Tags;
    using FendeVo.Articles;
    using Meta.Web.Common;
    using Meta.Web;
    using Meta;

    /// <summary>
    /// 获取图片轮换新闻
    /// <c:rotate count="5" width="240" height="160" />
    /// </summary>
    public class Rotate : Tag {
        #region constructor

        public Rotate(string expression)
            : base(expression) {
        }

        public Rotate(string att, string par)
            : base(att, par) {
        }

        #endregion

        #region override

        public override string ToHtmlText()
        {
            int channelId = Attributes.GetInt("channelid");
            int recommend = Attributes.GetInt("recommend");

            string width = Attributes["width"];
            string height = Attributes["height"];
            int count = Attributes.GetInt("count");
            // A count of -1 falls back to five slides.
            if (count == -1)
                count = 5;
            if (string.IsNullOrEmpty(width))
                width = "240";
            if (string.IsNullOrEmpty(height))
                height = "160";
            // "px" is stripped so that, for example, "300px" is emitted below as the numeric
            // literal 300.
            width = width.Replace("px", "");
            height = height.Replace("px", "");

            // The first page, sized to count, is fetched for the given channel and recommend
            // value.
            ObjectSet contents = ArticleAccess.GetImageArticles(channelId, recommend, 1, count);
            string images = "";
            string urls = "";
            string indexLinks = "";
            int i = 0;
            foreach (Article item in contents.List)
            {
                i++;
                // Variables are numbered from 1 to match the script's slide counter nn. The values
                // go inside single-quoted JavaScript strings, so they are JavaScript-escaped.
                images += "img" + i + "=new Image ();img" + i + ".src='" + HttpUtility.JavaScriptStringEncode(item.ImageUrl) + "';img" + i + ".title='" + HttpUtility.JavaScriptStringEncode(item.Subject) + "';\n";
                urls += "url" + i + "=new Image ();url" + i + ".src='" + HttpUtility.JavaScriptStringEncode(item.PageUrl) + "';\n";

            }

            // Pads with placeholder slides. With count 5 and three articles, i is 3, so img4/url4
            // and img5/url5 get '#' and the script's 1..counts loop finds every variable.
            for (int j = i; j < count; j++)
            {
                i++;
                images += "img" + i + "=new Image ();img" + i + ".src='#';img" + i + ".title='';\n";
                urls += "url" + i + "=new Image ();url" + i + ".src='#';\n";

            }

            for (int j = 1; j <= count; j++)
            {
                indexLinks += "<a class='axx' id='ImageRotator_index" + j + "' href='javascript:changeimg(" + j + ");' target='_self'>" + j + "</a>\n";
            }


            StringBuilder code = new StringBuilder();
            code.Append("<script type=\"text/javascript\">\n");
            code.Append(" var widths=" + width + ";\n");
            code.Append("var heights=" + height + ";\n");
            code.Append("var counts=" + count + ";\n");
            code.Append(images);
            code.Append(urls);
            // nn is the 1-based number of the next slide, and key marks whether change_img has run
            // once.
            code.Append("var nn = 1;\n");
            code.Append("var key = 0;\n");
            code.Append("function change_img()\n");
            // The first call skips the transition because no picture is shown yet; later calls
            // play the filter only where document.all exists.
            code.Append("{if(key==0){key=1;}\n");
            code.Append("else if(document.all)\n");
            code.Append("{document.getElementById(\"pic\").filters[0].Apply();document.getElementById(\"pic\").filters[0].Play(duration=2);}\n");
            // eval builds the global name imgN or urlN from nn to reach that slide's object.
            code.Append("eval('document.getElementById(\"pic\").src=img'+nn+'.src');\n");
            code.Append("eval('document.getElementById(\"url\").href=url'+nn+'.src');\n");
            code.Append("eval('document.getElementById(\"url\").target=\"_blank\"');\n");
            code.Append("eval('document.getElementById(\"title\").innerText=img'+nn+'.title');\n");
            code.Append("eval('document.getElementById(\"title\").href=url'+nn+'.src');\n");
            code.Append("eval('document.getElementById(\"title\").target=\"_blank\"');\n");
            // Every index link is reset to the plain style, then the current one is highlighted.
            code.Append("for (var i=1;i<=counts;i++){document.getElementById(\"xxjdjj\"+i).className='axx';}\n");
            code.Append("document.getElementById(\"xxjdjj\"+nn).className='bxx';\n");
            // nn wraps back to 1 after the last slide, so the cycle repeats.
            code.Append(" nn++; if (nn > counts) { nn = 1; }\n");
            // tt is a global timer handle that changeimg cancels.
            code.Append("tt=setTimeout('change_img()',4000);}\n");
            // Jumping to slide n cancels the pending timer, shows n at once and restarts the
            // four-second cycle from there.
            code.Append("function changeimg(n){nn=n;window.clearInterval(tt);change_img();}\n");
            code.Append("document.write('<style>');\n");
            code.Append("document.write('.axx{padding:1px 7px;border-left:#cccccc 1px solid;}');\n");
            code.Append("document.write('a.axx:link,a.axx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#666;}');\n");
            code.Append("document.write('a.axx:active,a.axx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#999;}');\n");
            code.Append("document.write('.bxx{padding:1px 7px;border-left:#cccccc 1px solid;}');\n");
            code.Append("document.write('a.bxx:link,a.bxx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n");
            code.Append("document.write('a.bxx:active,a.bxx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n");
            code.Append("document.write('.title{text-decoration:none;color:#000;line-height:12px;font:10px sans-serif;}');\n");
            code.Append("document.write('</style>');\n");
            // The outer box is 18px taller than the picture to leave room for the index bar and
            // title.
            code.Append("document.write('<div style=\"width:'+widths+'px;height:'+(heights+18)+'px;overflow:hidden;text-overflow:clip;\">');\n");
            code.Append("document.write('<div><a id=\"url\"><img id=\"pic\" style=\"border:0px;filter:progid:dximagetransform.microsoft.wipe(gradientsize=1.0,wipestyle=4, motion=forward)\" width='+widths+' height='+heights+' /></a></div>');\n");
            code.Append("document.write('<div style=\"filter:alpha(style=1,opacity=10,finishOpacity=80);background: #888888;width:100%-2px;text-align:right;top:-12px;position:relative;margin:1px;height:12px;padding:0px;margin:0px;border:0px;\">');\n");
            // These links get ids xxjdjj1..counts, which change_img restyles by id.
            code.Append("for(var i=1;i<counts+1;i++){document.write('<a href=\"javascript:changeimg('+i+');\" id=\"xxjdjj'+i+'\" class=\"axx\" target=\"_self\">'+i+'</a>');}\n");
            code.Append("document.write('</div>');\n");
            code.Append("document.write('<div style=\"border:0px;text-align:center;width:'+widths+'px;position:relative;top:-6px;height:12px\"><a class=\"title\" id=\"title\" target=\"_blank\"></a></div>');\n");
            code.Append("document.write('</div>');\n");
            // The first call comes after all elements are written because change_img looks them up
            // by id.
            code.Append("change_img();\n");
            code.Append("</script>\n");
            return code.ToString();
        }

        #endregion
    }
}
