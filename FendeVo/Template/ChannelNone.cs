/*
 * Outputs the tag's default attribute text only when no channel is known, and an empty string
 * otherwise. The tag's channelid is used unless it is negative, in which case the template's is
 * used; only exactly -1 after that fallback yields the text.
 */
using Meta.Portal.Tags;
using Meta.Portal;
using FendeVo.Configuration;
using Meta.Portal.Channels;
namespace FendeVo.Template
{
    public class ChannelNone : Tag
    {
        public ChannelNone(string expression)
            : base(expression)
        {
        }
        public ChannelNone(string att, string par)
            : base(att, par)
        { }

        public override string ToHtmlText()
        {
            int channelId = Attributes.GetInt("channelid");
            if (channelId < 0)
            {
                channelId = Template.Attributes.GetInt("channelid");
            }
            if (channelId == -1)
            {
                return Attributes.GetDefaultAttribute;
            }
            return "";
        }
    }
}
