/*
 * Supplies the rows for a content list tag. It reads paging, channel, relation, sort, time-range,
 * user, type and raw-sql attributes, queries Accessor.GetContents, and writes the total and paging
 * values back into the template's attributes. The content code comes from the tag's type
 * attribute, else from the template's numeric type mapped through ContentConfig, else "proto".
 * When pagin is set, the template's PageIndex replaces the tag's pageindex, and the computed page
 * count drives Template.HasMorePages.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Meta.Data;
    using Meta.Generating;
    using Meta.Generating.Tags;

    public class Clist : DataList
    {
        #region constructor and destructor
        public Clist(string expression) : base(expression) { }

        public Clist(string att, string par) : base(att, par) { }

        #endregion

        protected override object GetProvider()
        {
            bool p = Attributes.GetBool("pagin");
            int pagecount = Attributes.GetInt("pagecount");
            int pageindex = Attributes.GetInt("pageindex");
            // Page index and page size are both clamped to at least 1, so a missing or zero value
            // still yields one row on the first page.
            if (pageindex < 1) pageindex = 1;
            if (p)
                pageindex = this.Template.PageIndex;
            int pagesize = Attributes.GetInt("pagesize");
            if (pagesize < 1) pagesize = 1;
            Guid cid = Attributes.GetGuid("cid");
            // With no cid attribute, the list falls back to the template's contentid.
            if (cid == Guid.Empty)
                cid = Template.Attributes.GetGuid("contentid");

            int relationId = Attributes.GetInt("re");


            // A relation id of -1 or less produces an empty filter array. For example, re="3"
            // passes {3}.
            int[] re = relationId > -1 ? new int[] { relationId } : new int[] { };

            SortOrder so = new SortOrder();
            string s_so = Attributes["so"];
            if (!string.IsNullOrEmpty(s_so))
            {
                // Each comma-separated entry is a sort field. An entry ending in "desc" (in any
                // case) sorts descending, with those four characters cut off, so "dateline desc"
                // sorts on "dateline " descending; any other entry uses AddField's default order.
                string[] s = s_so.Split(',');
                foreach (string path in s)
                {
                    if (path.ToLower().EndsWith("desc"))
                        so.AddField(path.Substring(0, path.Length - 4), SortOrderType.DESC);
                    else
                        so.AddField(path);
                }
            }

            int days = Attributes.GetInt("days");
            int uid = Attributes.GetInt("uid");
            int sid = Attributes.GetInt("sid");
            string code = Attributes["type"];
            if (string.IsNullOrEmpty(code))
            {
                int type = Template.Attributes.GetInt("type");
                code = ContentConfig.GetCode(type);
            }
            if (string.IsNullOrEmpty(code))
                code = "proto";
            DateTime stime = DateTime.MinValue;
            DateTime etime = DateTime.MinValue;
            // With days > 0 the window runs from now minus days to now; otherwise both bounds stay
            // at DateTime.MinValue.
            if (days > 0)
            {
                stime = DateTime.Now.AddDays(-days);
                etime = DateTime.Now;
            }
            string sql = Attributes["sql"];
            ObjectSet os = Accessor.GetContents(code, uid, cid, re, sid, stime, etime, sql, pageindex, pagesize, so);
            PluginItem pt = ContentConfig.GetConfig().Get(code);
            // Extended data is loaded for each item only when the content type's plugin allows
            // extension.
            if (pt.AllowExtend)
            {
                foreach (Content content in os.List)
                {
                    content.LoadExtendData();
                }
            }
            Template.Attributes["total"] = os.TotalCount.ToString();
            if (p)
            {
                // The page count is the total divided by the page size, rounded up: 45 items at
                // size 10 gives 4 with remainder 5, so 5 pages.
                int counts = os.TotalCount / pagesize;

                if (os.TotalCount % pagesize > 0)
                    counts++;
                // A pagecount attribute above 1 is capped at the real page count, so pagecount 8
                // with 5 pages becomes 5. HasMorePages is raised only while the current page is
                // below that cap.
                if (pagecount > 1 && pagecount > counts)
                    pagecount = counts;

                Template.Attributes["pageall"] = counts.ToString();
                
                if (pagecount > 1 && pagecount > Template.PageIndex)
                {
                    Template.HasMorePages = true;
                }
                Template.Attributes["pagecount"] = pagecount.ToString();
                //超过设定的总页数则关闭当前页的分页处理
                if (Template.PageIndex > 100)
                {
                    Template.HasMorePages = false;
                }
            }
            return os.List;
        }
    }
}
