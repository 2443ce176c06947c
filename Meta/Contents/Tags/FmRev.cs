/*
 * Handles comment posting for a content item. GetPostPage builds type and id query values from the
 * tag's attributes or the template, turning a numeric type into its content code. The callback
 * loads the content and checks that replies are allowed and that the user has reply permission. It
 * then replaces img tags with emoticon markers, HTML-encodes the text and saves it through
 * Comments.Access. Every outcome returns a script that sends the browser back to the referrer and
 * shows an alert.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Text.RegularExpressions;
    using System.Web.UI;
    using System.Web;
    using System.Web.SessionState;
    using Meta.Data;
    using Meta.Generating;
    using Meta.Generating.Tags;
    using Meta.Passport;

    public class FmRev : FormTag
    {
        /// <summary>
        /// Matches an img tag and captures its src value in the url group; Evuluator turns each
        /// match into an emoticon marker.
        /// </summary>
        private static string imgsrc = "<img(?<Attributes1>[\\s\\S]*?)src=(?<hhh>['\"\"]?)(?<url>[^\\[^>]*?[gif|jpg|jpeg|bmp|bmp])\\2(?<Attributes2>[\\s\\S]*?)>";
        #region constructor and destructor
        public FmRev() { }

        public FmRev(string expression) : base(expression) { }

        public FmRev(string att, string par) : base(att, par) { }

        #endregion

        protected override string GetPostPage()
        {
            string type = Attributes["type"];
            if (string.IsNullOrEmpty(type))
            {
                type = Meta.Generating.Contexts.GetValueByKey(Template, "contenttype");
            }
            // A numeric type is mapped to its code through ContentConfig. A cid of -1 falls back
            // to the template's id.
            if(TypeParse.IsNumeric(type))
                type =ContentConfig.GetCode(TypeParse.ToInt(type));
            int id = Attributes.GetInt("cid");
            if (id == -1)
                id = Template.Attributes.GetInt("id");
            return base.GetPostPage() + "?type=" + type + "&id=" + id;
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            User user = Users.CurrentUser;
            try
            {
                Content content = Accessor.GetContent(request["type"], TypeParse.ToInt(request["id"])); ;
                if(content==null)
                    return "<script>window.location.href='" + GetReferrer() + "';alert('出错!');</script>";
                if (!content.Allowreply)
                    return "<script>window.location.href='" + GetReferrer() + "';alert('该内容被编辑设为不允许评论!');</script>";
                //用户验证
                int cid = content.ChannelId > Channels.ContentChannelFactor ? content.ChannelId - Channels.ContentChannelFactor : content.ChannelId;
                // Channel ids above Channels.ContentChannelFactor are reduced by that factor, so
                // the reply permission is checked against the base channel id.
                if (!Permissions.Validate(cid, PermissionType.Reply))
                    return "<script>window.location.href='" + GetReferrer() + "';alert('你没有权限评论此内容!');</script>";

                Comment cmt = new Comment();
                cmt.ContentId = content.ContentId;
                string data = request["content"];
                // Image tags are replaced on the raw posted value, before UrlDecode and HtmlEncode
                // run. The stored text therefore holds [em:name] markers instead of markup.
                SetEmUrl(ref data);
                cmt.Content = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(data));
                cmt.UserId = user.UserId;
                cmt.ContentType = content.ContentType;
                cmt.Dateline = DateTime.Now;
                cmt.UserIP = Meta.MContext.GetUserIP();
                cmt.Subject = content.Subject;
                cmt.EmoticonId = TypeParse.ToInt(request["emid"]);
                cmt.Poll = request["poll"];
                cmt.UserName = user.NickName;
                Comments.Access(cmt, ActionType.Add);                
                return "<script>window.location.href='" + GetReferrer() + "';alert('评论已提交！');</script>";
            }
            catch (Exception ex)
            {
                // The exception text is JavaScript-string-encoded before it is placed in the
                // alert.
                return "<script>window.location.href='" + GetReferrer() + "';alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "!');</script>";
            }
        }
        private static string GetReferrer()
        {
            Uri referrer = System.Web.HttpContext.Current.Request.UrlReferrer;
            // A missing referrer yields an empty string, so the script navigates to ''.
            return referrer == null ? "" : HttpUtility.JavaScriptStringEncode(referrer.ToString());
        }
        private void SetEmUrl(ref string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = Regex.Replace(data, imgsrc, Evuluator, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
        }
        private string Evuluator(Match match)
        {
            try
            {
                string imgurl = match.Groups["url"].Value;
                if (!string.IsNullOrEmpty(imgurl))
                {
                    // For example, a src of "/em/smile.gif" becomes "[em:smile]". An empty url
                    // group or an exception returns "", which removes the tag entirely.
                    return "[em:"+System.IO.Path.GetFileNameWithoutExtension(imgurl)+"]";
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

    }
}
