/*
 * A dynamic tag that posts its default attribute as a format string. On request, it formats the
 * shared Statistic.Instance with that format through TypeFormatting.
 */
namespace Meta.Contents.Tags
{
    using System.Web.UI;
    using Meta.Data;
    using Meta.Generating;
    using Meta.Generating.Tags;

    public class Stat : DynamicTag
    {
        public Stat() : base("") { }

        public Stat(string expression) : base(expression) { }

        public Stat(string att, string par) : base(att, par) { }


        public override string RenderContents()
        {
            PostData.Add("format", Attributes.GetDefaultAttribute);
            return base.RenderContents();
        }
        protected override string Export(DynamicQuery query)
        {
            Statistic s = Statistic.Instance;
            // The format comes back from the posted data that RenderContents filled.
            return Meta.Formatting.TypeFormatting.Format(s, query["format"]);
        }
    }
}
