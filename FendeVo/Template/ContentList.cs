/*
 * Fetches one page of contents for one or more channels, filtered by special, recommendation,
 * recent days and content type, and ordered by sortorder. Before the query it writes channelname
 * and parentname into the template attributes, and afterwards totalcount. In more mode it also
 * sets pagecount and HasMorePages so the template can render paging. Channel ids, page and content
 * type fall back to the template's values where the tag gives none.
 */
using System;
using System.Collections.Generic;
using FendeVo.Configuration;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace FendeVo.Template
{
    public class ContentList : DataList
    {
        public ContentList(string expression)
            : base(expression)
        { }
        public ContentList(string att, string par)
            : base(att, par)
        { }
        protected override object GetProvider()
        {
            // get channel id
            int channelId = Template.Attributes.GetInt("channelId");
            // A channel with ParentId -1 or less uses its own name as parentname; a parent id that
            // finds no channel leaves parentname unchanged.
            Channel c = ChannelManager.GetChannel(channelId);
            if (c != null)
            {
                Template.Attributes["channelname"] = c.ChannelName;
                if (c.ParentId > -1)
                {
                    Channel p = ChannelManager.GetChannel(c.ParentId);
                    if (p != null)
                    {
                        Template.Attributes["parentname"] = p.ChannelName;
                    }
                }
                else {
                    Template.Attributes["parentname"]=c.ChannelName;
                }
            }

            //# 专题
            int specialId = Attributes.GetInt("specialId");
            if (specialId == -1)
            {
                specialId = Template.Attributes.GetInt("specialId");
            }

            bool more = Attributes.GetBool("more");
            int pagecount = Attributes.GetInt("pagecount");
            int pageindex = Attributes.GetInt("pageindex");
            if (pageindex < 1)
            {
                pageindex = 1;
            }
            // In more mode the template's current page replaces any pageindex attribute.
            if (more)
            {
                pageindex = Template.PageIndex;
            }
            int pagesize = Attributes.GetInt("pagesize");
            if (pagesize < 1)
            {
                pagesize = 1;
            }
            string cids = Attributes["channelids"];
            if (string.IsNullOrEmpty(cids))
            {
                cids = channelId.ToString();
            }
            // int.Parse throws for an empty or non-numeric item, as in "3,,5", and that error is
            // not caught here.
            string[] idTexts = cids.Split(',');
            int[] channelIds = new int[idTexts.Length];
            for (int i = 0; i < idTexts.Length; i++)
            {
                channelIds[i] = int.Parse(idTexts[i]);
            }

            int[] recommendIds = new int[0];

            int rid = Attributes.GetInt("recommend");

            if (rid > -1)
            {
                recommendIds = new int[] { rid };
            }
            SortOrder so = new SortOrder();

            string sortorder = Attributes["sortorder"];
            if (!string.IsNullOrEmpty(sortorder))
            {
                // An item ending in desc, in any case, loses those four letters and sorts
                // descending. For example, "adddate,hitsdesc" adds adddate with no explicit order
                // and hits descending.
                string[] pros = sortorder.Split(',');
                foreach (string item in pros)
                {
                    if (item.ToLower().EndsWith("desc"))
                    {
                        so.AddProperty(item.Substring(0, item.Length - 4), SortOrderType.Descending);
                    }
                    else
                    {
                        so.AddProperty(item);
                    }
                }
            }

            int days = Attributes.GetInt("days");
            string contentType = Attributes["contenttype"];

            DateTime from = DateTime.MinValue;
            DateTime to = DateTime.MinValue;
            // With days at 0 or less, both bounds stay DateTime.MinValue; with days 7 the range
            // runs from seven days ago to now.
            if (days > 0)
            {
                from = DateTime.Now.AddDays(-days);
                to = DateTime.Now;
            }

            if (string.IsNullOrEmpty(contentType))
            {
                // Without a contenttype attribute, the template's numeric content type is mapped
                // to its code through ContentConfiguration.
                int contenttype = Template.Attributes.GetInt("contenttype");
                contentType = ContentConfiguration.Current.Get(contenttype).Code;
            }
            //-------- get contents -------
            ObjectSet os = Contents.GetContents(contentType, specialId, channelIds, recommendIds,
                from, to, pageindex, pagesize, so);
            Template.Attributes["totalcount"] = os.TotalCount.ToString();

            //- fix list count for more
            if (more)
            {
                // A pagecount of -1 takes the PageCount of the first listed channel.
                if (pagecount == -1)
                {
                    Channel firstChannel = ChannelManager.GetChannel(channelIds[0]);
                    if (firstChannel != null)
                    {
                        pagecount = firstChannel.PageCount;
                    }
                }

                if (pagecount > 1)
                {
                    // Caps pagecount at the real number of pages. Example: TotalCount 23 with
                    // pagesize 10 gives 2, plus 1 for the remainder, so 3; a pagecount of 5 then
                    // becomes 3.
                    int total = os.TotalCount / pagesize;
                    if (os.TotalCount % pagesize > 0)
                    {
                        total++;
                    }
                    if (pagecount > total)
                    {
                        pagecount = total;
                    }
                }

                if (pagecount > 1 && pagecount > Template.PageIndex)
                {
                    Template.HasMorePages = true;
                }
                Template.Attributes["pagecount"] = pagecount.ToString();
                // Past page 100 no further pages are offered, whatever pagecount says.
                if (Template.PageIndex > 100)
                {
                    Template.HasMorePages = false;
                }
            }

            return os.List;
        }
    } 
}
