/*
 * Drop-down of the specials linked to a channel and to every ancestor of it, filled on the first
 * load. Starting from ChannelId, it collects that channel's specials. It then climbs ParentId
 * links, collecting each level's specials, until a channel lookup returns null. It binds them by
 * name and id and puts a none item with value -1 first; Value parses the selected value as an
 * integer.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
	/// <summary>
	/// 基于链接感知的专题DropDownList
	/// </summary>
	public class SpecialDropDownList : DropDownList, IValue
	{
	    public void SetParam(object o) { }
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Page.IsPostBack)
			{
				int parentid = ChannelId;
                List<Special> specilas = new List<Special>();
                CopyTo(SpecialManager.GetSpecials(parentid, DisplayStyle.None), specilas);
                Channel channel = ChannelManager.GetChannel(parentid);
                // The loop stops when the parent id finds no channel, but that id's specials are
                // still added; channel 5 with parent 2, whose parent is 0, collects specials for
                // 5, 2 and 0.
                while (channel != null)
                {
                    parentid = channel.ParentId;
                    channel = ChannelManager.GetChannel(parentid);
                    CopyTo(SpecialManager.GetSpecials(parentid, DisplayStyle.None), specilas);
                }
                this.DataSource=specilas;
				this.DataTextField = "SpecialName";
				this.DataValueField = "SpecialId";
				this.DataBind();
				// Inserted after DataBind, so it stays at index 0.
				ListItem item = new ListItem(MContext.GetString("selectnone"),"-1");
				this.Items.Insert(0, item);
			}
		}

        private void CopyTo(List<Special> src,List<Special> des)
        {
            foreach (Special s in src)
			{
				des.Add(s);
			}
        }
        /// <summary>
        /// 指定父栏目ID
        /// </summary>
        public int ChannelId
        {
            get
            {
                object o = ViewState["ChannelId"];
                if (o != null)
                {
                    return (int)o;
                }
                // Without a set value, the channelId query value is used.
                return MContext.Current.GetIntFromQueryString("channelId");
            }
            set
            {
                ViewState["ChannelId"] = value;
            }
        }

        #region IValue 成员

        public object Value
        {
            get
            {
                // The none item parses to -1.
                return int.Parse(SelectedValue);
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        #endregion
    }
}
