/*
 * Adds a FreeTextBox toolbar drop-down that inserts channel link tokens into the editor. The
 * constructor adds one item per channel, whose value is "[@u:" plus the channel id plus "]", and a
 * final fixed "[@:?]" item.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Meta.Portal.Channels;

namespace FendeVo.Publishing
{
    public class InsertUrlDropDownList : FreeTextBoxControls.ToolbarDropDownList
    {
        public InsertUrlDropDownList()
            : base("插入地址")
        {
            // On selection, the client script passes the chosen option's value to the editor's
            // InsertHtml.
            ScriptBlock = "this.ftb.InsertHtml(this.list.options[this.list.options.selectedIndex].value);";
            CommandIdentifier = "insertTag";

            List<Channel> cns = ChannelManager.GetChannels();

            foreach (Channel channel in cns)
            {
                Items.Add(GetBar( channel));
            }

            Items.Add(new FreeTextBoxControls.ToolbarListItem("当前", "[@:?]"));
        }

        private FreeTextBoxControls.ToolbarListItem GetBar(Channel c)
        {
            return new FreeTextBoxControls.ToolbarListItem(c.ChannelName, "[@u:"+c.ChannelId.ToString()+"]");
        }
    }
}
