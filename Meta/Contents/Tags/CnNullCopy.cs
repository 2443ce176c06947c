/*
 * Renders the tag's default attribute text only when the resolved channel id is -1, and an empty
 * string otherwise.
 */
namespace Meta.Contents.Tags
{
    public class CnNull : Meta.Generating.Tags.Tag
    {
        public CnNull(string expression)
            : base(expression)
        { }
        
        public CnNull(string att, string par)
            : base(att, par)
        { }

        public override string ToHtmlText()
        {
            int channelId = this.Attributes.GetInt("cid");
            // A negative tag cid falls back to the template's channelid.
            if (channelId < 0) channelId = base.Template.Attributes.GetInt("channelid");
            if (channelId == -1) return this.Attributes.GetDefaultAttribute;
            return "";
        }
    }
}
