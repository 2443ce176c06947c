/*
 * Casts a vote in a poll and shows the poll through a dynamic data view. On page load, the
 * generated script vote{ID} packs checkbox states into a bit string and posts it along with the
 * poll's type, id and visibility flag. On the server, CreateObject loads the poll and uses a
 * cookie of voted poll ids to turn away repeat votes. It then records the bits and the total, and
 * saves the poll. The format argument is resolved against the template and posted alongside.
 */
using System;
using System.Web;
using Meta.Data;
using Meta;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Contents;
using Meta.Web.UI;

namespace Meta.Plugin
{
    public class Vvote : DynamicDataView
    {
        /// <summary>
        /// Holds the second constructor argument, which is resolved against the template in
        /// SetAttributes.
        /// </summary>
        string format;
        public Vvote()
            :
            base("")
        {

        }
        public Vvote(string expression)
            : base(expression)
        {

        }
        public Vvote(string att, string par)
            :
            base(att, par)
        {
            format = par;
        }

        protected override void SetAttributes()
        {
            format = Contexts.Replace(format, this.Template);
            PostData.Add("format", format);
        }

        protected override string GetPostPage()
        {
            Content c = ((Parser)Template).CurrentData as Content;
            string type = "", id = "";

            // With no current content, the type and id are read from the page's query string at
            // run time. The '+...+' fragments break out of the JavaScript string literal this URL
            // is embedded in.
            if (c == null || c.ContentId == Guid.Empty)
            {
                if (String.IsNullOrEmpty(type))
                {
                    type = "'+___GetQuery('t')+'"/* DataType */;
                }
                if (String.IsNullOrEmpty(id))
                {
                    id = "'+___GetQuery('id')+'";
                }
            }
            else
            {
                type = c.ContentType;
                id = c.ContentId.ToString();
            }

            string visible = Attributes.GetBool("visible") || Attributes.GetBool("v") ? "1" : "0";

            // The '+str+' fragment splices the client-side bit string into the URL as s.
            return base.GetPostPage() + "?s='+str+'&t=" + type + "&id=" + id + "&v=" + visible;
        }

        protected override Meta.Generating.Script CreateFunction()
        {
            Template.Script.RegisterBodyOnLoad("vote" + ID, "vote" + ID + "()");
            // When a name is given, each checkbox with that name adds one character; with three
            // boxes and only the second checked, str is "010". If no box exists, nothing is
            // posted.
            return new Meta.Generating.Script("vote" + ID, "name")
            {
                Body = @"
    var str='';
    if (name){
        var checks = document.getElementsByName(name);         
        for (var i = 0; i < checks.length; i++) {
            str += (checks[i].checked ? '1' :'0');
        }
        if (str == '') return;
    }"
            };
        }

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            try
            {
                var request = query.CurrentRequest;
                // A malformed id makes the Guid constructor throw, and the catch below turns that
                // into errMsg.
                var vote = Meta.Contents.Accessor.GetContent(request["t"], new Guid(request["id"])) as Vote;

                if (vote == null)
                {
                    errMsg = "tip:投票出错,内容不存在或已删除!";
                    return null;
                }

                //是不是过期了
                if (vote.EndDate < DateTime.Now)
                {
                    return vote;
                }

                

                HttpCookie voteCookie = new HttpCookie("__VOTE_TYPE");
                // The cookie lives until the poll ends, which bounds the duplicate check to the
                // voting period.
                voteCookie.Expires = vote.EndDate;

                HttpCookie vctype = HttpContext.Current.Request.Cookies["__VOTE_TYPE"];

                string bit = request["s"];

                bool hasVote = false;
                if (vctype != null)
                {
                    string icr = vctype.Values["item"].ToString();
                    // The poll ids are marked with [ ]: "<" followed by a letter in a cookie fails the request validation of every later request.
                    hasVote = icr.IndexOf("[" + vote.ContentId.ToString() + "]") > -1;
                }

                // With no bits the request only displays the poll: v=1 always shows it, otherwise
                // it is shown only to a client that has already voted.
                if (String.IsNullOrEmpty(bit))
                {

                    int av = TypeParse.ToInt(request["v"], 0);
                    if (av == 1)
                    {
                        return vote;
                    }

                    return hasVote ? vote : null;
                }



                if (hasVote)
                {
                    errMsg = "tip:你已投过票！";
                    return null;
                }


                // The new poll id is appended to any ids already in the cookie, so one cookie
                // covers every poll.
                if (vctype == null)
                {
                    voteCookie.Values.Add("item", "[" + vote.ContentId.ToString() + "]");
                }
                else
                {
                    voteCookie.Values.Add("item", vctype.Values["item"] + "[" + vote.ContentId.ToString() + "]");
                }

                HttpContext.Current.Response.AppendCookie(voteCookie);

                vote.Voting(bit);
                vote.TotalVote++;

                Meta.Contents.Accessor.Access(vote, ActionType.Update);

                return vote;
            }
            catch (Exception e)
            {
                // Any failure, including the save, comes back as the exception message instead of
                // a vote.
                errMsg = e.Message;
                return null;
            }
        }

    }





}
