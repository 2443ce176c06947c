/*
 * Script tag that outputs the current user's balance through a callback. GetPostPage appends the
 * tag's call and format attributes to the callback URL, and GetCallbackResult reads them back from
 * the request and returns JavaScript that shows the formatted balance.
 */
using System.Web;
using System.Text.RegularExpressions;
using Meta;
using Meta.Passport;
using Meta.Generating.Tags;

namespace Meta.Member.Tags
{
    public class Balance:ScriptTag
    {
        public Balance():base("")
        {

        }
        public  Balance(string expression):base(expression)
        {
        }

        public Balance(string att, string par)
            : base(att, par)
        {
        }

        protected override string GetPostPage()
        {
            string callname = Attributes["call"];
            string format  = Attributes["format"];
            string url= base.GetPostPage();
            if (!string.IsNullOrEmpty(callname))
                url += "&call=" + callname;
            if (!string.IsNullOrEmpty(format))
                url +="&format=" + format;

            return url;
        }

        public override string GetCallbackResult(HttpRequest request)
        { 
            string callname=request["call"];
            string format=request["format"];
            if(string.IsNullOrEmpty(format))
                format +="0.00";
            string result = Users.Balance(Users.CurrentUser.UserId).ToString(format);
            // Without a call name the value is written with document.write, HTML-encoded and then
            // JavaScript-encoded; with one, the name must be a dotted identifier path such as
            // "app.show", otherwise an empty string is returned, because it is placed unquoted in
            // the script.
            if(string.IsNullOrEmpty(callname))
                return "document.write('"+HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(result))+"');";
            else if(!Regex.IsMatch(callname, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
                return "";
            else
                return callname +"('"+HttpUtility.JavaScriptStringEncode(result)+"')";
        }
    }
}
