/*
 * Loads the contents attached to one content item and exposes them as the data source of a view
 * tag. The item is the one named by the gid attribute, or else the template's current data. When
 * paging is on, the page index comes from the template rather than from attributes. After the
 * query it writes total, pageall and pagecount back into the template attributes and sets the
 * template's more-pages flag, so later tags can render the pager.
 */
using System; 
using System.IO.Compression;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// 获取附加模型
    /// </summary>
    public class Alist : DataView
    {
        public Alist(string expression) : base(expression) { }
        public Alist(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            Content content = null;
            // An empty gid means no explicit item was asked for, so the item being rendered by the
            // template is used instead; without either, no data is returned.
            Guid gid = Attributes.GetGuid("gid");
            string type = Attributes["type"];
            if (gid == Guid.Empty) 
            {
                content = Template.CurrentData as Content;
            }
            else 
            {
                content = Accessor.GetContent(gid);
            }
            if (content == null) 
            {
                return null;
            }

            bool pagin = Attributes.GetBool("pagin");
            int pagecount = Attributes.GetInt("pagecount");
            int pageindex = Attributes.GetInt("pageindex");
            if (pageindex < 1) pageindex = 1;
            // With pagin on, the template's page index overrides the pageindex attribute, so the
            // list follows the page being generated.
            if (pagin)
            {
                pageindex = Template.PageIndex;
            }
            int pagesize = Attributes.GetInt("pagesize");
            if (pagesize < 1) pagesize = 1;

            SortOrder order = new SortOrder();
            string so = Attributes["so"];
            if (!string.IsNullOrEmpty(so))
            {
                string[] sorts = so.Split(',');
                foreach (string sort in sorts)
                {
                    // The check for a "desc" suffix ignores case, and then exactly four characters
                    // are cut. For example, "hitsdesc" becomes field "hits" sorted descending,
                    // while "title" is added with the default order.
                    if (sort.ToLower().EndsWith("desc"))
                    {
                        order.AddField(sort.Substring(0, sort.Length - 4), SortOrderType.Desc);
                    }
                    else
                    {
                        order.AddField(sort);
                    }
                }
            }

            int uid = Attributes.GetInt("uid");
            ObjectSet set = Accessor.GetAttachContents(type, content, uid, pageindex, pagesize, order);
            // The total is published before any paging logic, so it is set even when pagin is off.
            Template.Attributes["total"] = set.TotalCount.ToString();

            if (pagin)
            {
                // Round-up page count: a total of 45 with pagesize 10 gives 45/10 = 4, plus one
                // for the remainder of 5, so 5 pages.
                int _pageCount = set.TotalCount / pagesize;
                if (set.TotalCount % pagesize > 0) _pageCount++;
                // A requested page count above 1 is capped at the real number of pages. For
                // example, pagecount 8 with 5 real pages becomes 5.
                if (pagecount > 1 && pagecount > _pageCount)
                {
                    pagecount = _pageCount;
                }
                Template.Attributes["pageall"] = _pageCount.ToString();
                if (pagecount > 1 && pagecount > Template.PageIndex)
                {
                    Template.HasMorePages = true;
                }
                Template.Attributes["pagecount"] = pagecount.ToString();
                // Past page 100 the more-pages flag is always cleared, whatever the counts say.
                if (Template.PageIndex > 100) Template.HasMorePages = false;
            }

            return set;
        }
    }
}
