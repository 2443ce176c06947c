/*
 * Renders a template as a script include: the post page URL carries the tag's src attribute, and
 * the callback reads it back, renders that template and returns its output with double quotes
 * escaped; an empty or out-of-root src yields an empty string.
 */
using System;
using System.Web;

namespace Meta.Generating.Tags
{
    public class ScriptInclude : ScriptTag
    {
        public ScriptInclude()
            : base("") { }

        public ScriptInclude(string expression)
            : base(expression) { }

        public ScriptInclude(string expression, string inner)
            : base(expression, inner)
        { }

        protected override string GetPostPage()
        {
            string src = this.Attributes["src"];
            return base.GetPostPage()  + "&src=" + src;
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            string src = request["src"];
            if (string.IsNullOrEmpty(src)) return "";
            src = TemplateHelper.ResolveUrl(src);
            // The trailing separator makes the prefix check match whole folders, so a sibling such
            // as "TemplatesOld" fails against "Templates\".
            string root = System.IO.Path.GetFullPath(MContext.MapPath(TemplateHelper.GetTemplatePath)).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Path.GetFullPath(MContext.MapPath(src)).StartsWith(root, StringComparison.OrdinalIgnoreCase)) return "";
            Template t = new Template(src);
            string d = t.Render();
            // Each double quote becomes backslash-quote, so the markup can sit inside a
            // double-quoted string.
            string managedJS = d.Replace("\"", "\\\"");
            return managedJS;
        }
    }
}
