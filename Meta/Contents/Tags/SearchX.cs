/*
 * Runs a site search for a client-side paged list: the control posts its item format, pager and
 * script function, builds a request URL whose page, size, type, channel ids and query text are
 * filled in by the browser, and on that request turns the search hits into Content objects while
 * setting the paging fields the base list uses.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web;
using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Contents.Tags
{
    public class SearchX : DynamicDataList
    {
        public SearchX() : base() { }
        public SearchX(string expression) : base(expression) { }
        public SearchX(string att, string par) : base(att, par)
        {
            format = par;
        }

        private string format;

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override void SetAttributes()
        {
            string pager = Attributes["Pager"];
            
            // Both the format and the Pager attribute are expanded against the current Template
            // before they are posted.
            format = Contexts.Replace(format,this.Template);
            pager = Contexts.Replace(pager, this.Template);

            PostData.Add("format", format);
            PostData.Add("pager", pager);
            PostData.Add("fun", "dosearch({0})");
        }

        protected override string GetPostPage()
        {
            int pageSize = TypeParse.ToInt(Attributes["pagesize"], 50);
            string type = Attributes["type"];
            string cids = Attributes["cids"];
            // The pieces '+p+' and '+document.getElementById(...).value+' close and reopen a
            // single-quoted script string, so p is the dosearch argument and q is the live text of
            // the element named by the box attribute.
            return base.GetPostPage()
                + "?p='+p+'&s=" + pageSize + "&t=" + type + "&c=" + cids + "&q='+document.getElementById('" + Attributes["box"] + "').value+'";
        }

        protected override Script CreateFunction()
        {
            return new Script("dosearch", new string[] { "p" });    
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            SearchQuery sq = SearchIndexs.GetSearchQueryFromQueryString(query.CurrentRequest.QueryString);
            int requestedPage = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            int requestedSize = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            // Page numbers below 1 become 1 and sizes below 1 become 50, so the page count below
            // never divides by zero.
            sq.PageIndex = requestedPage < 1 ? 1 : requestedPage;
            sq.PageSize = requestedSize < 1 ? 50 : requestedSize;
            pageIndex = sq.PageIndex;
            pageUrlFormat = "javascript:" + query["fun"];
            sq.SegWord = true;
            ObjectSet os = SearchIndexs.Search(sq);

            string fString = "<font color='red'>{0}</font>";
            List<Content> al = new List<Content>();
            // Empty query text loads no items, but the counts are still set from the search
            // result.
            if (!string.IsNullOrEmpty(sq.QueryText))
            {
                foreach (SearchItem si in os.List)
                {
                    si.Subject = sq.FormatResult(si.Subject, fString);
                    si.Description = sq.FormatResult(si.Description, fString);
                    Content content = Accessor.GetContent(si.ContentType, si.ContentId);
                    if (content == null) continue;
                    if (content.AllowExtend)
                    {
                        content.LoadExtendData();
                    }
                    al.Add(content);
                }
            }
            // Rounds up: 101 hits at 50 per page gives 100/50+1 = 3 pages; 0 hits gives -1/50+1 =
            // 1 page, since integer division truncates toward zero.
            pageCount = (os.TotalCount - 1) / sq.PageSize + 1;
            totalCount = os.TotalCount;
            return al;
        }
    }
}
