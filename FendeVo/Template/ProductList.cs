/*
 * Template tag data source for product lists. It reads channel, brand and sort ids from the
 * template's attributes, and paging, recommend and sort order from its own attributes. It queries
 * ProductManager.GetProducts and writes channelname, totalcount and pagecount back to the
 * template. When "more" is set it also drives the template's paging.
 */
using System;
using System.Collections.Generic;
using Meta.Portal.Tags;
using FendeVo.Products;
using Meta.Portal.Channels;

namespace FendeVo.Template
{
    public class ProductList : DataList
    {
        public ProductList(string expression)
            : base(expression)
        {
        }
        public ProductList(string att, string par)
            : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            int channelId = Template.Attributes.GetInt("channelId");
            Channel channel = ChannelManager.GetChannel(channelId);
            if (channel != null)
            {
                Template.Attributes["channelname"] = channel.ChannelName;
            }
            int sortId = Template.Attributes.GetInt("sortID");
            int brandId = Template.Attributes.GetInt("brandID");
            bool more = Attributes.GetBool("more");
            int pagecount = Attributes.GetInt("pagecount");
            int pageIndex = Attributes.GetInt("pageindex");
            // Page index and page size are forced to at least 1. With "more", the template's
            // current page replaces the attribute's page index.
            if (pageIndex < 1) pageIndex = 1;
            if (more) pageIndex = Template.PageIndex;
            int pageSize = Attributes.GetInt("pagesize");
            if (pageSize < 1) pageSize = 1;
            int recommend = Attributes.GetInt("recommend");
            Meta.Web.Common.SortOrder so = new Meta.Web.Common.SortOrder();
            // Entries are comma-separated. An entry ending in "desc" (any case) loses its last
            // four characters and is sorted descending, e.g. "hitsdesc" becomes "hits"; other
            // entries are added without a direction.
            string sort = Attributes["sortorder"];
            if (!String.IsNullOrEmpty(sort))
            {
                string[] sorts = sort.Split(',');
                foreach (string s in sorts)
                {
                    if (s.ToLower().EndsWith("desc"))
                    {
                        so.AddProperty(s.Substring(0, s.Length - 4), Meta.Web.Common.SortOrderType.Descending);
                    }
                    else
                    {
                        so.AddProperty(s);
                    }
                }
            }

            Meta.Web.Common.ObjectSet os = ProductManager.GetProducts(channelId, brandId, sortId, recommend, pageIndex, pageSize, so);
            Template.Attributes["totalcount"] = os.TotalCount.ToString();
            if (more)
            {
                // A pagecount of -1 falls back to the channel's own PageCount.
                if (pagecount == -1 && channel != null)
                {
                    pagecount = channel.PageCount;
                }
                if (pagecount > 1)
                {
                    // Caps pagecount at the real number of pages: 45 items at size 10 give 4 pages
                    // plus 1 for the remainder, so 5, and a pagecount of 8 becomes 5.
                    int count = os.TotalCount / pageSize;
                    if (os.TotalCount % pageSize > 0) count++;
                    if (pagecount > count) pagecount = count;
                }

                if (pagecount > 1 && pagecount > Template.PageIndex)
                {
                    Template.HasMorePages = true;
                }
                Template.Attributes["pagecount"] = pagecount.ToString();
                // Past page 100 the template never reports more pages.
                if (Template.PageIndex > 100)
                {
                    Template.HasMorePages = false;
                }
            }

            return os.List;
        }

    }
}
