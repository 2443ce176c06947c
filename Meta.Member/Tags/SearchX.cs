/*
 * Paged search list with two modes chosen by the "t" value. The client function dosearch{ID}(p)
 * requests the post page with the page number, the page size and the current page's query string.
 * CreateObject then runs a member profile search when t is 0 or more, or a full-text content
 * search when it is negative, and sets pageIndex, pageCount and totalCount for the base pager. The
 * format and pager templates resolved in SetAttributes are posted along with the function pattern
 * used for pager links.
 */
using Meta.Generating;
using Meta.Generating.Tags;
using System;
using Meta.Contents;
using Meta.Data;
using Meta.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Meta.Member.Tags
{
    public class SearchX : DynamicDataList
    {

        public SearchX() { }
        public SearchX(string expression)
            : base(expression)
        {
        }

        private string format;
        public SearchX(string att, string par)
            : base(att, par)
        {
            // The tag's parameter text becomes the item format.
            format = par;
        }

        protected override string GetClientElement()
        {
            return base.Attributes["client"];
        }

        protected override void SetAttributes()
        {

            string pager = base.Attributes["Pager"];
            // Context placeholders in both templates are resolved against Template before they are
            // posted.
            format = Contexts.Replace(format, Template);
            pager = Contexts.Replace(pager, Template);

            PostData.Add("format", format);
            PostData.Add("pager", pager);
            // The {0} is filled with a page number when pager links are built.
            PostData.Add("fun", "dosearch" + ID + "({0})");
        }

        protected override string GetPostPage()
        {
            int ps = TypeParse.ToInt(base.Attributes["pagesize"], 50);
            // The result is a fragment of a JavaScript string: the quotes close and reopen the
            // literal around p and location.search, e.g. with pagesize 20 on list.aspx?q=abc the
            // client requests ...?p=2&s=20&q=abc.
            return base.GetPostPage() + "?p='+p+'&s=" + ps + "&'+location.search.replace('?','')+'";
        }

        protected override Script CreateFunction()
        {
            string funName = "dosearch" + ID;
            return new Script(funName, new string[] { "p" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int type = TypeParse.ToInt(query.Get("t"));
            string fun = query["fun"];
            // The posted function name is used only if it is dosearch, word characters and
            // "({0})"; anything else falls back to this tag's own name, since it ends up in
            // javascript: pager links.
            if (fun == null || !Regex.IsMatch(fun, @"^dosearch\w*\(\{0\}\)\z"))
            {
                fun = "dosearch" + ID + "({0})";
            }
            pageUrlFormat = "javascript:" + fun;

            // Page size and page index default to 50 and 1.
            int ps = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);


            try
            {
                if (type > -1)
                {
                    string word = query.Get("q");
                    int region = TypeParse.ToInt(query.Get("r"), -1);
                   
                    System.Collections.Specialized.NameValueCollection qy = new System.Collections.Specialized.NameValueCollection();
                    // Every parameter of the referring request is copied, so the profile search
                    // can filter on any of them.
                    foreach (string key in query.RefRequest.Keys)
                    {
                        qy.Add(key, query.RefRequest[key]);
                    }
                    ObjectSet ens = ProfileAccess.Search(word, type, qy, region, pageIndex, ps);
                    // Page count rounds up: 101 results at 50 per page give 100/50+1 = 3, and 0
                    // results give 1 because -1/50 truncates to 0.
                    pageCount = (ens.TotalCount - 1) / ps + 1;
                    totalCount = ens.TotalCount;
                    return ens.List;
                }
                else
                {
                    SearchQuery sq = SearchIndexs.GetSearchQueryFromQueryString(query.CurrentRequest.QueryString);
                    sq.PageIndex = pageIndex;
                    sq.PageSize = ps;
                    sq.SegWord = true;
                    ObjectSet os = SearchIndexs.Search(sq);
                    string word = "<font color='red'>{0}</font>";
                    List<Content> cons = new List<Content>();
                    // Without query text no hits are loaded and an empty list is returned, though
                    // the counts are still set.
                    if (!string.IsNullOrEmpty(sq.QueryText))
                    {
                        foreach (SearchItem si in os.List)
                        {
                            si.Subject = sq.FormatResult(si.Subject, word);
                            si.Description = sq.FormatResult(si.Description, word);
                            // Hits whose content no longer exists are skipped, so a page can hold
                            // fewer items than the page size while totalCount still includes them.
                            Content item = Accessor.GetContent(si.ContentType, si.ContentId);
                            if (item == null) continue;
                            if (item.AllowExtend)
                            {
                                item.LoadExtendData();
                            }
                            cons.Add(item);
                        }
                    }
                    pageCount = (os.TotalCount - 1) / sq.PageSize + 1;
                    totalCount = os.TotalCount;
                    return cons;
                }
            }
            catch (Exception ex)
            {
                // On any error the exception is logged and null is returned; by then only
                // pageIndex and pageUrlFormat have been set.
                Log.WriteErrorX(ex.ToString());
                return null;
            }
        }
    }
}
