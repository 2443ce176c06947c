/*
 * Drives a paged, client-loaded list of image articles. On the page side it registers a JavaScript
 * function imglist{ID}(p) that posts to a query URL and is called with page 1 on body load. On the
 * request side it reads those query values back, builds a sort order and channel list, and fetches
 * the matching contents. The parameter names written by GetPostPage (p, s, c, r, so, t) must stay
 * in step with those read in CreateObject.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Web.UI;
using Meta.Generating;
using Meta.Data;
using Meta.Contents;

namespace Meta.Plugin
{
    public class DImgArt : DynamicDataList
    {
        private string format;
        public DImgArt() : base("") { }
        public DImgArt(string expression) : base(expression) { }
        public DImgArt(string att, string par)
            : base(att, par)
        {
            // Only this constructor keeps the tag's body as the format; the other two leave it
            // null.
            format = par;
        }
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }
        protected override void SetAttributes()
        {
            string pager = Attributes["Pager"];
            // Format and pager are expanded against the template before they are added, so the
            // posted values hold the resolved text.
            format = Contexts.Replace(format, Template);
            pager = Contexts.Replace(pager, Template);
            PostData.Add("format", format);
            PostData.Add("pager", pager);
            PostData.Add("fun", "imglist" + ID + "({0})");
            Template.Script.RegisterBodyOnLoad("loaddata_" + ID, "imglist" + ID + "(1)");
        }
        protected override string GetPostPage()
        {
            string cids = Attributes["cids"];
            string re = Attributes["re"];
            bool tt = Attributes.GetBool("tit");
            string so = Attributes["so"];
            int pagesize = TypeParse.ToInt(Attributes["pagesize"], 20);
            if (string.IsNullOrEmpty(cids))
                cids = ((Parser)Template).Attributes["channelid"];
            if (TypeParse.ToInt(cids) > Channels.SidepageChannelFactor) cids = "-1";
            // The result sits inside a JavaScript string literal, and the '+p+' break splices the
            // function's page argument in at run time. With no cids attribute, the template's
            // channelid is used, and an id above Channels.SidepageChannelFactor becomes -1.
            return base.GetPostPage() + "?p='+p+'&s=" + pagesize + "&c=" + cids + "&r=" + re + "&so=" + so + "&t=" + (tt ? "1" : "0"); ;
        }

        protected override Script CreateFunction()
        {
            return new Script("imglist" + ID, new string[] { "p" });
        }

        protected override object CreateObject(Meta.Generating.Tags.DynamicQuery query, ref string errMsg)
        {
            int take = TypeParse.ToInt(query.CurrentRequest["s"], 20);
            int re = TypeParse.ToInt(query.CurrentRequest["r"]);
            // A negative r means no extra id filter and gives an empty array.
            int[] res = re <= -1 ? new int[] { } : new int[] { re };
            SortOrder o = new SortOrder();
            string so = query.CurrentRequest["so"];
            if (!string.IsNullOrEmpty(so))
            {
                string[] names = so.Split(',');
                foreach (string s in names)
                {
                    // Each comma-separated sort field ending in desc, in any case, sorts
                    // descending with those four letters cut off; for example, "addtimedesc" sorts
                    // by addtime descending.
                    if (s.ToLower().EndsWith("desc"))
                        o.AddField(s.Substring(0, s.Length - 4), SortOrderType.Desc);
                    else o.AddField(s);
                }
            }
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            pageUrlFormat = "javascript:" + query["fun"];
            string c = query.Get("c");
            string[] ss = c.Split(',');
            int[] cids = new int[ss.Length];
            for (int i = 0; i < ss.Length; i++)
            {
                int x = TypeParse.ToInt(ss[i]);
                cids[i] = x;
            }
            bool bTitle = query.CurrentRequest["t"] == "1";
            string where = "hasimage=1";
            // Title images count only when the t flag is set and the configured dbtype is
            // sqlserver, since the extra condition uses the convert function.
            if (bTitle&&MetaConfig.GetSection("data").Get("dbtype").ToLower()=="sqlserver") where += " or convert(int,titleimage)>0";
            ObjectSet os = Accessor.GetContents("art", -1, cids, res, DateTime.MinValue, DateTime.MinValue,where,
                pageIndex, take, o);
            // This is ceiling division: 41 items at 20 per page give 40/20+1 = 3 pages, and 0
            // items give -1/20+1 = 1 because integer division truncates toward zero.
            pageCount = (os.TotalCount - 1) / take + 1;
            totalCount = os.TotalCount;
            return os.List;
        }
    }
}
