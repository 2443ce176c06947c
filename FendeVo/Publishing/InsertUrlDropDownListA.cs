/*
 * Fills an insert drop-down, when it is constructed, with one item per channel in the order
 * ChannelManager returns them, each valued by its channel id, and then one fixed item.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;

namespace FendeVo.Publishing
{
    public class InsertUrlDropDownListA : InsertDropDownList
    {
        public InsertUrlDropDownListA()
        {
            List<Channel> list = ChannelManager.GetChannels();
            foreach (Channel item in list)
            {
                Items.Add(GetBar(item));
            }
            // This fixed entry is added after the loop, so it always comes last, even when there
            // are no channels.
            Items.Add(new ListItem("当前", "[@:?]"));
        }

        private ListItem GetBar(Channel c)
        {
            // For example, channel 12 gives the value "[@u:12]".
            return new ListItem(c.ChannelName, "[@u:" + c.ChannelId.ToString() + "]");
        }

    }
}
