/*
 * Renders another template in place. The src attribute is resolved to a location and loaded as a
 * non-top-level child Template. The child gets the including template's Script, ViewState, Track
 * and attributes before it is parsed, so this tag must be attached to a Template before rendering.
 */
using Meta.Portal.Channels;

namespace Meta.Portal.Tags
{
    public class Include : Tag
    {
        public Include(string expression)
            : base(expression)
        {
        }

        public Include(string expression, string inner)
            : base(expression, inner)
        {
 
        }

        public override string ToHtmlText()
        {
            string src = this.Attributes["src"];

            src = Channels.PageHelper.ResolveUrl(src);

            Template t = new Template(src);
            t.TopTemplate = false;
            t.Script = this.Template.Script;
            t.ViewState = this.Template.ViewState;
            t.Track = this.Template.Track;

            foreach (string key in this.Template.Attributes.Keys)
            {
                t.Attributes.Add(key, this.Template.Attributes[key]);
            }

            return t.Parse();
        }

       


        
    }
}
