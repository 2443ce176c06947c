/*
 * Builds an RSS feed from approved contents for one channel, or for the whole site when the
 * channel is not found. It returns the feed text together with a timestamp.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Diagnostics;

namespace Meta.Contents
{
    public class FeedsManager
    {
        public static Feed GetFree(int channelId)
        {
            try
            {
                Channel channel = Channels.GetChannel(channelId);
                // The first configured plugin is the default. With no configured items this
                // indexing throws, and the catch turns that into a null result.
                PluginItem pluginItem = ContentConfig.GetConfig().Items[0];

                // A found channel switches to the plugin for its content type. An unknown id
                // becomes -1 for site-wide contents, and RssWriter then gets a null channel.
                if (channel != null)
                {
                    pluginItem = ContentConfig.GetConfig().Get(channel.ContentType);
                }
                else
                {
                    //全站
                    channelId = -1;
                }

                if (pluginItem == null)
                {
                    return null;
                }

                ObjectSet data = Accessor.GetContents(pluginItem.Code, channelId, ApproveState.Approval, 1, 20);

                List<Content> list = new List<Content>();
                foreach (object item in data.List)
                {
                    list.Add(item as Content);
                }

                RssWriter rss = new RssWriter(list, channel);
                // The timestamp is the Dateline of the last listed item, or the current time when
                // the list is empty.
                DateTime datetime = list.Count > 0 ? list[list.Count - 1].Dateline : DateTime.Now;
                return new Feed(datetime, rss.ToString());
            }
            catch (Exception e)
            {
                // Any failure is logged, and the caller gets null instead of an exception.
                Log.WriteErrorX(e.ToString());
                return null;
            }
        }
    }
}
