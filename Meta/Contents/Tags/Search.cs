/*
 * A dynamic, paged search list. SetAttributes posts the item format, the pager format and a paging
 * function name, and can run the search on page load. GetPostPage builds the callback URL carrying
 * the page, the caller's query and the size, index mode, type, channel and call values.
 * CreateObject either queries the full-text index, when idx is 1 and the site is not in aspx-page
 * mode, or runs a plain approved-content query with highlighting. Both paths then set the
 * inherited paging fields.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Meta.Generating;
    using System.Collections.Specialized;
    using System.Web;
    using Meta.Data;
    using Meta.Generating.Tags;

    public class Search : DynamicDataList
    {
        private string format;
        #region constructor and destructor
        public Search() { }

        public Search(string expression) : base(expression) { }

        public Search(string att, string par)
            : base(att, par)
        {
            // Only this constructor stores the format; the other constructors leave it null.
            format = par;
        }
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }
        #endregion

        protected override void SetAttributes()
        {
            string pager = Attributes["Pager"];
            format = Meta.Generating.Contexts.Replace(format, Template);
            pager = Meta.Generating.Contexts.Replace(pager, Template);
            PostData.Add("format", format);
            PostData.Add("pager", pager);
            String fun=Attributes["fun"];
            if (string.IsNullOrEmpty(fun))
            {
                // The default paging callback is the generated _search function, with a {0} slot
                // in its argument.
                PostData.Add("fun", "_search" + ID + "({0})");
            }
            else
                PostData.Add("fun", fun);
            
            if (Attributes.GetBool("a"))
            {
                // Setting the a attribute runs the search on body load, starting at page 1.
                Template.Script.RegisterBodyOnLoad(Fun(), Fun()+"(1)");
            }
        }
        private string Fun()
        {
            return "_search"+ID;
        }
        protected override string GetPostPage()
        {
            int size = TypeParse.ToInt(Attributes["pagesize"], 50);
            // The URL is placed inside a JavaScript string literal, and the '+p+' and '+q+'
            // segments close and reopen it, so the function's p and q arguments are concatenated
            // in at run time. pagesize defaults to 50.
            string postpage = base.GetPostPage() + "?p='+p+'&'+q+'&s=" + size;
            string type = this.Attributes["type"];
            string cid = this.Attributes["cid"];
            int index = Attributes.GetInt("index", 0);
            string call = Attributes["call"];
            postpage += "&idx=" + index;
            if (!string.IsNullOrEmpty(type))
            {
                postpage += "&t=" + type; 
            }
            if (!string.IsNullOrEmpty(cid))
            {
                postpage += "&c=" + cid;
            }
            if (!string.IsNullOrEmpty(call))
            {
                postpage += "&call=" + call;
            }
            return postpage;
        }
        protected override Meta.Generating.Script CreateFunction()
        {
            return new Meta.Generating.Script(Fun(), new string[] {"p", "q" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            ObjectSet os=null;
            // The page defaults to 1, the size to 50 and the index mode to 0.
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            int size = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            int index = TypeParse.ToInt(query.CurrentRequest["idx"], 0);
            string f = "<font color='red'>{0}</font>";
            if (index == 1 && !SiteConfig.GetConfig().AspxPage)
            {
                NameValueCollection ps = new NameValueCollection();

                // The referrer's parameters are copied first and the current query string second,
                // so the current request wins on duplicate keys.
                foreach (String key in query.RefRequest.Keys)
                {
                    ps[key] = query.RefRequest[key];
                }
                foreach (String key in query.CurrentRequest.QueryString)
                {
                    ps[key] = query.CurrentRequest.QueryString[key];
                }

                SearchQuery q = SearchIndexs.GetSearchQueryFromQueryString(ps);
                q.SegWord = true;
                q.PageIndex = pageIndex;
                q.PageSize = size;
                os = SearchIndexs.Search(q);
                // Index results are highlighted only when there is query text, with matches
                // wrapped in red font markup.
                if (!string.IsNullOrEmpty(q.QueryText))
                {
                    foreach (SearchItem item in os.List)
                        item.Description = q.FormatResult(item.Description, f);
                }
            }
            else
            {

                string key = query.Get("q");
                string type = query.Get("t");
                // The channel defaults to -1 and the type to "art". The key is URL-decoded as
                // UTF-8, and only approved contents are returned.
                int channelid = TypeParse.ToInt(query.Get("c"), -1);
                if (string.IsNullOrEmpty(type))
                    type = "art";
                key = HttpUtility.UrlDecode(key, Encoding.UTF8);
                os = Accessor.GetContents(type, -1, channelid, ApproveState.Approved, key, pageIndex, size, new SortOrder());
                double commonValue;
                string[] words = WordSeger.SegText(key, out commonValue);

                // Every segmented word longer than one character is highlighted, and then the
                // whole key is highlighted as well.
                foreach (Content c in os.List)
                {
                    foreach (string word in words)
                    {
                        if (word.Length > 1)
                        {
                            Format(c, word);
                        }
                    }
                    Format(c, key);
                }
            }
            pageUrlFormat = "javascript:"+query["fun"];
            totalCount = os.TotalCount;
            // The page count is (total - 1) / size + 1. With 45 items at size 10 this is 44 / 10 +
            // 1 = 5; with 0 items it is -1 / 10 + 1 = 1, because integer division truncates toward
            // zero.
            pageCount = (os.TotalCount - 1) / size + 1;
            return os.List;
        }
        private void Format(Content item, string word)
        {
            string f = "<font color='red'>{0}</font>";
            // string.Replace is ordinal and case-sensitive, and it wraps every occurrence of the
            // word.
            item.Description = item.Description.Replace(word,string.Format(f,word));
        }
    }
}
