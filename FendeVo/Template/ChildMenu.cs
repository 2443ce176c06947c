/*
 * Lists the visible channels ChannelManager returns for the tag's channelId, or for the template's
 * when the tag gives -1. When nothing is listed for that id, it retries with the channel's parent
 * id, so a channel with nothing under it shows its parent's list.
 */
using System.Collections.Generic;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;

namespace FendeVo.Template
{
    public class ChildMenu : DataList
    {
        public ChildMenu(string expression): base(expression)
        { }
        public ChildMenu(string att, string par): base(att, par)
        { }

        protected override object GetProvider()
        {
            int channelId = Attributes.GetInt("channelId");
            int defaultid = Attributes.GetInt("default");
            
            if (channelId == -1)
            {
                channelId = Template.Attributes.GetInt("channelId");
            }

            // The result is empty only when default and channel id are both -1; otherwise the
            // lookup runs even with channel id -1.
            if (defaultid == -1 && channelId == -1)
            {
                return new List<Channel>();
            }

            List<Channel> list = ChannelManager.GetChannels(channelId, DisplayStyle.Visible);
            if (list.Count == 0)
            {
                Channel c = ChannelManager.GetChannel(channelId);
                if (c != null)
                {
                    if (c.ParentId > -1)
                    {
                        channelId = c.ParentId;
                    }
                }
                list = ChannelManager.GetChannels(channelId, DisplayStyle.Visible);
            }
            return list;
        }
    } 
}
