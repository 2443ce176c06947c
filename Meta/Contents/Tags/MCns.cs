/*
 * Builds the rows for a two-level channel listing: each child channel of the resolved channel
 * becomes a pair of that channel and its own child channels.
 */
using System.Collections.Generic;

namespace Meta.Contents.Tags
{
    public class MCns : Meta.Generating.Tags.MultiList
    {
        public MCns(string expression)
            : base(expression)
        { }

        public MCns(string att, string par)
            : base(att, par)
        { }

        protected override object[] GetProvider()
        {
            int cId = this.Attributes.GetInt("cId", -8);
            // Only the -8 default passed above triggers the fallback to the template's channelid.
            if (cId == -8)
                cId = this.Template.Attributes.GetInt("channelid");
            List<Channel> ls = Channels.GetChannels(cId, DisplayStyle.Node);
            object[] objs = new object[ls.Count];
            for (int i = 0; i < ls.Count; i++)
            {
                object[] o = new object[2];
                Channel c = ls[i];
                // Numbers channels from 1, so the third row's channel gets index "3".
                c["index"] = (i + 1).ToString();
                o[0] = c;
                List<Channel> cs = Channels.GetChannels(c.ChannelId, DisplayStyle.Node);
                o[1] = cs;
                objs[i] = o;
            }
            return objs;
        }
    }
}
