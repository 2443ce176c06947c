/*
 * Renders the tag's default attribute only when the channel id is -1, and an empty string
 * otherwise. The id comes from the tag's cid, or from the template's channelid when cid is
 * negative.
 */
using Meta.Generating.Tags;

namespace Meta.Contents.Tags
{
    public class Cnnull : Tag
    {
        public Cnnull(string expression)
            : base(expression)
        {
        }
        public Cnnull(string att, string par)
            : base(att, par)
        {
        }
        public override string RenderContents()
        {
            int cid = this.Attributes.GetInt("cid");
            if (cid < 0)
            {
                cid = this.Template.Attributes.GetInt("channelid");
            }
            if (cid == -1)
            { 
                return this.Attributes.GetDefaultAttribute;
            }
            return "";
        }
    }
}
