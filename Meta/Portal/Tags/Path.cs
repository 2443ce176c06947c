/*
 * Tag that renders its src attribute as an application-rooted URL, prefixed with the host path
 * when PageHelper.AbsoluteUrl is set.
 */
namespace Meta.Portal.Tags
{
    public class Path : Tag
    {
        public Path(string expression) : base(expression) { }
        public Path(string expression, string inner) : base(expression, inner) { }
        public override string ToHtmlText()
        {
            string s = this.Attributes["src"];
            string url = Meta.Web.Utils.ResolveUrl(Meta.MContext.Current.ApplicationPath, Channels.PageHelper.ResolveUrl(s));
            if (Channels.PageHelper.AbsoluteUrl)
            {
                url = Meta.MContext.Current.HostPath + url;
            }

            return url;
        }
    }
}
