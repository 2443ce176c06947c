/*
 * Client-loaded list of board messages. The page gets a loadBoard() function that runs on body
 * load and posts to this tag's page with the page size and an optional user id. CreateObject
 * answers with the first page of boards for that owner.
 */
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Data;
using Meta.Passport;
using Meta.Generating;

namespace Meta.Member.Tags
{
    /// <summary>
    /// 短消息
    /// </summary>
    public class Msgs : DynamicDataList
    {
        public Msgs() : base("") { }
        public Msgs(string expression) : base(expression) { }
        string format;
        public Msgs(string att, string par) : base(att, par) { format = par; }
        protected override string GetClientElement()
        {
            return this.Attributes["client"];
        }
        protected override void SetAttributes()
        {
            // format holds the tag's parameter string, which only the (att, par) constructor sets.
            this.PostData.Add("format",format);
            this.PostData.Add("fun", "loadBoard()");
            this.Template.Script.RegisterBodyOnLoad("loadBoard", "loadBoard()");
        }
        protected override string GetPostPage()
        {
            int size=TypeParse.ToInt(this.Attributes["pagesize"],20);
            int userid = TypeParse.ToInt(this.Attributes["uid"]);
            string u= base.GetPostPage()+"?s="+size;
            // The size defaults to 20, and the user id is appended only when the parsed uid is
            // above -1.
            if (userid > -1)
                u+="&u="+userid;
            return u;
        }

        protected override Script CreateFunction()
        {
            return new Script("loadBoard",new string[0]);

        }
        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int size=TypeParse.ToInt(query.CurrentRequest["s"],20);
            int userid=TypeParse.ToInt(query.Get("u"));
            // A negative user id falls back to the signed-in user; an anonymous visitor keeps the
            // negative id.
            if(userid<0&&Authentication.IsAuthenticated)
            {
                userid=Users.CurrentUser.UserId;
            }
            // Always page 1, so s only caps how many boards are shown.
            ObjectSet set=BoardAccess.GetBoardsByOwnerId(userid,1,size);
            return set.List;
        }
    }
}
