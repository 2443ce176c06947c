/*
 * A template data tag that returns a page of image articles. It reads the tag's attributes, falls
 * back to the enclosing template's attributes for the channel and special ids, builds the channel,
 * recommend and sort filters, and queries ArticleAccess.GetImageArticles.
 */
using System.Collections.Generic;

using FendeVo.Articles;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace FendeVo.Template
{
    public class ImageArt : DataList
    {
        #region Constructor

        public ImageArt(string expression) : base(expression) { }
        public ImageArt(string att, string par) : base(att, par) { }

        #endregion

        protected override object GetProvider() 
        {
            // The channel id is read only from the template's attributes, never from the tag
            // itself.
            int channelId = Template.Attributes.GetInt("channelId");
            Channel channel = ChannelManager.GetChannel(channelId);

            int specialId = Attributes.GetInt("specialId");
            // A tag value of -1 defers to the template's specialId.
            if (specialId == -1)
                specialId = Template.Attributes.GetInt("specialId");

            int index = Attributes.GetInt("pageindex");
            // Index and size are clamped to at least 1, so a missing or zero pagesize gives one
            // item per page.
            if (index < 1)
                index = 1;

            int size = Attributes.GetInt("pagesize");
            if (size < 1)
                size = 1;

            string channelIdArr = Attributes["channelids"];
            // Without channelids the template's single channel is used. "3,7" becomes [3, 7]; an
            // empty entry such as "3,,7" makes int.Parse throw.
            if (string.IsNullOrEmpty(channelIdArr))
                channelIdArr = channelId.ToString();
            string[] ss = channelIdArr.Split(',');
            int[] channelIds = new int[ss.Length];
            for (int i = 0; i < ss.Length; i++) {
                channelIds[i] = int.Parse(ss[i]);
            }

            int recommend = Attributes.GetInt("recommend");
            // A negative recommend is passed as an empty array instead of a one-value filter.
            int[] recommends = recommend > -1 ? new int[] { recommend } : new int[0];

            SortOrder sorder = new SortOrder();
            string sortOrder = Attributes["sortorder"];
            if (!string.IsNullOrEmpty(sortOrder))
            {
                string[] arr = sortOrder.Split(',');
                foreach (string item in arr)
                {
                    // The "desc" suffix check ignores case. For example, "TotalViewDesc,Dateline"
                    // adds TotalView descending and then Dateline with AddProperty's default
                    // direction.
                    if (item.ToLower().EndsWith("desc"))
                        sorder.AddProperty(item.Substring(0, item.Length - 4), SortOrderType.Descending);
                    else
                        sorder.AddProperty(item);
                }
            }

            ObjectSet contents = ArticleAccess.GetImageArticles(specialId, channelIds, recommends, index, size, sorder);
            // Only the item list is returned; the total count is discarded.
            return contents.List;
        }
    }
}
