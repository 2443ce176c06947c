/*
 * Renders a table of site statistics plus two links that fetch further figures through an ASP.NET
 * client callback. OnPreRender registers the client script, with the callback call put in place of
 * [DoCallback]. loadsta(n) sends n as both argument and context. RaiseCallbackEvent stores it in
 * i, GetCallbackResult builds the HTML, and getsta writes the result into the span sta+n.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;



namespace Meta.Web.UI
{
    public class StatisticControl : Table, ICallbackEventHandler
    {
        static string script = "\r\n<script type ='text/javascript'>  \r\n function getsta(args,context){\r\n   document.getElementById('sta'+context).innerHTML=args;\r\n}\r\nfunction loadsta(i){document.getElementById('sta'+i).innerHTML='loading...'; [DoCallback]; };\r\n</script>";

        /// <summary>
        /// Callback selector: 1 asks for SEO data, and any other value asks for file size.
        /// </summary>
        private int i;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<IStatistic> list = Statistic.GetStatistic();

            foreach (IStatistic p in list)
            {
                writer.Write("<tr><th>" + p.Title() + "</th><td>" + p.HtmlText() + "</td></tr>");
            }
            writer.Write("<tr><th>统计</th><td><span id='sta1'><a href='javascript:loadsta(1)'>SEO数据</a></span>" +
                    "&nbsp;&nbsp;&nbsp;&nbsp;<span id='sta0'><a href='javascript:loadsta(0)'>文件大小</a></span></td></tr>");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!this.Enabled) return;

            // A fixed key, so the block is registered only once per page.
            string cstext = "___alexa";

            if (!Page.ClientScript.IsClientScriptBlockRegistered(cstext))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), cstext,
            script.Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this,
             "i", "getsta", "i")));
            }
        }


        public string GetCallbackResult()
        {
            HttpContext httpContext = HttpContext.Current;
            string result = "";

            if (i == 1)
            {
                // SEO figures are cached. When the cache is empty and a request exists, they are
                // queried for the current host name and stored with MCache.Max.
                result = StringHelper.ToString(MCache.Get("CACHE_ALEXA"));
                if (httpContext != null
                    && string.IsNullOrEmpty(result))
                {
                    int rank = AlexaHelper.AlexaRank(httpContext.Request.Url.Host);
                    string googlelink = "";

                    string baidurank = AlexaHelper.Baidu(httpContext.Request.Url.Host, ref googlelink);

                    result = "SEO数据: Alexa:" + string.Format("{0:N0}", rank) + "&nbsp;&nbsp;" +
                       "PR:" + AlexaHelper.GooglePR(httpContext.Request.Url.Host) +
                       "&nbsp;&nbsp;百度:<a href='" + googlelink + "' target='_blank'>" + baidurank +
                       "</a>Google:" + AlexaHelper.Google(httpContext.Request.Url.Host);

                    MCache.Max("CACHE_ALEXA", result);
                }
            }
            else
            {
                result = "文件大小:" + GetSystemFileSize() + "MB";
            }
            return result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // ASP.NET calls this before GetCallbackResult. A non-numeric argument gives 0 and so
            // selects file size.
            i = TypeParse.ToInt(eventArgument, 0);
        }

        string GetSystemFileSize()
        {
            string sizecache = MCache.Get("CACHE_SYS_FILESIZE") as string;

            if (string.IsNullOrEmpty(sizecache))
            {
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(MContext.MapPath("/"));

                long size = LengthOfDir(dir);

                // Converts bytes to megabytes with two decimals, so 1,610,612,736 bytes gives
                // "1,536.00". The text is cached with 60 passed as its duration.
                sizecache = (size / 1024d / 1024d).ToString("#,##0.00");

                MCache.Insert("CACHE_SYS_FILESIZE", sizecache, 60);
            }

            return sizecache;
        }

        /// <summary>
        /// Recursive sum of the file lengths in the directory and all of its subdirectories.
        /// </summary>
        long LengthOfDir(System.IO.DirectoryInfo dir)
        {
            long size = 0;
            foreach (System.IO.FileInfo file in dir.GetFiles())
                size += file.Length;
            foreach (System.IO.DirectoryInfo subdir in dir.GetDirectories())
                size += LengthOfDir(subdir);

            return size;
        }
    }
}
