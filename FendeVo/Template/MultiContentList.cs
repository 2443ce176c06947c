/*
 * Returns one entry per visible channel that ChannelManager lists for the template's channelId and
 * the tag's content type. Each entry is a two-element array of the channel and a page of its
 * contents. The contenttype attribute is used twice: as the key into
 * ContentConfiguration.Current.Items for the id passed to GetChannels, and as the code passed to
 * GetContents. All channels share the same page index, page size and sort order.
 */
using System;
using System.Collections.Generic;
using FendeVo.Configuration;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace FendeVo.Template
{
    public class MultiContentList : MultiList
    {
        public MultiContentList(string expression)
            : base(expression)
        {
        }
        public MultiContentList(string att, string par)
            : base(att, par)
        {
        } protected override object[] GetProvider()
        {
            // The channel's name is written to the template only when the id is -1 or more and the
            // channel exists.
            int channelId = Template.Attributes.GetInt("channelId");
            if (channelId > -1)
            {
                Channel c = ChannelManager.GetChannel(channelId);
                if (c != null)
                {
                    Template.Attributes["channelname"] = c.ChannelName;
                }
            }

            List<Channel> lists = ChannelManager.GetChannels(channelId, ContentConfiguration.Current.Items[Attributes["contenttype"]].ID, DisplayStyle.Visible);
            object[] result = new object[lists.Count];
            int pageindex = Attributes.GetInt("pageindex");
            if (pageindex < 1)
            {
                pageindex = 1;
            }
            int pagesize = Attributes.GetInt("pagesize");
            if (pagesize < 1)
            {
                pagesize = 1;
            }

            SortOrder so = new SortOrder();

            string sortorder = Attributes["sortorder"];
            if (!string.IsNullOrEmpty(sortorder))
            {
                string[] pros = sortorder.Split(',');
                foreach (string item in pros)
                {
                    // Items ending in desc, in any case, drop those letters and sort descending,
                    // as in ContentList.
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
            for (int i = 0; i < lists.Count; i++)
            {
                object[] tem = new object[2];
                // Each channel is fetched again by id; index 0 holds the channel and index 1 its
                // content list.
                Channel c = ChannelManager.GetChannel(lists[i].ChannelId);
                tem[0] = c;
                ObjectSet os = Contents.GetContents(Attributes["contenttype"], c.ChannelId, -1, pageindex, pagesize, so);
                tem[1] = os.List;
                result[i] = tem;
            }
            return result;
        }
    }
}
