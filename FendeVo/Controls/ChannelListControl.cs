/*
 * Data-bound list of the channels under a sort id, rebound on every prerender. SortId prefers the
 * sortid query value, then the value set on the control, then -1.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
	public class ChannelListControl : MetaDataList
	{
        public int SortId
        {
            get
            {
                // A query value of 0 or more overrides any value set on the control.
                int i = RequestId("sortid");
                if (i > -1)
                {
                    return i;
                }
                object o = ViewState["sortid"];
                if (o != null)
                {
                    return (int)o;
                }
                return -1;
            }
            set
            {
                ViewState["sortid"] = value;
            }
        }

        /// <summary>
        /// Returns -1 when the value can't be read, so callers treat a failure the same as a
        /// missing value.
        /// </summary>
        public int RequestId(string key)
        {
            try
            {
                Meta.Web.CurrentContext context = MContext.Current;
                return context.GetIntFromQueryString(key);
            }
            catch { return -1; }
        }

        public override void DataBind()
        {
            List<Channel> cs = ChannelManager.GetChannels(SortId);
            DataSource = cs;
            base.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Binds in prerender so the data reflects properties and query values set earlier in
            // the request.
            base.OnPreRender(e);
            ((System.Web.UI.Control)this).DataBind();
        }
    }
}
