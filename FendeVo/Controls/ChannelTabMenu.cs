/*
 * Builds a tab menu from the channel tree. On load it reads the top-level menu channels and adds
 * one tab per displayed channel. Each tab gets that channel's menu-style child channels as
 * entries. Tabs parsed from the AppendItems string are added after that. Every channel link comes
 * from formatting the channel's NavigateUrl with its ChannelId.
 */
using System;
using System.Web.UI;
using Meta.Web.Controls;
using Meta.Controls;
using System.Collections.Generic;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for ChannelTabMenu.
	/// </summary>
	public class ChannelTabMenu:TabControl
	{
		public ChannelTabMenu():base()
		{

		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// The parent id -1 is used here as the starting level; ChannelTreeMenu likewise stops
			// climbing at a parent id of -1.
			List<Channel> ls = ChannelManager.GetChannels(-1,DisplayStyle.Menu);

			
			this.Fill(ls);
			if(!string.IsNullOrEmpty(AppendItems))
			{
				
				// AppendItems holds "text:url" pairs separated by ';'. For example, "Home:/;Help"
				// adds a tab "Home" linking to "/" and a tab "Help" linking to "#". Empty
				// segments, such as one left by a trailing ';', are skipped.
				string[] appends = AppendItems.Split(';');
				foreach(string append in appends)
				{
					if(!string.IsNullOrEmpty(append))
					{
						string[] names = append.Split(':');
						
						string text = names[0];
						string url = "#";
						//*;*:#
						if(names.Length>1)
							url = names[1];
						this.TabPages.Add(CreateMenuItem(text,url));
					}
				}
			}
			
				
		}

		public string AppendItems
		{
			get
			{
				// The value is kept in ViewState so it survives postbacks. When unset it returns
				// "", and OnLoad then appends nothing.
				object v = ViewState["AppendItems"];
				if(v!=null)
					return (string)v;
				return "";
			}
			set
			{
				ViewState["AppendItems"]=value;
			}
		}

		private void Fill(List<Channel> cns)
		{

			foreach(Channel ch in cns)
			{
				// A channel with DisplayStyle.None is skipped together with all of its children.
				if(ch.Display !=DisplayStyle.None)
				{
					string url = string.Format(ch.NavigateUrl, ch .ChannelId );
						TabPage pg = CreateMenuItem(ch.ChannelName,url);
					this.TabPages.Add(	pg);

					// Only one level of children is fetched, so grandchildren never appear in the
					// menu.
					List<Channel> cs = ChannelManager.GetChannels(ch.ChannelId ,DisplayStyle.Menu );
					if(cs.Count > 0)
					{
						foreach(Channel c in cs)
						{
							string curl = string.Format(c.NavigateUrl,c .ChannelId ) ;
							pg.Insert(c.ChannelName,curl);
						}
					}
				}
			}

		}

		
		protected TabPage CreateMenuItem(string text,string url)
		{
			TabPage m = new TabPage();
			m.Title = text;
			m.NavigateUrl = url;
			return m;
		}
	}
}
