/*
 * Paged member profile search driven by a client function dosearch(p, q). GetPostPage builds the
 * request URL from the page number, the current value of the input named by the box attribute and
 * the page size. CreateObject turns the region and extend1 to extend6 request values into equality
 * conditions joined by AND and passes that string to ProfileAccess.Search, then sets the pager
 * fields from the total count.
 */
namespace Meta.Member.Tags
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using Meta;
    using Meta.Data;
    using Meta.Controls;
    using Meta.Generating;
    using Meta.Generating.Tags;
    using Meta.Passport;

    public class USearch : DynamicDataList
    {
        string format;//实例化时获得格式化信息

        public USearch() : base()
        {

        }

        public USearch(string expression)
            : base(expression)
        {

        }
        public USearch(string att, string par)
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
            PostData.Add("format", format);
            PostData.Add("pager", Attributes["Pager"]);

            // Pager links fill {0} and {1} with the page number and the query.
            PostData.Add("fun", "dosearch({0},{1})");
        }

        protected override string GetPostPage()
        {
            int pagesize = TypeParse.ToInt(Attributes["pagesize"], 50);
            // The box element's value is read when the function runs, so the search uses whatever
            // is typed at that moment.
            return base.GetPostPage() + "?p='+p+'&q='+document.getElementById('" + Attributes["box"] + "').value+'&s=" + pagesize + "'";
        }

        protected override Script CreateFunction()
        {
            string fun = "dosearch";
            return new Script(fun, new string[] { "p", "q" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int PageSize = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            pageUrlFormat = "javascript:" + query["fun"];

            List<QueryItem> qs = new List<QueryItem>();

            int region = TypeParse.ToInt(query.Get("region"), -1);
            // Region filters only when positive; a missing or non-numeric value gives -1 and is
            // ignored.
            if (region > 0)
            {
                QueryItem item = new QueryItem();
                item.Compare ="=";
                item.Field = "region";
                item.Value = region.ToString();
                qs.Add(item);
            }

            string[] extns = { "extend1", "extend2", "extend3", "extend4", "extend5", "extend6" };
            HttpRequest d = query.CurrentRequest;
            foreach (var extn in extns)
            {
                string ext = d[extn];
                if (ext == null)
                {
                    ext = d[extn];
                }
                // A present parameter adds a condition even when empty; the value is quoted with
                // single quotes doubled, e.g. O'Neil becomes 'O''Neil'.
                if (ext != null)
                {
                    QueryItem item = new QueryItem();
                    item.Compare = "=";
                    item.Field = extn;
                    item.Value = "'" + ext.Replace("'", "''") + "'";
                    qs.Add(item);
                }
            }

            List<string> conds = new List<string>();
            foreach (QueryItem qi in qs)
            {
                // Example: region 3 and extend1=a give "region = 3 AND extend1 = 'a'"; with no
                // filters the condition string is empty.
                conds.Add(qi.Field + " " + qi.Compare + " " + qi.Value);
            }
            ObjectSet objs = ProfileAccess.Search(string.Join(" AND ", conds.ToArray()), pageIndex, PageSize);
            // Page count rounds up, and 0 results still give one page.
            pageCount = (objs.TotalCount - 1) / PageSize + 1;
            totalCount = objs.TotalCount;
            return objs.List;
        }
    }
}
