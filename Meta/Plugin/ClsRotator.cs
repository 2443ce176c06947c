/*
 * Emits a self-contained script that shows the newest items of one or more channels as a timed
 * image rotator. Channel ids come from cids or from the template's channelid. Each fetched item
 * becomes a preloaded img object and a url object, and at least one placeholder slot is always
 * created. The script writes its own markup with document.write. change_img advances one slide,
 * updates the image, the link, the optional caption and the optional number strip, and then
 * reschedules itself every 4000 ms; changeimg jumps to a chosen slide. Every script variable and
 * element id carries the id attribute, so several rotators can share a page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Generating.Tags;
using Meta.Data;
using Meta.Contents;
using Meta.Generating;

namespace Meta.Plugin
{
    /// <summary>
    /// 栏目图片轮显
    /// </summary>
    [TagName("cls")]
    public class ClsRotator : Tag
    {
        public ClsRotator(string expression) : base(expression) { }
        public ClsRotator(string att, string par) : base(att, par) { }

        public override string RenderContents()
        {
            //相对路径
            string relativeUrl = "";
            GeneratConfig config = GeneratConfig.GetConfig();
            if (config.AbsolutePath)
            {
                relativeUrl = config.SiteUrl + "/";
            }
            else
            {
                relativeUrl = MContext.ApplicationPath + "/";
            }

            //是否引入样式
            bool css = Attributes.GetBool("css");

            string id = Attributes["id"];
            string cids = Attributes["cids"];
            int indexSortType = Attributes.GetInt("re");
            string w = Attributes["w"];
            string h = Attributes["h"];
            int count = Attributes.GetInt("count");
            int len = Attributes.GetInt("len");
            string index = Attributes.GetString("indexs");
            // The number strip is shown unless indexs is "0" or "false", in any letter case.
            bool indexs = index != "0" && index.ToLower() != "false";
            string rep = Attributes["rep"];
            rep = rep == null ? "" : rep;

            if (count == -1) count = 5;
            if (string.IsNullOrEmpty(w)) w = "240";
            if (string.IsNullOrEmpty(h)) h = "160";

            w = w.Replace("px", "");
            h = h.Replace("px", "");

            // Without cids, the template's own channel is used. A value of "5,x,7" keeps 5 and 7,
            // because -2 marks an entry that did not parse.
            if (string.IsNullOrEmpty(cids)) cids = Template.Attributes.GetInt("channelid").ToString();
            string[] cidsstring = cids.Split(',');
            List<int> cidsl = new List<int>();
            foreach (string s in cidsstring)
            {
                int ic = TypeParse.ToInt(s, -2);
                if (ic != -2) cidsl.Add(ic);
            }

            //为了使用标签替换 加这个标头
            string contentType = "cls";
            //内容id
            int contentid = -1;

            //读取最新
            ObjectSet _set = Accessor.GetContents(
                contentType,
                contentid,
                cidsl.ToArray(),
                new int[] { indexSortType },
                DateTime.MinValue,
                DateTime.MinValue,
                "",
                1, count, new SortOrder());
            //轮播文字 和图片 页面url
            string image = "", url = "", index_a = "";
            int i = 0;
            foreach (Classified c in _set.List)
            {
                i = i + 1;
                //调用图片
                image += "img" + id + i + "=new Image ();img" + id + i + ".src='" + relativeUrl + "t.ashx?src=" + System.Web.HttpUtility.JavaScriptStringEncode(c.ImageUrl) + "&s=2&w=" + w + "&h=" + h + "';img" + id + i + ".title='" + System.Web.HttpUtility.JavaScriptStringEncode(StringHelper.UnicodeSubString(c.Subject, len, rep)) + "';\n";
                url += "url" + id + i + "=new Image ();url" + id + i + ".src='" + System.Web.HttpUtility.JavaScriptStringEncode(c.PageUrlB) + "';\n";
            }
            //补充空栏目
            count = _set.List.Count;
            // When there are results, i already equals count, so the next loop adds nothing. With
            // none, count becomes 1 and slot 1 gets '#' placeholders, so change_img always has an
            // img1 and a url1 to read.
            if (count == 0) count = 1;

            for (int u = i; u < count; u++)
            {
                i = i + 1;
                image += "img" + id + i + "=new Image ();img" + id + i + ".src='#';img" + id + i + ".title='';\n";
                url += "url" + id + i + "=new Image ();url" + id + i + ".src='#';\n";
            }

            for (int v = 1; v <= count; v++)
            {
                index_a += "<a class='axx' id='ImageRotator_index" + id + v + "' href='javascript:changeimg" + id + "(" + v + ");' target='_self'>" + v + "</a>\n";
            }
            //图片大小
            StringBuilder bld = new StringBuilder();
            bld.Append("<script type=\"text/javascript\">\n");
            bld.Append(" var widths" + id + "=" + w + ";\n");
            bld.Append("var heights" + id + "=" + h + ";\n");
            //图片总数目
            bld.Append("var counts" + id + "=" + count + ";\n");
            //图片位置
            bld.Append(image);
            //地址位置
            bld.Append(url);
            // nn is the 1-based slide to show next. key stays 0 until the first change_img call,
            // which skips the transition so the first image appears at once.
            bld.Append("var nn" + id + " = 1;\n");
            bld.Append("var key" + id + " = 0;\n");

            // change_img shows slide nn by building variable names with eval. For example, with id
            // r and nn 2 it reads imgr2.src and urlr2.src. It then advances nn and schedules
            // itself again.
            bld.Append("function change_img" + id + "()\n");
            bld.Append("{if(key" + id + "==0){key" + id + "=1;}\n");
            // Calls after the first, on browsers that expose document.all, run the image's wipe
            // filter before the source is swapped.
            bld.Append("else if(document.all)\n");
            bld.Append("{document.getElementById(\"pic" + id + "\").filters[0].Apply();document.getElementById(\"pic" + id + "\").filters[0].Play(duration=2);}\n");

            //图片位置
            bld.Append("eval('document.getElementById(\"pic" + id + "\").src=img" + id + "'+nn" + id + "+'.src');\n");
            //地址位置
            bld.Append("eval('document.getElementById(\"url" + id + "\").href=url" + id + "'+nn" + id + "+'.src');\n");
            bld.Append("eval('document.getElementById(\"url" + id + "\").target=\"_blank\"');\n");
            // Caption code is emitted only when len is positive, which matches the title element
            // written further below.
            if (len > 0)
            {
                //如果需要定义了显示文字样式
                bld.Append("eval('document.getElementById(\"title" + id + "\").innerText=img" + id + "'+nn" + id + "+'.title');\n");
                bld.Append("eval('document.getElementById(\"title" + id + "\").href=url" + id + "'+nn" + id + "+'.src');\n");
                bld.Append("eval('document.getElementById(\"title" + id + "\").target=\"_blank\"');\n");
            }

            if (indexs)
            {
                // Resets every strip number to axx and marks the current one bxx. The xxjdjj ids
                // match the anchors written into the strip.
                bld.Append("for (var i=1;i<=counts" + id + ";i++){document.getElementById(\"xxjdjj" + id + "\"+i).className='axx';}\n");
                bld.Append("document.getElementById(\"xxjdjj" + id + "\"+nn" + id + ").className='bxx';\n");
            }

            // After the last slide (counts) is shown, nn wraps back to 1.
            bld.Append(" nn" + id + "++; if (nn" + id + " > counts" + id + ") { nn" + id + " = 1; }\n");
            bld.Append("tt" + id + "=setTimeout('change_img" + id + "()',4000);}\n");

            // A click sets the slide, cancels the pending timer and shows the slide immediately,
            // which also schedules the next step. Without the cancel, two timers would keep
            // advancing the slides.
            bld.Append("function changeimg" + id + "(n){nn" + id + "=n;window.clearInterval(tt" + id + ");change_img" + id + "();}\n");

            if (!css)
            {
                bld.Append("document.write('<style>');\n");
                bld.Append("document.write('.axx{padding:1px 7px;border-left:#cccccc 1px solid;}');\n");
                bld.Append("document.write('a.axx:link,a.axx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#666;}');\n");
                bld.Append("document.write('a.axx:active,a.axx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#999;}');\n");

                bld.Append("document.write('.bxx{padding:1px 7px;border-left:#cccccc 1px solid;}');\n");
                bld.Append("document.write('a.bxx:link,a.bxx:visited{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n");
                bld.Append("document.write('a.bxx:active,a.bxx:hover{text-decoration:none;color:#fff;line-height:12px;font:9px sans-serif;background-color:#D34600;}');\n");

                bld.Append("document.write('.geartitle{text-decoration:none;color:#000;line-height:18px;font-size:12px; }');\n");

                bld.Append("document.write('</style>');\n");
            }
            // The outer box is 18px taller than the image to leave room for the caption, and any
            // overflow is hidden.
            bld.Append("document.write('<div style=\"width:'+widths" + id + "+'px;height:'+(heights" + id + "+18)+'px;overflow:hidden;text-overflow:clip;\">');\n");
            bld.Append("document.write('<div><a id=\"url" + id + "\"><img id=\"pic" + id + "\" style=\"border:0px;filter:progid:dximagetransform.microsoft.wipe(gradientsize=1.0,wipestyle=4, motion=forward)\" width='+widths" + id + "+' height='+heights" + id + "+' /></a></div>');\n");
            string div = "0";
            if (indexs)
            {
                bld.Append("document.write('<div style=\"filter:alpha(style=1,opacity=10,finishOpacity=80);background: #888888;width:100%-2px;text-align:right;top:-12px;position:relative;margin:1px;height:12px;padding:0px;margin:0px;border:0px;\">');\n");
                bld.Append("for(var i=1;i<counts" + id + "+1;i++){document.write('<a href=\"javascript:changeimg" + id + "('+i+');\" id=\"xxjdjj" + id + "'+i+'\" class=\"axx\" target=\"_self\">'+i+'</a>');}\n");
                bld.Append("document.write('</div>');\n");
                // The strip is 12px high and is pulled up 12px over the image's bottom edge by
                // relative positioning. The caption then moves up by the same amount to close the
                // gap.
                div = "-12";
            }
            if (len > 0)
            {
                //如果需要定义了显示文字样式
                bld.Append("document.write('<div style=\"border:0px;text-align:center;width:'+widths" + id + "+'px;position:relative;top:" + div + "px;padding-top:3px;\"><a class=\"geartitle\" id=\"title" + id + "\" target=\"_blank\"></a></div>');\n");
            }
            bld.Append("document.write('</div>');\n");
            // The first call must run after the pic, url and title elements are written, because
            // it looks them up by id.
            bld.Append("change_img" + id + "();\n");
            bld.Append("</script>\n");
            return bld.ToString();
        }

    }
}
