/*
 * Data view tag that supplies a parent channel to its template. It starts from the cid attribute
 * or, when that is negative, from the template's channelid. It returns that channel if it is
 * top-level, otherwise its parent, or with top set its topmost ancestor. An unknown channel yields
 * a placeholder channel with id -1 named after the site title. With an "add" attribute, each child
 * of the result is marked with the first "|" part when it is the starting channel or one of its
 * ancestors, and with the second part (or empty) otherwise.
 */
using System;
using Meta.Generating.Tags;
using Meta.Data;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 上级栏目
    /// </summary>
    public class Pcn : Generating.Tags.DataView
    {
        public Pcn(string expression)
            : base(expression)
        {
        }
        public Pcn(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            int cid = this.Attributes.GetInt("cid");
            if (cid < 0)
            {
                cid = this.Template.Attributes.GetInt("channelid");
            }
            Channel cn = Channels.GetChannel(cid);
            Channel tp = new Channel();
            if (cn == null)
            {
                tp.ChannelId = -1;
                tp.ChannelName = SiteConfig.GetConfig().SiteTitle;
            }
            else if (cn.ParentId == -1)
            {
                tp = cn;
            }
            else
            {
                bool isTop = this.Attributes.GetBool("top");
                tp = Channels.GetChannel(cn.ParentId);
                if (isTop && tp != null && tp.ParentId > -1)
                {
                    // Climbs until ParentId is -1. If a lookup returns null the result is null,
                    // and no child is marked.
                    while (tp != null && tp.ParentId > -1)
                    {
                        tp = Channels.GetChannel(tp.ParentId);
                    }
                }
            }
            if (tp != null)
            {
                string addTag = this.Attributes.GetString("add");
                string[] tags = addTag.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                // With add "on|off", the child on the current channel's path gets "on" and every
                // other child "off"; with only "on", the others get an empty value.
                if (!string.IsNullOrEmpty(addTag))
                {
                    // The values are written onto the Channel objects returned by Childs
                    // themselves.
                    foreach (Channel c in tp.Childs)
                    {
                        if (cn != null)
                        {
                            if (cn.ChannelId == c.ChannelId || IsParent(c, cn))
                            {
                                c["add"] = tags[0];
                                continue;
                            }
                        }
                        c["add"] = tags.Length > 1 ? tags[1] : "";
                    }
                }
            }
            return tp;
        }

        /// <summary>
        /// Walks the Parent chain of cn, excluding cn itself, and returns true if a channel with
        /// parent's id is found on it.
        /// </summary>
        private bool IsParent(Channel parent, Channel cn)
        {
            Channel ct = cn.Parent;
            while (ct != null)
            {
                if (ct.ChannelId == parent.ChannelId)
                    return true;
                ct = ct.Parent;
            }
            return false;
        }

    }
}
