/*
 * Builds one tab for each child channel of ParentID when the control loads, each tab linking to
 * its channel and holding a bound list of that channel's brands. OnLoad fetches the channels and
 * passes them to Fill, which uses CreateMenuItem for each tab and ItemFormatString for each list;
 * both settings are kept in view state.
 */
using System;
using System.Collections.Generic;
using Meta.Portal.Channels;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;

namespace FendeVo.Controls
{
    public class ChannelTabControl:Meta.Controls.TabControl
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The channels under ParentID are fetched with DisplayStyle.Picture on every load,
            // postbacks included.
            List<Channel> cns = ChannelManager.GetChannels(this.ParentID, DisplayStyle.Picture); ;
            Fill(cns);
        }


        private void Fill(List<Channel> cns)
        {
            string url;
            TabPage item;
            MetaDataList unit;

            foreach (Channel cn in cns)
            {
                // Channels flagged DisplayFlag.None get no tab.
                if (cn.Display == DisplayFlag.None)
                    continue;

                // NavigateUrl is used as a format pattern with the channel id as {0}; for example,
                // "list.aspx?c={0}" with id 7 gives "list.aspx?c=7".
                url = string.Format(cn.NavigateUrl, cn.ChannelId);
                item = CreateMenuItem(cn.ChannelName, url);

                unit = new MetaDataList();
                // Each tab's list is bound to the brands returned for that channel and laid out
                // with ItemFormatString.
                unit.DataSource = Products.Brands.GetBrandsForSortF(cn.ChannelId);
                unit.ItemFormatString = this.ItemFormatString;
                unit.DataBind();
                item.Controls.Add(unit);
                TabPages.Add(item);
            }
        }


        #region public properties

        public int ParentID
        {
            get
            {
                object o = this.ViewState["ParentID"];
                if (o != null)
                    return ((int)o);
                // -1 is returned while no ParentID has been set.
                return -1;
            }
            set
            {
                this.ViewState["ParentID"] = value;
            }
        }


        [PersistenceMode(PersistenceMode.InnerProperty)]
        public string ItemFormatString
        {
            get
            {
                object o = this.ViewState["ItemFormatString"];
                if (o != null)
                    return ((string)o);
                // A fixed default format is returned until one is assigned.
                return "oo";
            }
            set
            {
                this.ViewState["ItemFormatString"] = value;
            }
        }
        #endregion

        protected TabPage CreateMenuItem(string text, string url)
        {
            TabPage item = new TabPage();
            item.Title = text;
            item.NavigateUrl = url;

            return item;
        }

    }
}
