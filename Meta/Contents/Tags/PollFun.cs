/*
 * Handles a poll vote sent back from a client-side script call. Metahod builds that call from the
 * fun attribute with arguments i, t, id and n. GetPostPage appends index, t and id to the post so
 * they reach GetCallbackResult. The callback loads the content and allows one vote per content id
 * through a cookie. It then records the vote and returns the option's new value, or a script
 * snippet showing a tip or an alert.
 */
namespace Meta.Contents.Tags
{
    using System;

    using Meta;
    using Meta.Contents;
    using Meta.Data;
    using Meta.Generating.Tags;
    using System.Web;
    using System.Web.UI;

    public class PollFun : MetahodTag
    {

        public PollFun() : base("")
        {

        }

        public PollFun(string expression) : base(expression)
        {

        }

        public PollFun(string att,string par) : base(att, par)
        {

        }

        protected override string Element()
        {
            return "n";
        }

        protected override string Metahod()
        {
            return Attributes["fun"] + "(i,t,id,n)";
        }

        protected override string GetPostPage()
        {
            // The fragment closes and reopens a quoted script string, so the client variables i, t
            // and id are concatenated into the query.
            return base.GetPostPage() + "&index='+i+'&t='+t+'&id='+ id+'";
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            try
            {
                // new Guid throws on a missing or malformed id, and the catch turns that into an
                // alert.
                Content item = Meta.Contents.Accessor.GetContent(request["t"], new Guid(request["id"]));
                int index = TypeParse.ToInt(request["index"], -1);
                if (index == -1)
                {
                    return "";
                }
                if (item == null)
                {
                    string failure = "投票出错,内容不存在或已删除!";
                    return "lormetia_fun:tip('" + failure + "')";
                }

                // The cookie stores voted content ids each wrapped in angle brackets, such as
                // <a><b>, so IndexOf matches a whole id. Each vote rewrites the cookie with a
                // fresh one-day expiry.
                HttpCookie VoteCookie = new HttpCookie("___CT_Vote");
                VoteCookie.Expires =DateTime.Now.AddDays(1);
                HttpCookie myCookie = HttpContext.Current.Request.Cookies["___CT_Vote"];
                if (myCookie == null)
                {
                    VoteCookie.Values.Add("VoteItem", "<" + item.ContentId.ToString() + ">");
                }
                else
                {
                    string voteitem = myCookie.Values["VoteItem"].ToString();
                    if (voteitem.IndexOf("<" + item.ContentId.ToString() + ">") == -1)
                    {
                        VoteCookie.Values.Add("VoteItem", myCookie.Values["VoteItem"]+ "<" + item.ContentId.ToString() + ">");
                    } 
                    else
                    {
                        string failure = "你已投过票！";
                        return "lormetia_fun:tip('" + failure + "')";
                    }

                }
                HttpContext.Current.Response.AppendCookie(VoteCookie);

                item.PollVote.DoPoll(request["index"]); 
                Accessor.Access(item, ActionType.CommandExecute);
                // The index is one-based on the client, so index 2 reads PollVote[1].
                return item.PollVote[TypeParse.ToInt(request["index"], 1) - 1].ToString();
            }
            catch (Exception ex)
            {
                return "lormetia_fun:alert('" + ex.Message + "')";
            }
        }

    }
}
