/*
 * Supplies the items for a data-list tag from stored links, and counts traffic that arrives from
 * those links. GetProvider reads comma-separated group ids from gIds and collects each group's
 * page of links, stopping once pagesize items are gathered across all groups. It then registers a
 * "link_traffic" callback whose query carries the browser's document.referrer. GetCallbackResult
 * answers that callback: it credits one visit to the first link whose URL the referrer starts
 * with.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Meta;
using Meta.Generating.Tags;
using Meta.Data;
using Meta.Web;
using Meta.Generating;

namespace Meta.Plugin
{
    public class Links : Meta.Generating.Tags.DataList, ICallback
    {
        public Links()
            : base("")
        {

        }
        public Links(string expression)
            : base(expression)
        {
        }

        public Links(string att, string par)
            : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            int pagesize = this.Attributes.GetInt("pagesize");
            int pagei = this.Attributes.GetInt("pageIndex");
            string group = this.Attributes["gIds"];

            // A missing or non-positive pagesize becomes 1000, and pageIndex becomes 1.
            if (pagesize < 1)
            {
                pagesize = 1000;
            }
            if (pagei < 1)
            {
                pagei = 1;
            }

            List<object> items = new List<object>();

            if (string.IsNullOrEmpty(group))
            {
                group = "-1";
            }

            foreach (string s in group.Split(','))
            {
                int gid = TypeParse.ToInt(s);
                // Only non-negative ids are queried, except when the whole attribute is "-1",
                // which passes -1 to GetLinks.
                if (gid > -1 || group == "-1")
                {
                    ObjectSet os = LinkAccess.GetLinks(gid, 1, pagei, pagesize);
                    foreach (object o in os.List)
                    {
                        // The cap applies across all groups, and pageIndex is applied to each
                        // group separately. With pagesize 10, if the first group yields 8 links
                        // and the next yields 6, only the first 2 of the second group are kept.
                        if (items.Count >= pagesize)
                        {
                            // The tracking script is registered on both exit paths.
                            DynamicCreater.AddTrack(this, Template, "link_traffic", "?ref='+document.referrer+'");
                            return items;
                        }

                        items.Add(o);
                    }
                }
            }



            DynamicCreater.AddTrack(this, Template, "link_traffic", "?ref='+document.referrer+'");

            return items;
        }

        public string GetCallbackResult(HttpRequest request)
        {
            string refers = request["ref"];
            if (!string.IsNullOrEmpty(refers))
            {
                ObjectSet os = LinkAccess.GetLinks();
                foreach (Link l in os.List)
                {
                    // This is a case-insensitive prefix match, and the break stops after the first
                    // matching link.
                    if (refers.StartsWith(l.Url, StringComparison.OrdinalIgnoreCase))
                    {
                        l.Traffic++;
                        LinkAccess.Access(l, ActionType.Update);
                        break;
                    }
                }

            }
            return "";
        }



    }
}
