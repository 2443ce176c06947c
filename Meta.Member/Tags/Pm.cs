/*
 * Script tag whose content is fetched in a later request. GetPostPage appends the tag's default
 * attribute to the base post URL as a URL-encoded format parameter. GetCallbackResult reads that
 * parameter back, hands it to Meta.Member.Pm.Read and returns the text wrapped in a document.write
 * statement.
 */
using System.Web;
using Meta;
using Meta.Generating.Tags;
using Meta.Member; 

namespace Meta.Member.Tags
{
    public class Pm : ScriptTag
    {
        public Pm() : base("") { }
        
        public Pm(string expression) : base(expression) { }

        public Pm(string att, string par) : base(att, par) { }

        protected override string GetPostPage()
        {
            string format = this.Attributes.GetDefaultAttribute;
          
            string box = base.GetPostPage(); 
            if (!string.IsNullOrEmpty(format))
            {
                box +=  "&format=" + HttpUtility.UrlEncode(format);
            }

            return box;
        }
        public override string GetCallbackResult(System.Web.HttpRequest request)
        {
            string format = request["format"];
            if (string.IsNullOrEmpty(format))
            {
                // An empty or missing format becomes "{0}".
                format += "{0}";
            }

            format = HttpUtility.UrlDecode(format);

            string content = Meta.Member.Pm.Read(format);

            // JavaScriptStringEncode escapes quotes and line breaks so the text can sit inside the
            // single-quoted literal.
            return "document.write('" + HttpUtility.JavaScriptStringEncode(content) + "');";
        }  
    }
}
