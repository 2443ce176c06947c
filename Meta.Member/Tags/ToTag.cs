/*
 * Template tag for posting a short message to a user. Write emits the client script that collects
 * the message box HTML, the uid element, the grade element and a callback. GetCallbackResult turns
 * that post into a Tagged record and saves it through Interactions.Access. Replies start with
 * lormetia_msg: for a message or lormetia_fun: for script to run.
 */
using System;
using Meta.Generating.Tags;
using System.Web;
using System.Text.RegularExpressions;
using Meta.Passport;
using System.Text;
using System.IO;
using Path = System.IO.Path;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 用户短留言
    /// </summary>
   public class ToTag : MetahodTag
    {
        public ToTag() { }
        public ToTag(string expression)
            : base(expression) { }
        public ToTag(string att, string par)
            : base(att, par) { }

        protected override void Write(StringBuilder sb)
        {
            string boxId = this.Attributes["box"];
            string messageFun=this.Attributes["call"];
            string gid=this.Attributes["g"];
            // Default callback when no call attribute is given.
            if (string.IsNullOrEmpty(messageFun))
                messageFun = "loadtag(1)";
            // box and g name element ids, while the uid element id is fixed.
            sb.Append("data='&b='+escape(document.getElementById('" + boxId + "').innerHTML)+'&uid='+document.getElementById('uid').value+'&g='+document.getElementById('" + gid + "').value");
            sb.Append(";\n");
            sb.Append("data+='&call=" + messageFun + "';");
        }
        /// <summary>
        /// Matches an img tag and captures its src value in the url group; \2 requires the closing
        /// quote to match the opening one.
        /// </summary>
        private static string imgsrc = @"<img(?<Attributes1>[\s\S]*?)src=(?<hhh>['\""""]?)(?<url>[^\[^>]*?[gif|jpg|jpeg|bmp|bmp])\2(?<Attributes2>[\s\S]*?)>";
        private void SetEmUrl(ref string data)
        {
            if (!string.IsNullOrEmpty(data))
                data = Regex.Replace(
                    data,
                    imgsrc,
                    new MatchEvaluator(Evuluator),
                    RegexOptions.IgnoreCase
                    | RegexOptions.Multiline
                    | RegexOptions.Singleline
                    );
        }
        private string Evuluator(Match match)
        {
            // Replaces a matched image with [em:name] built from its file name, so <img
            // src="/e/smile.gif"> becomes [em:smile]. An empty url or any exception yields an
            // empty string.
            try
            {
                string result = "";
                string url = match.Groups["url"].Value;
                if (!string.IsNullOrEmpty(url))
                    result = "[em:" + Path.GetFileNameWithoutExtension(url) + "]";
                return result;
            }
            catch {
                return "";
            
            }
            
           
        }
        public override string GetCallbackResult(HttpRequest request)
        {
            try
            {
                // Anonymous visitors get a message and nothing is saved.
                if (Users.CurrentUser.IsAnonymousUser)
                {
                    return "lormetia_msg:请登录后评论此内容!";
                }
                Tagged tag = new Tagged();
                // Only the owner and grade come from the request; author, name, time and IP are
                // filled on the server.
                tag.OwnerId = TypeParse.ToInt(request["uid"]);
                tag.UserId= Users.CurrentUser.UserId;
                tag.UserName=Users.CurrentUser.UserName;
                tag.CreateDate=DateTime.Now;
                tag.IPAddress=MContext.GetUserIP();
                tag.Grade = TypeParse.ToInt(request["g"]);
                string body=request["b"];
                // Images become [em:...] markers before HTML encoding, so the markers survive as
                // plain text while all other markup is encoded.
                SetEmUrl(ref body);
                tag.Body = HttpUtility.HtmlEncode(body);
                // Access also clears the cached record, owner list and creator list for this
                // entity code.
                Interactions.Access(Tagged.EntityCode,tag,Data.ActionType.New);
                string backcall = request["call"];
                // The success reply alerts, then runs the call value so the client can reload its
                // list.
                return "lormetia_fun:alert('评论已提交！');"+backcall + ";";
            }
            catch (Exception ex)
            {
                return "lormetia_msg:" + ex.Message;
            }
        }
    }
}
