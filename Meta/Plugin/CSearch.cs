/*
 * Provides an on-site search tag whose results load through a client-side function named dosearch
 * plus the tag ID. SetAttributes posts the format, the pager and the page-link pattern, and
 * registers a first call with page 1 on body load. GetPostPage builds the request URL that this
 * function calls. On the server, CreateObject reads the query and resolves the channel, then turns
 * region, extended-field and sort parameters into query conditions. It fetches one page of
 * content, copies extended values onto each item and sets the paging totals.
 */
using System;
using Meta.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Meta.Contents;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Plugin
{
    /// <summary>
    /// 站内搜索
    /// </summary>
    [TagName("csearch")]
    public class CSearch : DynamicDataList
    {
        public CSearch()
            : base()
        {
        }

        public CSearch(string expression)
            : base(expression)
        { }
        private string format;

        public CSearch(string att, string par)
            : base(att, par)
        {
            // Only this constructor keeps the tag's inner text as the result format. SetAttributes
            // then substitutes context values into it.
            this.format = par;
        }

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }

        protected override void SetAttributes()
        {
            string pager = Attributes["Pager"];

            this.format = Contexts.Replace(this.format, this.Template);
            pager = Contexts.Replace(pager, this.Template);

            this.PostData.Add("format", this.format);
            this.PostData.Add("pager", pager);
            // The {0} placeholder becomes the page number. CreateObject puts this pattern into
            // pageUrlFormat, so each pager link becomes a javascript: call to the same function.
            this.PostData.Add("fun", "dosearch" + this.ID + "({0})");
            this.Template.Script.RegisterBodyOnLoad("dosearch" + this.ID, "dosearch" + this.ID + "(1)");
        }

        protected override string GetPostPage()
        {
            int pagesize = TypeParse.ToInt(Attributes["pagesize"], 50);
            int cid = TypeParse.ToInt(Attributes["cid"], -1);

            string boxid = Attributes["box"];
            if (!string.IsNullOrEmpty(boxid))
            {
                // The return value is spliced into a single-quoted script string, where '+p+'
                // inserts the function's page argument. The rest of the query string comes at call
                // time from the value of the element whose id is box, or from location.search when
                // box is not set.
                return base.GetPostPage() + "?p='+p+'&s=" + pagesize + "&cid=" + cid + "&'+document.getElementById('" + Attributes["box"] + "').value+'";
            }
            return base.GetPostPage() + "?p='+p+'&s=" + pagesize + "&cid=" + cid + "&'+location.search+'";
        }

        protected override Meta.Generating.Script CreateFunction()
        {
            string funname = "dosearch" + this.ID;
            return new Script(funname, "p");
        }

        private static bool IsSafeField(string field)
        {
            // Accepts only word characters, dots and square brackets, with optional surrounding
            // spaces. So "title", "a.b" and "[name]" pass, while an empty name or one containing
            // commas or parentheses does not.
            return Regex.IsMatch(field, @"^\s*[\w\.\[\]]+\s*$");
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int pageSize = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            this.pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            this.pageUrlFormat = "javascript:" + query["fun"];

            string q = query.Get("q");
            int cid = TypeParse.ToInt(query.Get("cid"), -1);

            DateTime sd = TypeParse.ToDateTime(query.Get("sd"), DateTime.MinValue);
            DateTime ed = TypeParse.ToDateTime(query.Get("ed"), DateTime.MinValue);

            // A cid from the posted query takes priority, and the raw request is the fallback.
            // With neither giving a valid id, the result is an empty list and pageCount and
            // totalCount are not set.
            if (cid < 0) cid = TypeParse.ToInt(query.CurrentRequest["cid"], -1);
            if (cid < 0)
            {
                return new List<Content>();
            }

            Channel channel = Channels.GetChannel(cid);

            //搜索条件
            List<QueryItem> items = new List<QueryItem>();

            //地区
            int rn = TypeParse.ToInt(query.Get("rn"), -1);
            if (rn > 0)
            {
                QueryItem item = new QueryItem();
                item.Compare = " in ";
                item.Field = "region";
                // The region condition covers the ids that Dictionarys.GetChildIds returns for rn.
                // For example, ids 3 and 4 give region in (3,4).
                item.Value = "(" + StringHelper.Join(",", Dictionarys.GetChildIds(rn)) + ")";
                items.Add(item);
            }

            //扩展属性字段
            List<ExtendField> fields = DataExtend.GetFields(channel.ExtendId);
            foreach (ExtendField item in fields)
            {
                // Each extended field is looked up by its extend name first and its column name
                // second. A value found either way becomes a quoted equality condition after
                // Query.CleanSqlString.
                string colname = query.Get(item.ExtendName);
                if (string.IsNullOrEmpty(colname)) colname = query.Get(item.FieldName);
                if (!string.IsNullOrEmpty(colname))
                {
                    QueryItem qi = new QueryItem();
                    qi.Compare = "=";
                    qi.Field = item.FieldName;
                    qi.Value = "'" + Query.CleanSqlString(colname) + "'";
                    items.Add(qi);
                }
            }

            SortOrder sortOrder = new SortOrder();
            string so = query.CurrentRequest["so"];
            if (!string.IsNullOrEmpty(so))
            {
                string[] sos = so.Split(',');
                foreach (string s in sos)
                {
                    // so=titledesc,id sorts by title descending, then id ascending. "title desc"
                    // leaves "title " with a trailing space, which still passes IsSafeField. Any
                    // entry that fails the check is dropped.
                    if (s.ToLower().EndsWith("desc"))
                    {
                        string field = s.Substring(0, s.Length - 4);
                        if (IsSafeField(field)) sortOrder.AddField(field, SortOrderType.Desc);
                    }
                    else if (IsSafeField(s))
                    {
                        sortOrder.AddField(s);
                    }
                }
            }
            string contentType = channel.ContentTypeCode;
            int coneentType = -1;
            ObjectSet objectSet = Meta.Contents.Accessor.GetContents(contentType, coneentType, new int[] { cid }, q, sd, ed, items.ToArray(), pageIndex, pageSize, sortOrder);

            //加载扩展属性
            List<Content> list = new List<Content>();
            foreach (Content item in objectSet.List)
            {
                //如果允许扩展
                if (item.AllowExtend)
                {
                    ExtendRow extendRow = DataExtend.GetExtendRow(item.Id, item.ChannelId, item.Channel.ExtendId);
                    if (extendRow != null && extendRow.Count > 0)
                    {
                        foreach (string key in extendRow.Keys)
                        {
                            item[key] = extendRow[key].ToString();
                        }
                    }
                }
                list.Add(item);
            }
            // The page count is rounded up: 101 results at 50 per page give 100/50+1 = 3. With 0
            // results it is still one page, because -1/50 truncates to 0.
            this.pageCount = (objectSet.TotalCount - 1) / pageSize + 1;
            this.totalCount = objectSet.TotalCount;
            return list;
        }
    }
}
