/*
 * A drop-down of the channels the current user may read, bound once on the first request, that
 * exposes the selected channel ID as an int through SelectedId and IValue. The channels listed
 * depend on ContentType, which falls back to query values when not set, and on LowLevel.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Portal.Channels;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

using System.Collections.Generic;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for ChannelDropDownList.
	/// </summary>
	public class ChannelDropDownList:DropDownList,IValue
	{
	    public void SetParam(object o) { }
		/// <summary>
		/// Content type
		/// </summary>
		public int ContentType
		{
			// Without a stored value, a "channelId" query value above -1 gives that channel's
			// content type, or -1 if no such channel exists; otherwise the "t" query value is
			// returned.
			get{
				object v = ViewState["ContentType"];
				if(v==null)
				{
					int channelId = MContext.Current.GetIntFromQueryString("channelId");
					if(channelId > -1)
					{
						Channel channel = ChannelManager.GetChannel(channelId);
						if(channel !=null)
							return channel.ContentType;
					}
					else return MContext.Current.GetIntFromQueryString("t");

				}
				if(v!=null)
					return (int)v;
				return -1;
			}
			set{
				ViewState["ContentType"]=value;
			}
		}

		public bool LowLevel
		{
			get
			{
				object v = ViewState["LowLevel"];
				// Defaults to true when never set.
				return v==null?true:(bool)v;
			}
			set{
				ViewState["LowLevel"]=value;
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Binding only on the first request lets view state keep the items and the selection
			// across postbacks.
			if(!Page.IsPostBack)
			{
				this.DataBind();
			}
		}

		public override void DataBind()
		{
			
			this.DataTextField = "channelname";
			this.DataValueField ="channelid";
			List<Channel> ls = null;
			// -1 lists channels of every type.
			if(ContentType==-1)
			{
				ls = ChannelManager.GetChannels(-1,true);

			}
			else
			{
				ls = ChannelManager.GetChannels(-1,ContentType,LowLevel);
			}
			
			List<Channel> list = new List<Channel>();
			foreach(Channel c  in ls)
			{
				// Channels failing the read check are dropped, so the list may be empty.
				if(Permissions.Validate(c.ChannelId,PermissionAccess.Read))
				{
					list.Add(c);
				}
			}
			this.DataSource = list;

			base.DataBind ();
		}

		public int SelectedId
		{
			
			get{
				string v = this.SelectedValue;
				// An empty selection gives -1.
				return string.IsNullOrEmpty(v)? -1:int.Parse(v);
			}
			set{
				this.SelectedValue = value.ToString();
			}
		}

		#region IValues 成员

		public System.Web.UI.Control GetControl()
		{
			return this;
		}

		#endregion

		#region IValue 成员

		public object Value
		{
			get
			{
				return this.SelectedId;
			}
			set
			{
				// The unboxing cast needs an int; any other type throws.
				this.SelectedId = (int)value;
			}
		}

		#endregion
	}
}
