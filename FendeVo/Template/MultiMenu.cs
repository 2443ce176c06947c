/*
 * Builds a two-level menu: each visible channel listed for the id is paired with the visible
 * channels listed under its own id, and a 1-based index is stored on the channel.
 */
using System.Collections.Generic;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;

namespace FendeVo.Template
{
    public class MultiMenu : MultiList
    {
        public MultiMenu(string expression) : base(expression) { }
        public MultiMenu(string att, string par) : base(att, par) { }

        protected override object[] GetProvider()
        {
            // Only the value -8 falls back to the template's channelid, so an explicit -1 on the
            // tag is used as given.
            int channelId = Attributes.GetInt("channelId",-8);
            if(channelId==-8)
            {
                channelId = Template.Attributes.GetInt("channelid");
            }
            List<Channel> list = ChannelManager.GetChannels(channelId, DisplayStyle.Visible);
            object[] result = new object[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                object[] tem = new object[2];
                Channel c = list[i];
                c["index"] = (i + 1).ToString();
                tem[0] = c;
                List<Channel> nest = ChannelManager.GetChannels(c.ChannelId, DisplayStyle.Visible);
                tem[1] = nest;
                result[i] = tem;
            }
            return result;
        }
    } 
}
