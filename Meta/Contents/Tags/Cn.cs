/*
 * Picks the channel a data view renders. The cid attribute is used first, then the enclosing
 * template's channelid. A name attribute can narrow the choice.
 */
namespace Meta.Contents.Tags
{
    using System.Web;

    public class Cn : Meta.Generating.Tags.DataView
    {
        public Cn(string expression) : base(expression)
        {

        }

        public Cn(string att,string par) : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            int cid = base.Attributes.GetInt("cid");
            // A negative cid defers to the template, which must be a Parser or the cast throws.
            if (cid < 0)
            {
                cid = ((Meta.Generating.Tags.Parser)base.Template).Attributes.GetInt("channelid");
            }
            string name = base.Attributes["name"];
            // A name match wins over the numeric id. Only the first channel found is returned, and
            // no match falls back to GetChannel(cid).
            if (!string.IsNullOrEmpty(name))
            {
                System.Collections.Generic.List<Meta.Contents.Channel> channels =  Meta.Contents.Channels.GetChannelsByName( cid, name);
                if (channels.Count > 0)
                {
                    return channels[0];
                }
            }
            return Meta.Contents.Channels.GetChannel(cid);
        }
    }
}
