/*
 * A drop-down of URL tags. It holds one entry per channel from Channels.GetChannels, followed by a
 * localized "default" entry whose value is "[@:?]".
 */
using System.Collections.Generic;
using System.Text;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class InsertUrlDropDownList : InsertDropDownList
    {
        public InsertUrlDropDownList()
        {
            List<Channel> channels = Channels.GetChannels();
            foreach (Channel c in channels)
            {
                Items.Add(GetBar(c));
            }

            Items.Add(new System.Web.UI.WebControls.ListItem(ResourceLoader.GetString("default"),"[@:?]"));
        }

        private System.Web.UI.WebControls.ListItem GetBar(Channel c)
        {
            // A channel with id 5 gets the value "[@u:5]", with its name as the label.
            return new System.Web.UI.WebControls.ListItem(c.ChannelName, "[@u:" + c.ChannelId + "]");
        }
    }
}
