/*
 * Builds a paged content search list in two halves that share the posted values. On the page side,
 * SetAttributes resolves the format and pager attributes against the Template and posts them with
 * a paging call, then registers an onload call that loads page 1. GetPostPage and CreateFunction
 * produce a client function named from ID, taking p and q, that requests the post page. On the
 * server side, CreateObject reads those request values, queries the channel's contents and sets
 * the paging fields.
 */
using System;
using System.Web;
using System.Collections.Generic;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;

namespace Meta.Contents.Tags
{
    public class SearchH : DynamicDataList
    {
        /// <summary>
        /// Starts as the constructor's par value and is replaced by its Template-resolved form in
        /// SetAttributes.
        /// </summary>
        string format;

        public SearchH()
        {
        }

        public SearchH(string expression)
            : base(expression)
        {
        }

        public SearchH(string att, string par)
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
            string pager = Attributes["Pager"];
            format = Contexts.Replace(format, Template);
            pager = Contexts.Replace(pager, Template);
            PostData.Add("format", format);
            PostData.Add("pager", pager);
            string fun = Attributes["fun"];
            if (string.IsNullOrEmpty(fun))
            {
                // The paging call keeps {0} for the page number and turns the current query
                // string's leading ? into & so it appends to the post URL.
                PostData.Add("fun", "_search" + ID + "({0},location.search.replace('?','&'))");
            }
            else
            {
                PostData.Add("fun", fun);
            }

            // Runs the search for page 1 as soon as the page body loads.
            Template.Script.RegisterBodyOnLoad("_search" + ID, "_search" + ID + "(1,location.search.replace('?','&'))");
        }

        protected override string GetPostPage()
        {
            int size = TypeParse.ToInt(Attributes["pagesize"], 50);
            string cid = Attributes["cid"];
            // The quotes end and reopen the client string literal so p and q are joined in at run
            // time; a missing pagesize gives s=50.
            return base.GetPostPage() + "?p='+p+q+'&s=" + size + "&c=" + cid;
        }

        protected override Script CreateFunction()
        {
            return new Script("_search" + ID, new string[] { "p", "q" });
        }

        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            int size = TypeParse.ToInt(query.CurrentRequest["s"], 50);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            // Paging links run the posted call with the page number in place of {0}.
            pageUrlFormat = "javascript:" + query["fun"];

            string title = query.Get("q");
            int cid = TypeParse.ToInt(query.Get("c"), -1);
            DateTime start = TypeParse.ToDateTime(query.Get("sd"), DateTime.MinValue);
            DateTime end = TypeParse.ToDateTime(query.Get("ed"), DateTime.MinValue);
            // The c value wins; request cid is the fallback, and with neither valid nothing is
            // returned.
            if (cid < 0)
            {
                cid = TypeParse.ToInt(query.CurrentRequest["cid"], -1);
            }

            if (cid < 0)
            {
                return null;
            }

            Channel channel = Channels.GetChannel(cid);
            List<ExtendField> fields = DataExtend.GetFields(channel.ExtendId);
            List<QueryItem> items = new List<QueryItem>();
            HttpRequest request = query.CurrentRequest;
            string cvalue;
            QueryItem tmp;
            foreach (ExtendField ef in fields)
            {
                // Takes the value by ExtendName, else the request value by FieldName; only
                // non-empty values become quoted equality filters.
                cvalue = query.Get(ef.ExtendName);
                if (string.IsNullOrEmpty(cvalue))
                {
                    cvalue = request[ef.FieldName];
                }

                if (!string.IsNullOrEmpty(cvalue))
                {
                    tmp = new QueryItem();
                    tmp.Compare = "=";
                    tmp.Field = ef.FieldName;
                    tmp.Value = "'" + Query.CleanSqlString(cvalue) + "'";
                    items.Add(tmp);
                }
            }

            string contenttype = channel.ContentTypeCode;
            int contentid = -1;
            ObjectSet list = Meta.Contents.Accessor.GetContents(contenttype, contentid, new int[] { cid }, title, start, end, items.ToArray(), pageIndex, size, new SortOrder());
            List<Content> results = new List<Content>();
            foreach (Content c in list.List)
            {
                if (c.AllowExtend)
                {
                    c.LoadExtendData();
                }

                results.Add(c);
            }

            // Ceiling division: 101 items at size 50 give (100/50)+1 = 3 pages, and 0 items give 1
            // page.
            pageCount = (list.TotalCount - 1) / size + 1;
            totalCount = list.TotalCount;

            return results;
        }
    }
}
