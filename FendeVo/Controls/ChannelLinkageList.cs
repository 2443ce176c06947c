/*
 * Exposes a channel picker whose selection is stored as a comma-separated chain of channel ids,
 * root first and the chosen channel last. On every load it builds a channel data source from
 * ContentType and Validate and hands it to the base list. Reading Value returns only the last id.
 * Assigning Value rebuilds the full ancestor chain by walking parent links. So both properties
 * must be set before OnLoad runs.
 */
namespace FendeVo.Controls
{
    using Meta.Portal.Channels;
    using Meta.Web.Controls;
    using Meta.Controls;
    using System;

    public class ChannelLinkageList : LinkageList, IValue
    {
        public void SetParam(object o) { }
        public ChannelLinkageList()
        {
        }

        /// <summary>
        /// The data source is rebuilt on every load, so changes to ContentType or Validate only
        /// take effect if they are made before this runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ChannelDataSource source = new ChannelDataSource();
            source.ContentType = this.ContentType;
            source.Validate = this.Validate;
            base.DataSource = source;
        }

        /// <summary>
        /// The content type filter passed to the channel data source; -1 until something is stored
        /// in view state.
        /// </summary>
        public int ContentType
        {
            get
            {
                object saved = this.ViewState["ContentType"];
                if (saved != null)
                {
                    return (int) saved;
                }
                return -1;
            }
            set
            {
                this.ViewState["ContentType"] = value;
            }
        }

        /// <summary>
        /// Defaults to false when nothing is stored, and is passed straight through to the data
        /// source.
        /// </summary>
        public bool Validate
        {
            get
            {
                object saved = this.ViewState["Validate"];
                return ((saved != null) && ((bool) saved));
            }
            set
            {
                this.ViewState["Validate"] = value;
            }
        }

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        /// <summary>
        /// Maps between a single channel id (outside) and the ancestor path the base list keeps
        /// (inside).
        /// </summary>
        public object Value
        {
            get
            {
                string path = base.GetValue();
                // A missing or empty selection reads as -1, the same value the setter uses for
                // "nothing selected".
                if (string.IsNullOrEmpty(path))
                {
                    return -1;
                }
                string[] ids = path.Split(new char[] { ',' });
                if (ids.Length > 0)
                {
                    // The selected channel is the last element of the path; for "3,7" this returns
                    // 7. A non-numeric element makes int.Parse throw.
                    return int.Parse(ids[ids.Length - 1]);
                }
                return -1;
            }
            set
            {
                // Null and empty input both collapse to "-1" before any lookup is done.
                string path = "-1";
                if (value != null)
                {
                    path = value.ToString();
                    if (path == "")
                    {
                        path = "-1";
                    }
                }
                if (path == "-1")
                {
                    base.DefaultValue = path;
                }
                else
                {
                    // Example: channel 7 has parent 3, and 3 has parent -1. The path becomes "3,7"
                    // and the loop stops at 3.
                    Channel channel = ChannelManager.GetChannel(int.Parse(path));
                    // Climbs until a channel has no parent (ParentId -1) or a lookup returns null.
                    // Each ancestor found is prepended, so the root ends up first.
                    while ((channel != null) && (channel.ParentId > -1))
                    {
                        channel = ChannelManager.GetChannel(channel.ParentId);
                        if (channel != null)
                        {
                            path = channel.ChannelId.ToString() + "," + path;
                        }
                    }
                    base.DefaultValue = path;
                }
            }
        }
    }
}
