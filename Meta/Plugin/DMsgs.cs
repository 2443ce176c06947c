/*
 * Loads the messages of one group into a client element page by page through the JavaScript
 * function loadmsgs(p), which is called with page 1 on body load. GetPostPage builds the query
 * that the script sends, optionally taking a search word from an input box at send time.
 * CreateObject reads that query back to fetch the messages and set the paging values.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Generating;
using Meta.Data;
using System.Web;

namespace Meta.Plugin
{
    public class DMsgs : DynamicDataList
    {
        private string format;
        public DMsgs() : base("") { }
        public DMsgs(string expression) : base(expression) { }
        public DMsgs(string att, string par)
            : base(att, par)
        {
            this.format = par;
        }
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }
        protected override void SetAttributes()
        {
            PostData.Add("format", format);
            PostData.Add("pager", Attributes["Pager"]);
            PostData.Add("fun", "loadmsgs({0})");
            Template.Script.RegisterBodyOnLoad("loadmsgs", "loadmsgs(1)");
        }
        protected override string GetPostPage()
        {
            int pagesize = TypeParse.ToInt(Attributes["pagesize"], 20);
            int groupId = TypeParse.ToInt(Attributes["gid"]);
            string sortOrder = Attributes["so"];
            string input = Attributes["input"];
            string url = base.GetPostPage() +"?p='+p+'&s="+pagesize+"&gid="+groupId;
            if (!string.IsNullOrEmpty(sortOrder)) url += "&so=" + sortOrder;
            if (!string.IsNullOrEmpty(input))
                url += "&q='+document.getElementById('"+input+"').value+'";
            return url;
        }

        protected override Script CreateFunction()
        {
            return new Script("loadmsgs", new string[] { "p" });
        }

        protected override object CreateObject(Meta.Generating.Tags.DynamicQuery query, ref string errMsg)
        {
            int take = TypeParse.ToInt(query.CurrentRequest["s"], 20);
            pageUrlFormat = "javascript:" + query["fun"];
            int groupId = TypeParse.ToInt(query.CurrentRequest["gid"]);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            string so = query.CurrentRequest["so"];
            if (!string.IsNullOrEmpty(so))
                so = so.Replace("desc", " desc");
            string word = query.CurrentRequest["q"];
            // When this request carries no q, the word falls back to the q of the referring
            // request.
            if (string.IsNullOrEmpty(word)) word = query.RefRequest["q"];
            ObjectSet os = MessageAccess.GetMessages(groupId, 1, 1,word, pageIndex, take, so);
            // A total of 0 still yields one page, since (0-1)/take truncates to 0.
            pageCount = (os.TotalCount - 1) / take + 1;
            totalCount = os.TotalCount;
            return os.List;
        }
    }
}
