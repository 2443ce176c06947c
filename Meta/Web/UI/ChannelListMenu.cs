/*
 * Context menu for a grid of channels. Each row hands its channel id to the menu, and the menu
 * renders eight items numbered 1 to 8. A postback brings back the chosen number and that id to
 * RaisePostBack. Most numbers redirect to a list, editor, parameter or permission page for the
 * channel. Flag 4 is the only one that changes data: it deletes the channel.
 */
using System.Web.UI;

using Meta.Contents;
using Meta.Controls;


namespace Meta.Web.UI
{
    public class ChannelListMenu : GridViewContextMenu
    {
        /// <summary>
        /// Each row yields exactly one argument, the channel id as text, which RaisePostBack reads
        /// back as args[0]. The data item is expected to be a Channel.
        /// </summary>
        protected override string[] ItemArguments(object dataItem)
        {
            Channel c = dataItem as Channel;
            return new string[] { c.ChannelId.ToString() };
        }

        /// <summary>
        /// flag is the number passed to CreateMenuItem in RenderContents, so the two lists must
        /// stay in step. A flag with no case falls through the switch and does nothing.
        /// </summary>
        protected override void RaisePostBack(int flag, string[] args)
        {
            int channelId = TypeParse.ToInt(args[0]);
            switch (flag)
            { 
                case 1:
                    // Moves up one level by listing the children of the row channel's grandparent.
                    // Example: row channel 7 under parent 3, whose ParentId is 1, redirects to
                    // channellist?pId=1. If the parent is top level (ParentId -1), the list URL
                    // gets no query at all.
                    Channel channel = Channels.GetChannel(channelId);
                    if (channel != null)
                        channel = channel.Parent;

                    if (channel != null)
                    {
                        string Url = Urls.GetUrl("channellist");
                        if (channel.ParentId > -1)
                            Url += "?pId=" + channel.ParentId;

                        MContext.Redirect(Url);
                    }
                    return;
                case 2:
                    MContext.Redirect(Urls.GetUrl("channellist") + "?pid=" + channelId);
                    return;
                case 3:
                    MContext.Redirect(Urls.GetUrl("channeleditor") + "?cid=" + channelId);
                    return;
                case 4:
                    // Deletion order: alter the channel as Delete, reset ChannelTree, clear the
                    // content accessor entry for the channel's content type, then raise
                    // OnDataChanged. The accessor step is skipped when ContentConfig has no entry
                    // for that content type.
                    Channel channel1 = Channels.GetChannel(channelId);
                    Channels.ChannelAltering(channel1, Meta.Data.ActionType.Delete);
                    ChannelTree.ResetTree();

                    PluginItem citem = ContentConfig.GetConfig().Get(channel1.ContentType);
                    if (citem != null)
                        Accessor.SetContents(citem.Code, channel1.ChannelId, 0);

                    OnDataChanged();

                    return;
                case 5:
                    MContext.Redirect(Urls.FormatUrl("childcontents", channelId));
                    return;
                case 6:
                    MContext.Redirect(Urls.FormatUrl("channelparams", channelId));
                    return;
                case 7:
                    MContext.Redirect(Urls.FormatUrl("channelpermissions", channelId));
                    return;
                case 8:
                    // A new channel is created as a sibling of the row: the editor gets the row
                    // channel's ParentId as pid, or no pid when the row is top level.
                    Channel c = Channels.GetChannel(channelId);

                    string url = Urls.GetUrl("channeleditor");
                    if (c.ParentId > -1)
                        url += "?pid=" + c.ParentId;

                    MContext.Redirect(url);
                    return;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            // Base output comes first, then three groups of items separated by hr. Item 1 appears
            // only when the current list's pid query value is above 0, that is, while a sub-list
            // is shown.
            int pId = MContext.GetIntFromQueryString("pid");

            writer.Write("<div>");
            if (pId > 0)
            {
                CreateMenuItem("返回上级", 1).RenderControl(writer);
            }
            CreateMenuItem("下级栏目", 2).RenderControl(writer);
            writer.Write("</div>");
            writer.Write("<hr/>");
            writer.Write("<div>");
            CreateMenuItem("新建", 8).RenderControl(writer);
            CreateMenuItem("设置", 3).RenderControl(writer);
            CreateMenuItem("删除", 4).RenderControl(writer);
            writer.Write("</div>");
            writer.Write("<hr/>");
            writer.Write("<div>");
            CreateMenuItem("多级内容模型", 5).RenderControl(writer);
            CreateMenuItem("扩展参数", 6).RenderControl(writer);
            CreateMenuItem("设置权限", 7).RenderControl(writer);
            writer.Write("</div>");
        }
    }
}
