/*
 * Renders a paged content list that loads by client callback. SetAttributes posts the item format,
 * the pager format and a page-function template, and can register the first load on body load.
 * GetPostPage turns the tag attributes into query parameters, first resolving the channel ids when
 * none are given. The page number and args are spliced in by the generated JavaScript function
 * ID_list(p, args). CreateObject parses those parameters back, queries the contents and fills the
 * inherited paging fields pageIndex, pageCount, totalCount and pageUrlFormat.
 */
using System; 
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Diagnostics;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// 动态内容列表
    /// </summary>
    public class DListA : DynamicDataList
    {
        public DListA() : base("") { }
        public DListA(string expression) : base(expression) { }
        public DListA(string att, string par) : base(att, par)
        {
            this.format = par;
        }

        private string format;
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override Type GetTagTypeForChildObject()
        {
            // Child tags inside this list are handled as View tags.
            return typeof(View);
        }

        protected override void SetAttributes()
        {
            string pager = Attributes["Pager"];
            string fun = Attributes["fun"];
            this.format = Contexts.Replace(this.format, this.Template);
            pager = Contexts.Replace(pager, this.Template);
            PostData.Add("format", this.format);
            PostData.Add("pager", pager);
            if (string.IsNullOrEmpty(fun))
            {
                // The default page function reloads this list with the current query string turned
                // into extra arguments. The {0} placeholder is left in the string for the pager to
                // fill with a page number.
                PostData.Add("fun", this.ID + "_list({0},location.search.replace('?','&'))");
            }
            else
            {
                PostData.Add("fun", fun);
            }
            if (Attributes.GetBool("load"))
            {
                // With load on, page 1 is requested as soon as the body loads; otherwise the list
                // stays empty until the function is called.
                Template.Script.RegisterBodyOnLoad("loaddata_" + this.ID, this.ID + "_list(1,location.search.replace('?','&'))");
            }
        }

        protected override string GetPostPage()
        {
            string atype = Attributes["atype"];
            string type = Attributes["type"];
            string cids = Attributes["cids"];
            string days = Attributes["days"];
            string sid = Attributes["sid"];
            string so = Attributes["so"];
            int pagesize = TypeParse.ToInt(Attributes["pagesize"], 20);

            if (string.IsNullOrEmpty(cids))
            {
                // Without explicit cids, the channels are taken from the template's channelid.
                // When name is set, every channel with that name under this channel is collected
                // into a comma list, such as "3,7,12"; otherwise the channel id itself is used.
                int channelId = Template.Attributes.GetInt("channelid");
                string name = Attributes["name"];
                if (!string.IsNullOrEmpty(name))
                {
                    List<Channel> channels = Channels.GetChannelsByName(channelId, name);
                    for (int i = 0; i < channels.Count; i++)
                    {
                        cids = cids + (i > 0 ? "," : "") + channels[i].ChannelId;
                    }
                }
                else
                {
                    cids = channelId.ToString();
                }
            }
            // An id above SidepageChannelFactor is replaced by "-1" before the query is built.
            if (TypeParse.ToInt(cids) > Channels.SidepageChannelFactor)
            {
                cids = "-1";
            }

            // The URL is emitted inside a single-quoted JavaScript string. The '+p+args+'
            // fragments therefore splice in the runtime parameters of the ID_list function, and
            // args already starts with "&".
            string url = base.GetPostPage() + "?p='+p+args+'&s=" + pagesize;
            if (!string.IsNullOrEmpty(type)) url = url + "&t=" + type;
            if (!string.IsNullOrEmpty(atype)) url = url + "&at=" + atype;
            if (!string.IsNullOrEmpty(cids)) url = url + "&c=" + cids;
            if (!string.IsNullOrEmpty(days)) url = url + "&d=" + days;
            if (!string.IsNullOrEmpty(so)) url = url + "&so=" + so;
            if (!string.IsNullOrEmpty(sid)) url = url + "&sid=" + sid;
            return url;
        }

        protected override Script CreateFunction()
        {
            return new Script(this.ID + "_list", "p", "args");
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            try
            {
                // Each value here is read from the query built by GetPostPage: s, so, d, sid, at,
                // t and c.
                int pagesize = TypeParse.ToInt(query.CurrentRequest["s"], 20);

                SortOrder order = new SortOrder();
                string so = query.Get("so");
                if (!string.IsNullOrEmpty(so))
                {
                    string[] sorts = so.Split(',');
                    foreach (string sort in sorts)
                    {
                        if (sort.ToLower().EndsWith("desc"))
                        {
                            order.AddField(sort.Substring(0, sort.Length - 4), SortOrderType.Desc);
                        }
                        else
                        {
                            order.AddField(sort);
                        }
                    }
                }

                int days = TypeParse.ToInt(query.Get("d"));
                pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
                // The posted fun template becomes the pager's link format, so each page link calls
                // the same JavaScript function.
                pageUrlFormat = "javascript:" + query["fun"];
                int sid = TypeParse.ToInt(query.Get("sid"));
                string atype = query.Get("at");
                string type = query.Get("t");
                string scid = query.Get("c");

                // Each comma-separated channel id is parsed separately. For example, "3,7" gives
                // the array {3, 7}.
                string[] _cids = scid.Split(',');
                int[] cids = new int[_cids.Length];
                for (int i = 0; i < _cids.Length; i++)
                {
                    int c = TypeParse.ToInt(_cids[i]);
                    cids[i] = c;
                }

                DateTime dStart = DateTime.MinValue;
                DateTime dEnd = DateTime.MinValue;
                // A positive day count limits results to the last that many days, ending now.
                // Otherwise both bounds stay at MinValue.
                if (days > 0)
                {
                    dStart = DateTime.Now.AddDays(-days);
                    dEnd = DateTime.Now;
                }

                ObjectSet set = Accessor.GetContentsByAdmin(type, atype, cids, sid, dStart, dEnd, pageIndex, pagesize, order);

                PluginItem item = ContentConfig.GetConfig().Get(type);
                // Extended data is loaded item by item, and only when the plugin configuration for
                // this content type allows extension.
                if (item.AllowExtend)
                {
                    foreach (Content content in set.List)
                    {
                        content.LoadExtendData();
                    }
                }
                // Round-up page count: 45 items at size 20 gives 44/20 + 1 = 3 pages. Zero items
                // gives -1/20 + 1 = 1, because integer division truncates toward zero.
                pageCount = (set.TotalCount - 1) / pagesize + 1;
                totalCount = set.TotalCount;
                return set.List;
            }
            catch (Exception ex)
            {
                // Any failure is logged and a null list is returned, leaving the paging fields as
                // they were.
                Log.WriteErrorX(ex.ToString());
                return null;
            }
        }
    }
}
