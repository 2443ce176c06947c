/*
 * Supplies one channel to the data view, looked up by the tag's channelid or, when that is
 * negative, by the template's channelid; whatever ChannelManager.GetChannel returns for that id
 * becomes the provider.
 */
using Meta.Portal;
using Meta.Portal.Tags;
using FendeVo.Configuration;
using Meta.Portal.Channels;

namespace FendeVo.Template
{
    public class ChannelTag : DataView
    {

        public ChannelTag(string expression)
            : base(expression)
        { }
        public ChannelTag(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            int channelId = Attributes.GetInt("channelid");
            if (channelId < 0)
            {
                channelId = Template.Attributes.GetInt("channelid");
            }
            return ChannelManager.GetChannel(channelId);
        }
    }

}
