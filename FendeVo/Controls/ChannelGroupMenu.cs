/*
 * Renders a two-level channel menu as nested lists. Each visible channel under ParentID becomes a
 * clickable heading, and a channel with children also gets a sublist of links that starts shown or
 * hidden. OnPreRender registers the showUL script once per control type. RenderContents writes the
 * markup and registers the client array channelgroupmenu, which lists every sublist id. showUL
 * walks that array to show one sublist and hide the rest. The sublist holding the channel named in
 * the query string, or that channel's parent, starts expanded.
 */
using System;
using System.Web;
using System.Net.Sockets;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
    public class ChannelGroupMenu : WebControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
        /// <summary>
        /// Comma-separated, quoted codes of the channels that have children, built while rendering
        /// and emitted as the channelgroupmenu array; for example, codes a and b give 'a','b'.
        /// </summary>
        string array="";
        /// <summary>
        /// Client function that shows the element whose id matches and hides every other id in
        /// channelgroupmenu; ids with no element on the page are skipped.
        /// </summary>
        string script = "<script type='text/javascript'>\r\n"
                        +"function showUL(id)\r\n"
                        +"{ \r\n\r\n"

                        +"   for ( i=0;i<channelgroupmenu.length;i++)\r\n"
                        +"    {\r\n"
                        +"        var p=document.getElementById(channelgroupmenu[i]);\r\n"
                        +"        if ( p)\r\n"
                        +"        { \r\n"
                        +"            if ( channelgroupmenu[i]==id)\r\n"
                        +"                p.style.display='block';\r\n"
                        +"            else\r\n"
                        +"                p.style.display='none';\r\n"
                        +"        }\r\n"
                        +"    }\r\n"
                        +"    }\r\n"
                        + "</script>";
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Keyed by the type's full name, so several instances on one page register the script
            // only once.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script);
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<Channel> index=ChannelManager.GetChannels(ParentID, DisplayStyle.Visible);            
            writer.Write("<ul>");
            // Channel id selected by the current request, used to decide which sublist starts
            // expanded.
            int cid = Utils.ToInt(Page.Request.QueryString[QueryKey]);
            Channel cid_child = ChannelManager.GetChannel(cid);
            foreach (Channel channel in index)
            {
                writer.Write("<li><span onclick=showUL('" + channel.ChannelCode + "')>" + channel.ChannelName + "</span>");
                List<Channel> childs = channel.Childs;
                if (childs.Count > 0)
                {
                    if (array.Length > 0)
                    {
                        array += ",";
                    }
                    array += "'" + channel.ChannelCode + "'";
                    // Expanded when this channel is the requested one or is the requested
                    // channel's parent; cid_child is null-checked because the id may match no
                    // channel.
                    if (channel.ChannelId == cid || (cid_child!=null?(cid_child.ParentId == channel.ChannelId):false))
                    {
                        writer.Write("<ul id='" + channel.ChannelCode + "' style='display:block'>");
                    }
					else
					{
						writer.Write("<ul id='" + channel.ChannelCode + "' style='display:none'>");
					}
						foreach (Channel ckid in childs)
						{
							// Each child links through NavigateUrlFormatString, with its channel
							// id substituted for {0}.
							writer.Write("<li><a href='" + string.Format(NavigateUrlFormatString, ckid.ChannelId) + "'>" + ckid.ChannelName+"</a></li>");
						}
						writer.Write("</ul></li>");
                }
                writer.Write("</li>");
            }
            writer.Write("</ul>");
            // Registered after the loop so the array holds every sublist code written above.
            Page.ClientScript.RegisterArrayDeclaration("channelgroupmenu", array);
        }

        public string QueryKey
        {
            get
            {
                object o = ViewState["QueryKey"];
                if (o != null)
                {
                    return (string)o;
                }
                // The default key c matches the c parameter in the default link format below.
                return "c";
            }
            set
            {
                ViewState["QueryKey"] = value;
            }
        }
        
        public int ParentID
        {
            get
            {
                object o = ViewState["ParentID"];
                if (o != null)
                {
                    return (int)o;
                }
                return -1;
            }
            set
            {
                ViewState["ParentID"] = value;
            }
        }

        public string NavigateUrlFormatString
        {
            get
            {
                object o = ViewState["NavigateUrlFormatString"];
                if (o != null)
                {
                    return (string)o;
                }
                // The default links back to the current page path with the channel id in c, for
                // example /news.aspx?c=5.
                return Page.Request.Url.AbsolutePath+"?c={0}";
            }
            set
            {
                ViewState["NavigateUrlFormatString"] = value;
            }
        }
    }
}
