/*
 * Supplies the statistics object that ChannelStatistical.ToCount builds for the tag's channelID,
 * with no fallback to the template's channel.
 */
using Meta.Portal.Channels;
using Meta.Portal.Tags;
namespace FendeVo.Template
{
    public class Total : DataView
    {
        public Total(string expression) : base(expression) { }
        public Total(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            int channelId= Attributes.GetInt("channelID");
            return ChannelStatistical.ToCount(channelId);
        }
    }

}
