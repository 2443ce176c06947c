/*
 * Template tag that feeds a page of brands to a data list and writes paging facts back into the
 * template. GetProvider reads the channel, sort, group, recommend and paging attributes and
 * fetches the brands. It sets channelname and totalcount. When "more" is on, it follows the
 * template's page index and works out pagecount and HasMorePages.
 */
using System.Web.UI;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal.Tags;
using FendeVo.Products;
using Meta.Portal.Channels;
using Meta.Web.Common;
namespace FendeVo.Template
{
    public class BrandListTag : DataList
    {
        public BrandListTag(string expression)
            : base(expression)
        {
        }

        public BrandListTag(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            int channelId = Template.Attributes.GetInt("channelId");
            Channel ch = ChannelManager.GetChannel(channelId);
            if (ch != null)
            {
                this.Template.Attributes["channelname"] = ch.ChannelName;
            }
            bool MoreInfo = Attributes.GetBool("more");
            int pmax = Attributes.GetInt("pagecount");
            int pidx = Attributes.GetInt("pageindex");
            // Page index and page size below 1 are raised to 1.
            if (pidx < 1)
                pidx = 1;
            // In paged mode the template's current page index replaces the pageindex attribute.
            if (MoreInfo)
            {
                pidx = Template.PageIndex;
            }
            int psize = Attributes.GetInt("pagesize");
            if (psize < 1)
                psize = 1;
            int recommend = Attributes.GetInt("recommend");
            int sortid = Attributes.GetInt("sortid");
            int groupId = Attributes.GetInt("groupID");
            ObjectSet os = Brands.GetBrands(sortid,groupId,recommend,pidx, psize);
            this.Template.Attributes["totalcount"] = os.TotalCount.ToString();
            int lastPageIndex;
            if (MoreInfo)
            {
                // A pagecount of -1 means use the channel's page count.
                if (pmax == -1 && ch != null)
                    pmax = ch.PageCount;
                if (pmax > 1)
                {
                    // Pages needed, rounded up: 23 brands at pagesize 10 give 2 with remainder 3,
                    // so lastPageIndex is 3, and pmax is capped there.
                    lastPageIndex = os.TotalCount / psize;
                    if (os.TotalCount % psize > 0)
                        lastPageIndex++;
                    if (pmax > lastPageIndex)
                        pmax = lastPageIndex;

                }
                if (pmax > 1 && pmax > Template.PageIndex)
                    Template.HasMorePages = true;
                Template.Attributes["pagecount"] = pmax.ToString();
                // Past page 100 no further pages are offered, whatever pmax says.
                if (Template.PageIndex > 100)
                    Template.HasMorePages = false;
            }
            return os.List;
        }

 
    }
}
