/*
 * Emits a script tag whose callback calls a named client function with the current user's name, or
 * with an empty string for anonymous visitors. The function name travels from the fun attribute,
 * through PostData, to the callback's query string.
 */
namespace Meta.Contents.Tags
{
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;

    using Meta.Generating;
    using Meta.Generating.Tags;
    using Meta.Passport;

    public class Entr : ScriptTag
    {
        #region constructor and destructor
        public Entr() : base("") { }

        public Entr(string expression) : base(expression) { }

        public Entr(string att, string par) : base(att, par) { }

        public override string RenderContents()
        {
            string fun = Attributes["fun"];
            PostData.Add("fun", fun);
            return base.RenderContents();
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            string fun = request.QueryString["fun"];
            // The name must be a dotted chain of identifiers, such as "site.user.show"; anything
            // else returns an empty result. The user name is JavaScript-string-encoded before
            // being placed inside the quotes.
            if (string.IsNullOrEmpty(fun) || !Regex.IsMatch(fun, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
                return "";
            if (!Users.CurrentUser.IsAnonymousUser)
            {
                return "eval(" + fun + "('" + HttpUtility.JavaScriptStringEncode(Users.CurrentUser.UserName) + "'))";
            }
            else
                return "eval(" + fun + "(''))";
        }
        #endregion
    }
}
