/*
 * Tag that renders a channel's Url, taking the channel id from its own channelid attribute or else
 * from the template's.
 */
using Meta.Portal.Channels;

namespace Meta.Portal.Tags
{
    public class Url : Tag
    {
        public Url(string expression) : base(expression) { }

        public Url(string expression, string inner) : base(expression, inner) { }

        public override string ToHtmlText()
        {
            int id = Attributes.GetInt("channelid");
            // When the tag's own value is -1, the template's attribute is used; an unknown id
            // renders an empty string.
            if (id == -1)
            {
                id = Template.Attributes.GetInt("channelid");
            }


            Channel ch = ChannelManager.GetChannel(id);
            if (ch != null)
            {
                return ch.Url;
            }

            return "";
        }
    }
}
