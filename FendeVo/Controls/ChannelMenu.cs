/*
 * Fills a Menubar with a channel tree just before rendering. The root list comes from the fixed
 * ParentID, or from the request when RequestParentID is set. In the request case, the p query
 * value names a parent, falling back to that channel's siblings when it has no children. Without
 * p, the id query value names a content item whose channel's children are shown. Fill then adds
 * each channel and recurses into its children with DisplayStyle.Index.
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
using FendeVo;

namespace FendeVo.Controls
{
    public class ChannelMenu : Menubar
    {

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Starts empty, so a request with neither a usable p nor a found content item yields
            // an empty menu.
            List<Channel> cns= new List<Channel>(); ;
            if (!RequestParentID)
            {
                cns = ChannelManager.GetChannels(ParentID, DisplayStyle.Index);
            }
			else
			{
				int p = MContext.Current.GetIntFromQueryString("p");
				if (p > -1)
				{
					cns = ChannelManager.GetChannels(p, DisplayStyle.Index);
					// p names a leaf channel, so the children of its parent are shown instead: the
					// leaf and its siblings.
					if (cns.Count == 0)
					{
						Channel channel = ChannelManager.GetChannel(p);
						if (channel != null)
						{
							cns = ChannelManager.GetChannels(channel.ParentId, DisplayStyle.Index);
						}
					}
				}
				else
				{
				Guid id = MContext.Current.GetGuidFromQueryString("id");
				// ContentType selects which content store the id is looked up in; it defaults to
				// an empty string.
				Content content = Contents.GetContent(ContentType, id);
				if (content != null)
				{
					cns = ChannelManager.GetChannels(content.ChannelId, DisplayStyle.Index);
				}
				}
            }
            Fill(cns, Items);
        }

        public string ContentType
        {
            get
            {
                object o = ViewState["ContentType"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["ContentType"] = value;
            }
        }

        public int ParentID
        {
            get
            {
                object o = ViewState["ParentID"];
                if (o != null)
                {
                    return (int)o;
                }

                return -1;
            }
            set
            {
                ViewState["ParentID"] = value;
            }
        }

        public bool RequestParentID
        {
            get
            {
                object o = ViewState["RequestParentID"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["RequestParentID"] = value;
            }
        }

        public bool ShowImage
        {
            get
            {
                object o = ViewState["ShowImage"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["ShowImage"] = value;
            }
        }

        /// <summary>
        /// Depth-first walk that makes one GetChannels call per channel, so a tree of n channels
        /// costs n extra lookups.
        /// </summary>
        private void Fill(List<Channel> cns, MenubarItemCollection mc)
        {
            foreach (Channel c in cns)
            {
                // The channel's NavigateUrl is a format string; {0} becomes the channel id.
                string url = string.Format(c.NavigateUrl, c.ChannelId);
                // The image path is built under /upload/ whether or not ShowImage is on.
                MenubarItem item = CreateMenuItem(c.ChannelName, url,"/upload/"+ c.ImageUrl);
                mc.Add(item);
                List<Channel> ccns = ChannelManager.GetChannels(c.ChannelId, DisplayStyle.Index);
                if (ccns.Count > 0)
                {
                    Fill(ccns, item.ChildItems);
                }
            }
        }

        protected MenubarItem CreateMenuItem(string text, string url,string imgUrl)
        {
            MenubarItem item = new MenubarItem();
            // With ShowImage on, the item shows only the image and has empty text.
            if (ShowImage)
            {
                item.ImageUrl = imgUrl;
                item.Text = "";
            }
            else
            {
                item.Text = text;                
            }
            item.NavigateUrl = url;
            return item;
        }
    }
}
