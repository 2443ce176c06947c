/*
 * Inserts another template file into the current one. Region tags placed inside an Include store
 * their rendered inner text in the parent's Regions dictionary. When RenderContents runs, those
 * regions become the members of a dynamic object. The included file's text is loaded, its #
 * prefixed contexts are replaced, its children are rendered, and the result is formatted against
 * that object, so the file can pull in the region values.
 */
using System.Collections.Generic;
using Meta;
using Meta.Formatting;

namespace Meta.Generating.Tags
{
    public class Include : Tag
    {
        /// <summary>
        /// Maps region key to rendered text. It only holds the regions added by Region tags before
        /// RenderContents builds the data object.
        /// </summary>
        Dictionary<string, string> regions = new Dictionary<string, string>();
        internal Dictionary<string, string> Regions
        {
            get { return regions; }
        }

        public Include(string expression) : base(expression) { }

        public Include(string expression, string inner) : base(expression, inner) { }

        public override string RenderContents()
        {
            string  src = this.Attributes["src"];
            // A relative src with no ~ or / at the start, and not an absolute URL, is taken from
            // the current template folder.
            src = TemplateHelper.ResolveUrl(src);
            string innertext = IO.GetTextFile(src);

            CustomObject cm = new CustomObject();
            foreach (string k in Regions.Keys)
            {
                cm.Add(k, Regions[k]);
            }

            // The object built from the regions becomes CurrentData, which is what the included
            // file's children and the final Format see.
            object data = DynamicObjectBuilder.Build(cm);
            this.CurrentData = data;

            innertext = Contexts.ReplaceForPrefix("#", innertext, this.Template);
            RenderChildren(ref innertext);
            innertext = TypeFormatting.Format(data, innertext);

            return innertext;
        }

    }

    /// <summary>
    /// Renders to nothing itself. It only passes its content to a parent Include, and outside an
    /// Include it has no effect.
    /// </summary>
    public class Region : Tag
    {

        public Region(string expression) : base(expression) { }

        public Region(string expression, string inner) : base(expression, inner) { }

        public override string Render()
        {
            Include  inc = this.Parent as Include;
            if (inc != null)
            {
                string key = this.Attributes["key"];
                // Unnamed regions are keyed by the current count, so a first unnamed region is
                // Region0. Named regions add to that count too, and a repeated key makes
                // Dictionary.Add throw.
                if (string.IsNullOrEmpty(key)) key = "Region"+inc.Regions.Count;
                // A region with empty inner text is not stored at all.
                if (!string.IsNullOrEmpty(_innerText))
                {
                    RenderChildren(ref _innerText);
                    inc.Regions.Add(key, _innerText);
                }
            }
            return "";
        }
    }
}
