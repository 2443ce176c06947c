/*
 * Builds an RSS feed from the first page of up to 20 approved items in a channel. It uses the
 * channel's content type, or the first configured type when the channel isn't found.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Portal.Channels;
using FendeVo.Configuration;

namespace FendeVo
{
    public class FeedsManager
    {
        public static Feed GetFree(int channelId)
        {
            Channel cn = ChannelManager.GetChannel(channelId);
            // At least one content type must be configured, because Items[0] is read before the
            // channel is checked.
            ContentType coll = ContentConfiguration.GetConfig.Items[0];
            if (cn != null)
            {
                coll = ContentConfiguration.GetConfig.Get(cn.ContentType);
            }
            if (coll == null)
                return null;
            List<object> ols = Contents.GetContents(coll.Code, channelId,ApproveState.Allow, 1, 20).List;
            List<Content> list = new List<Content>();
            foreach (object o in ols)
            {
                list.Add(o as Content);
            }
            RssWriter rss = new RssWriter(list, cn);
            // The feed date is the Dateline of the last item in the returned list, or the current
            // time when the list is empty.
            DateTime dt = list.Count > 0 ? list[list.Count - 1].Dateline : DateTime.Now;
            return new Feed(dt, rss.ToString());
        }
    }
}
