/*
 * Builds the rows for a listing of child channels, each paired with one page of its contents. The
 * channel and content type come from the tag or the template. The type selects the plugin whose
 * channels are listed. The same paging and sort attributes apply to every channel's content query.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Data;

namespace Meta.Contents.Tags
{
    public class MList : Meta.Generating.Tags.MultiList
    {
        public MList(string expression)
            : base(expression)
        { }

        public MList(string att, string par)
            : base(att, par)
        { }

        protected override object[] GetProvider()
        {
            int channelId = this.Template.Attributes.GetInt("channelId");
            if (channelId == -1) channelId = base.Attributes.GetInt("cid");
            string type = Attributes["type"];
            if (string.IsNullOrEmpty(type))
            {
                int t = Template.Attributes.GetInt("type");
                type = ContentConfig.GetCode(t);
            }
            if (string.IsNullOrEmpty(type)) type = "proto";
            PluginItem item = ContentConfig.GetConfig().Get(type);
            // An unknown content type yields null rather than an empty row set.
            if (item == null) return null;
            List<Channel> cs = Channels.GetChannels(channelId, item.ID, DisplayStyle.Node);
            object[] result = new object[cs.Count];
            int pageIndex = base.Attributes.GetInt("pageindex");
            // Page index and size below 1 are raised to 1, so a pagesize of 0 lists one item per
            // channel.
            if (pageIndex < 1) pageIndex = 1;

            int pageSize = Attributes.GetInt("pagesize");
            if (pageSize < 1) pageSize = 1;

            SortOrder order = new SortOrder();
            string so = Attributes["so"];
            if (!string.IsNullOrEmpty(so))
            {
                string[] ss = so.Split(',');
                foreach (string s in ss)
                {
                    // A field ending in "desc", in any letter case, loses those four letters and
                    // sorts descending, e.g. "viewsDESC" becomes views descending; other fields
                    // use AddField's default.
                    if (s.ToLower().EndsWith("desc"))
                        order.AddField(s.Substring(0, s.Length - 4), SortOrderType.Desc);
                    else
                        order.AddField(s);
                }
            }

            for (int i = 0; i < cs.Count; i++)
            {
                object[] objs = new object[2];
                Channel c = Channels.GetChannel(cs[i].ChannelId);
                objs[0] = c;

                ObjectSet set = Accessor.GetContents(type, c.ChannelId, -1, pageIndex, pageSize, order);
                objs[1] = set.List;
                result[i] = objs;
            }
            return result;
        }
    }
}
