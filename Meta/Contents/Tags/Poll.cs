/*
 * Implements a poll that renders and votes through a client callback. At render time the tag posts
 * its format, builds a callback URL carrying the vote index, the content type and id, and a
 * visibility flag. It also registers vote<ID>(-1) on body load. On the callback, index -1 only
 * displays the poll. Any other index records a vote once per browser, tracked in the ___CT_Vote
 * cookie, and then saves the content.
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
    /// 调查标签
    /// </summary>
	public class Poll : DynamicDataView
	{
        public Poll():base(""){}
        public Poll(string expression):base(expression){}
        public Poll(string att, string par) : base(att, par) 
        {
            this.format = par;
        }

        #region 初始化
        private string format;
        protected override void SetAttributes()
        {
            this.format = Contexts.Replace(this.format, this.Template);
            PostData.Add("format", this.format);
        }

        protected override string GetPostPage()
        {
            Content content = Template.CurrentData as Content;

            string t = "";
            string id = "";
            if (content == null || content.ContentId == Guid.Empty)
            {
                // With no current content, the type and id are read on the client at run time: the
                // ___GetQuery calls are spliced into the JavaScript string. These checks always
                // pass here, since both values start empty.
                if (string.IsNullOrEmpty(t)) t = "'+___GetQuery('t')+'";
                if (string.IsNullOrEmpty(id)) id = "'+___GetQuery('id')+'";
            }
            else
            {
                t = content.ContentType;
                id = content.ContentId.ToString();
            }
            // Either the visible or the v attribute makes the results show even before the visitor
            // has voted.
            string v = (Attributes.GetBool("visible") || Attributes.GetBool("v")) ? "1" : "0";
            return base.GetPostPage() + "?index='+index+'&t=" + t + "&id=" + id + "&v=" + v;
        }    

        protected override Script CreateFunction()
        {
            // The initial call passes -1, which CreateObject treats as a display request, not a
            // vote.
            Template.Script.RegisterBodyOnLoad("vote"+this.ID,"vote" + this.ID + "(-1)");
            return new Script("vote" + this.ID, "index");
        }

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        #endregion

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            try 
            {
                HttpRequest request = query.CurrentRequest;
                Content content = Accessor.GetContent(request["t"], new Guid(request["id"]));
                if (content == null)
                {
                    errMsg = "tip:投票出错,内容不存在或已删除!";
                    return null;
                }

                HttpCookie cookie = new HttpCookie("___CT_Vote");
                cookie.Expires = DateTime.Now.AddDays(1);
                HttpCookie user = HttpContext.Current.Request.Cookies["___CT_Vote"];
                // An index that is missing or does not parse becomes -1, so the request is handled
                // as a display.
                int index = TypeParse.ToInt(request["index"], -1);
                bool hasVoted = false;
                if (user != null)
                {
                    string voteItem = user.Values["VoteItem"].ToString();
                    // Voted content ids are kept in one cookie value as "<guid><guid>…", so the
                    // check looks for this content's id in angle brackets.
                    hasVoted = voteItem.IndexOf("<" + content.ContentId.ToString() + ">") > -1;
                }

                // For a display request, the content comes back when v is 1 or the visitor has
                // already voted; otherwise null is returned, meaning nothing is shown yet.
                if (index == -1)
                {
                    int ckVote = TypeParse.ToInt(request["v"],0);
                    if (ckVote == 1)
                    {
                        return content;
                    }
                    else
                    {
                        return hasVoted ? content : null;
                    }
                }

                if (hasVoted)
                {
                    errMsg = "tip:你已投过票！";
                    return null;
                }
                // The new cookie carries every earlier vote plus this one and lasts one day. It is
                // appended before the vote is counted.
                if (user == null)
                {
                    cookie.Values.Add("VoteItem", "<" + content.ContentId.ToString() + ">");
                }
                else
                {
                    cookie.Values.Add("VoteItem", user.Values["VoteItem"] + "<" + content.ContentId.ToString() + ">");
                }

                HttpContext.Current.Response.AppendCookie(cookie);

                // The raw index string is passed to the poll, and the content is then saved with
                // an update action.
                content.PollVote.DoPoll(request["index"]);
                Accessor.Access(content, ActionType.Update);
                return content;
            }
            catch (Exception ex) 
            {
                // On any exception the exception message itself is returned as the result object.
                // A malformed id Guid ends up here as well.
                return ex.Message;
            }
        }
	}
}
