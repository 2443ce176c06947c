/*
 * Renders channels as nested span/link elements inside a div. The starting list depends on
 * FromQuery. When it is true, the channel id comes from the query string. The code climbs from
 * that channel to the ancestor just below ParentID, or to a root, and renders that ancestor's
 * children. When it is false, it renders the direct children of ParentID. RenderList then recurses
 * into every child list and tags each span with a depth-numbered CSS class.
 */
namespace FendeVo.Controls
{
    using Meta.Portal.Channels;
    using Meta.Web;
    using Meta;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ChannelSpanMenu : WebControl
    {
        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<Channel> channels = null;
            // FromQuery defaults to true, so this query-driven branch is the normal path unless it
            // is switched off.
            if (this.FromQuery)
            {
                int id = Utils.ToInt(this.Page.Request.QueryString[this.QueryKey]);
                Channel channel = ChannelManager.GetChannel(id);
                if (channel == null)
                {
                    // An unknown or missing id renders an empty div rather than falling back to
                    // the ParentID list.
                    return;
                }
                // Example: ParentID 5, and the query channel 12 has parent 9, whose parent is 5.
                // The loop moves from 12 to 9 and stops, because 9's parent equals ParentID. The
                // children of 9 are rendered.
                while ((channel != null) && ((channel.ParentId != -1) && (channel.ParentId != this.ParentID)))
                {
                    channel = ChannelManager.GetChannel(channel.ParentId);
                }
                if (channel == null)
                {
                    return;
                }
                channels = channel.Childs;
            }
            else
            {
                channels = ChannelManager.GetChannels(this.ParentID);
            }
            this.RenderList(writer, channels, 0);
        }

        /// <summary>
        /// The parameter s is the nesting depth. It is appended to CssClass, so with CssClass
        /// "menu" the top level gets "menu0" and grandchildren get "menu2".
        /// </summary>
        private void RenderList(HtmlTextWriter writer, List<Channel> list, int s)
        {
            foreach (Channel channel in list)
            {
                try
                {
                    // Each channel id is substituted into NavigateUrlFormatString at {0}.
                    writer.Write("<span class='" + base.CssClass + s.ToString() + "'><a href='" + string.Format(this.NavigateUrlFormatString, channel.ChannelId) + "'>" + channel.ChannelName + "</a></span>");
                    if (channel.Childs.Count > 0)
                    {
                        // Depth-first, so a channel's descendants are written right after its own
                        // span and before its next sibling.
                        this.RenderList(writer, channel.Childs, s + 1);
                    }
                }
                catch
                {
                }
            }
        }

        public bool FromQuery
        {
            get
            {
                object saved = this.ViewState["FromQuery"];
                return ((saved == null) || ((bool) saved));
            }
            set
            {
                this.ViewState["FromQuery"] = value;
            }
        }

        public string NavigateUrlFormatString
        {
            get
            {
                object saved = this.ViewState["NavigateUrlFormatString"];
                if (saved != null)
                {
                    return (string) saved;
                }
                // The default links back to the current page, with the channel id in the "c" query
                // key that QueryKey also defaults to.
                return (this.Page.Request.Url.AbsolutePath + "?c={0}");
            }
            set
            {
                this.ViewState["NavigateUrlFormatString"] = value;
            }
        }

        /// <summary>
        /// The ancestor level the query-driven climb stops beneath; -1 means climb all the way to a
        /// root channel.
        /// </summary>
        public int ParentID
        {
            get
            {
                object saved = this.ViewState["ParentID"];
                if (saved != null)
                {
                    return (int) saved;
                }
                return -1;
            }
            set
            {
                this.ViewState["ParentID"] = value;
            }
        }

        public string QueryKey
        {
            get
            {
                object saved = this.ViewState["QueryKey"];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "c";
            }
            set
            {
                this.ViewState["QueryKey"] = value;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
    }
}
