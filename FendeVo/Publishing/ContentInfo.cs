/*
 * Renders every channel as nested HTML unordered lists. It starts from GetChannels(-1) and
 * recurses into each channel's Childs. Each item shows the channel name, its total post count and
 * its count of unprocessed posts, taken from ChannelStatistical.
 */
using System.Collections.Generic;
using Meta.Portal.Channels;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace FendeVo.Publishing
{
    public class ContentInfo : System.Web.UI.WebControls.Literal
    {
        public override void RenderControl(System.Web.UI.HtmlTextWriter writer)
        {
            List<Channel> list = ChannelManager.GetChannels(-1);
            writer.Write("<ul>");
            RenderList(writer, list);
            writer.Write("</ul>");

        }
        private void RenderList(HtmlTextWriter writer, List<Channel> list)
        {
            foreach (Channel c in list)
            {
                // If a channel fails, the rest of that channel's output, including its children,
                // is dropped, and rendering goes on with the next sibling.
                try
                {
                    ChannelStatistical s= ChannelStatistical.ToCount(c.ChannelId);
                    writer.Write("<li>" + c.ChannelName + "：共" + s.TotalPost + "," + s.TotalNotset + "未处理</li>");
                    if (c.Childs.Count > 0)
                    {
                        writer.Write("<ul>");
                        RenderList(writer, c.Childs);
                        writer.Write("</ul>");
                    }
                }
                catch { }
            }
        }
    }
}
