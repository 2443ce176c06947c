/*
 * Renders a client-side hot-word list that is filled by a callback. At render time the tag posts
 * its format text and registers getTags() to run on body load. The callback URL carries the count
 * as s. When the request arrives, CreateObject reads s, defaulting to 5, and returns the content
 * tags found by the accessor.
 */
using System; 
using System.Data.Common;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// 动态热词
    /// </summary>
	public class DHotwords : DynamicDataList
	{
        public DHotwords() : base("") { }
        public DHotwords(string expression) : base(expression) { }
        public DHotwords(string att, string par) : base(att, par) 
        {
            // The par text is stored as the item format, which is resolved against the template
            // later, in SetAttributes.
            this.format = par;
        }
        private string format;
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override void SetAttributes()
        {
            // Template context placeholders in the format are resolved at render time, before the
            // format is posted to the callback.
            this.format = Contexts.Replace(this.format, this.Template);
            PostData.Add("format", this.format);

            Template.Script.RegisterBodyOnLoad("getTags", "getTags()");
        }

        protected override string GetPostPage()
        {
            string count = Attributes["count"];
            // The count attribute is appended unvalidated; CreateObject applies the default of 5
            // when it does not parse.
            return base.GetPostPage() + "?s=" +count;
        }

        protected override Script CreateFunction()
        {
            return new Script("getTags");
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            // The page size is read back from the s parameter that GetPostPage placed on the URL.
            int s = TypeParse.ToInt(query.CurrentRequest["s"], 5);
            ObjectSet set = Accessor.GetContentTags(2, 1, s);
            return set.List;
        }
	}
}
