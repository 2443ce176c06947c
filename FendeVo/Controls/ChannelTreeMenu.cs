/*
 * Renders channels as a nested HTML list inside a div. With FromQuery on, which is the default, it
 * reads a channel id from the query string. It then climbs to the ancestor that sits directly
 * under ParentID or the root, and lists that ancestor's children. With FromQuery off it lists
 * ParentID's children directly. RenderList recurses through each channel's Childs to build the
 * nested levels.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
	/// <summary>
	/// menu 的摘要说明。
	/// </summary>
	public class ChannelTreeMenu:WebControl 
	{
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{

			List<Channel> channels = null;

			if(this.FromQuery)
			{
				// The key defaults to "c", the same key used by the default
				// NavigateUrlFormatString. Links built with that default therefore point back to
				// this page and carry the selection.
				int channelid = Meta.Web.Utils.ToInt(Page.Request.QueryString[this.QueryKey]);
				Channel channel = ChannelManager.GetChannel(channelid);
				
				if(channel==null)
				{
					channel  = ChannelManager.GetChannel(this.ParentID);
				}

				// Worked example with ParentID -1: the query selects channel 7, whose parent is 3,
				// and 3's parent is -1. The loop moves from 7 to 3 and stops there because
				// 3.ParentId is -1. The list then shows the children of 3.
				while(channel!=null && channel.ParentId != -1 && channel.ParentId!=this.ParentID)
				{
					channel = ChannelManager.GetChannel(channel.ParentId);
				}

				// When no channel is found from either the query or ParentID, the list falls back
				// to ParentID's children.
				channels = channel==null ? ChannelManager.GetChannels(this.ParentID) : channel.Childs;
			}
			else
			{
				channels = ChannelManager.GetChannels(this.ParentID);
			}

			writer.Write("<ul>");
			this.RenderList(writer,channels);
			writer.Write("</ul>");

		}

		private void RenderList(HtmlTextWriter writer,List<Channel> list)
		{
			foreach(Channel channel in list )
			{
				// If one channel throws, the exception is swallowed and the remaining channels
				// still render. Any markup already written for the failing channel stays in the
				// output.
				try
				{
					writer.Write("<li><a href='"+String.Format(this.NavigateUrlFormatString,channel.ChannelId)+"'>"+channel.ChannelName+"</a>");
					if(channel.Childs.Count>0)
					{
						writer.Write("<ul>");
						RenderList(writer,channel.Childs);
						writer.Write("</ul>");
					}
					writer.Write("</li>");
				}
				catch
				{
				}
			}
		}

		public string QueryKey
		{
			get{
				object v = ViewState["QueryKey"];
				if(v!=null)
					return (string)v;
				return "c";
			}
			set{
				ViewState["QueryKey"]=value;
			}
		}

		public bool FromQuery
		{
			get{
				object v = ViewState["FromQuery"];
				// Defaults to true when unset.
				return v==null?true:(bool)v;
			}
			set{
				ViewState["FromQuery"]=value;
			}
		}

		public string NavigateUrlFormatString
		{
			get
			{
				object v = ViewState["NavigateUrlFormatString"];
				if(v!=null)
					return (string)v;

				// By default, links point to the current page path with the channel id in "c".
				return this.Page.Request.Url.AbsolutePath + "?c={0}";
				
			}
			set{
				ViewState["NavigateUrlFormatString"] = value;
			}
		}

		
		public int ParentID
		{
			get
			{
				object v = ViewState["ParentID"];
				if(v!=null)
					return (int)v;
				// Defaults to -1, the same value the climb loop treats as the root.
				return -1;
			}
			set{
				ViewState["ParentID"]=value;
			}
		}


	}
}
