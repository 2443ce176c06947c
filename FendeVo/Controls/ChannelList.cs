/*
 * On first load, binds the visible channels from ChannelManager to this list, cut to one page when
 * PageIndex and PageSize are both positive. Postbacks rebind nothing.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
	/// <summary>
	/// 输出指定DisplyStyle列表
	/// </summary>
	public class ChannelList: MetaDataList
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Page.IsPostBack)
			{
				List<Channel> cs = ChannelManager.GetChannels(-1, DisplayStyle.Visible);
				if (PageIndex > 0 && PageSize>0)
				{
					// Items with an index above end form the page. For example, PageIndex 2 and
					// PageSize 5 give end 4, so indices 5 to 9 are taken.
					int end = (PageIndex-1) * PageSize-1;
                    List<Channel> data = new List<Channel>();
					for (int i = 0; data.Count<PageSize && i < cs.Count; i++)
					{
						if (i > end)
						{
							data.Add(cs[i]);
						}
					}
					DataSource = data;
				}
				else
				{
					DataSource = cs;
				}
				((System.Web.UI.Control)this).DataBind();
			}
		}
		public int PageIndex
		{
			get
			{
				object o = ViewState["pageindex"];
				if (o != null)
				{
					return (int)o;
				}
				// With both defaults at 1, an unset control shows only the first channel.
				return 1;
			}
			set
			{
				ViewState["pageindex"] = value;
			}
		}

		public int PageSize
		{
			get
			{
				object o = ViewState["PageSize"];
				if (o != null)
				{
					return (int)o;
				}
				return 1;
			}
			set
			{
				ViewState["PageSize"] = value;
			}
		}
	}
}
