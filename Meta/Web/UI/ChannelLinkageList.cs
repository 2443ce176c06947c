/*
 * Channel picker built on a linkage list. Each load gives it a channel data source set up from the
 * ContentType and Validate view-state settings. Value converts between a single channel id and the
 * comma-separated, root-to-leaf id path that the list holds.
 */
#region
using System;
using Meta.Contents;
using Meta.Controls;
#endregion

namespace Meta.Web.UI
{
    /// <summary>
    /// 频道联动
    /// </summary>
    public class ChannelLinkageList : LinkageList, IValue
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ChannelDataSource config = new ChannelDataSource();
            config.ContentType = ContentType;
            config.Validate = Validate;
            DataSource = config;
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        public int ContentType
        {
            get
            {
                object o = ViewState["ContentType"];
                return (o != null) ? (int) o : -1;
            }
            set { ViewState["ContentType"] = value; }
        }

        public bool Validate
        {
            get
            {
                object o = ViewState["Validate"];
                return (o != null) && (bool) o;
            }
            set { ViewState["Validate"] = value; }
        }

        #region IValue 成员

        public void SetParam(object o)
        {
        }

        public object Value
        {
            get
            {
                // The selected value is a path such as "5,12"; the last id, here 12, is the chosen
                // channel, and an empty value gives -1.
                string v = GetValue();
                if (string.IsNullOrEmpty(v)) return -1;

                string[] cids = v.Split(',');
                return cids.Length > 0
                    ? int.Parse(cids[cids.Length - 1])
                    : -1;
            }
            set
            {
                // Null or empty input becomes "-1" and is stored without any channel lookup.
                string v = "-1";
                if (value != null)
                {
                    v = value.ToString();
                    if (v == "") v = "-1";
                }
                if (v == "-1")
                {
                    DefaultValue = v;
                    return;
                }

                // A non-numeric value makes int.Parse throw here.
                int cid = int.Parse(v);
                var channel = Channels.GetChannel(cid);
                // Walks up the parents until ParentId is -1 or a parent is not found, putting each
                // ancestor in front: channel 12 under channel 5, whose ParentId is -1, yields
                // "5,12".
                while (channel != null && channel.ParentId > -1)
                {
                    channel = Channels.GetChannel(channel.ParentId);
                    if (channel != null) v = channel.ChannelId + "," + v;
                }
                DefaultValue = v;
            }
        }

        #endregion
    }
}
