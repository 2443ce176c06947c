/*
 * Resolves the parent of the tag's channel, or with top set its root ancestor; a missing or
 * top-level channel is returned unchanged.
 */
namespace Meta.Contents.Tags
{
    public class PCn : Meta.Generating.Tags.DataView
    {
        public PCn(string expression)
            : base(expression)
        { }

        public PCn(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            int cid = Attributes.GetInt("cid");
            if (cid < 0) cid = Template.Attributes.GetInt("channelid");
            Channel c = Channels.GetChannel(cid);
            if (c == null || c.ParentId == -1) return c;
            bool top = Attributes.GetBool("top");
            Channel prt = Channels.GetChannel(c.ParentId);
            if (!top || prt.ParentId == -1) return prt;
            // Climbs until ParentId is -1 or below, e.g. for chain 1 → 5 → 9 starting from channel
            // 9 this returns 1 instead of 5.
            while (prt.ParentId > -1)
            {
                prt = Channels.GetChannel(prt.ParentId);
            }
            return prt;
        }
    }
}
