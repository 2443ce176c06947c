/*
 * Client-driven member search list. SetAttributes registers a dosearch(p) function that runs on
 * page load and posts the page number, the page size and a query string to the post page.
 * CreateObject then runs the search on the server and sets the paging values the base list uses
 * for its pager links, each of which is a javascript call to dosearch.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using System.Collections.Specialized;

using Meta.Passport;

using Meta.Generating;

namespace Meta.Member.Tags
{
    public class MSearch : DynamicDataList
    {
        string format;

        public MSearch() { }

        public MSearch(string expression) : base(expression) { }

        public MSearch(string att, string par)
            : base(att, par)
        {
            format = par;
        }


        protected override string GetClientElement()
        {
            return Attributes["client"];
        }


        protected override void SetAttributes()
        {
            string pager = base.Attributes["Pager"];

            format = Contexts.Replace(format, Template);

            pager = Contexts.Replace(pager, Template);

            PostData.Add("format", format);

            PostData.Add("pager", pager);

            PostData.Add("fun", "dosearch({0})");

            this.Template.Script.RegisterBodyOnLoad("dosearch", "dosearch(1)");
        }

        protected override string GetPostPage()
        {
            int pagesize = TypeParse.ToInt(base.Attributes["pagesize"],50);
            string box = base.Attributes["box"];
            if (!string.IsNullOrEmpty(box))
            {
                // The returned text is spliced into a JavaScript string literal, so the quotes
                // close and reopen it around p and the element value. The query string comes from
                // the box element when one is set, otherwise from location.search.
                return base.GetPostPage() + "?p='+p+'&s=" + pagesize + "&'+document.getElementById('" + base.Attributes["box"] + "').value+'";
            }
            else
                return base.GetPostPage() + "?p='+p+'&s=" + pagesize + "&'+location.search+'";

        }

        protected override Script CreateFunction()
        {
            return new Script("dosearch", new string[] { "p" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int pagesize = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            pageUrlFormat ="javascript:"+ query["fun"];

            string q = query.Get("q");

            int t = TypeParse.ToInt(query.Get("t"), -1);
            int r = TypeParse.ToInt(query.Get("r"), -1);

            NameValueCollection nameValue = new NameValueCollection();
            // Every value from the referring request is passed on as a search filter.
            foreach (string str in query.RefRequest.Keys)
            {
                nameValue.Add(str, query.RefRequest[str]);
            }

            var result = ProfileAccess.Search(q, t, nameValue, r, pageIndex, pagesize);


            // This rounds up: 101 results at 50 per page give 100/50+1 = 3 pages, and 0 results
            // give 1 page.
            pageCount =(result.TotalCount-1) / pagesize + 1;

            totalCount = result.TotalCount;

            return result.List;
        }
    }
}
