/*
 * Template tag listing the attachments of a content item, chosen by the gid attribute or else the
 * template's current data. The list is filtered by the type and uid attributes and sorted by the
 * so attribute. Each attachment gets its member profile attached before the list is returned. The
 * tag writes total into the template attributes and, when paging, also pageall and pagecount, and
 * sets HasMorePages.
 */
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Contents;
using Meta.Data;
namespace Meta.Member.Tags
{
    /// <summary>
    /// 相关内容
    /// </summary>
    public class Alist : DataView
    {
        public Alist(string expression)
            : base(expression) { }

        public Alist(string att, string par)
            : base(att, par) { }

        protected override object GetProvider()
        {
            Meta.Contents.Content nrcon = null;
            System.Guid cid = this.Attributes.GetGuid("gid");
            string contentType = this.Attributes["type"];
            if (cid == System.Guid.Empty)
                nrcon = this.Template.CurrentData as Meta.Contents.Content;
            else
                nrcon = Accessor.GetContent(cid);
            // Without content there is no list and no paging attributes are written.
            if (nrcon == null) return null;
            bool pagin=this.Attributes.GetBool("pagin");
           int pageCount=this.Attributes.GetInt("pagecount");
            int pageIndex = this.Attributes.GetInt("pageindex");
            // pageindex and pagesize are raised to at least 1. With pagin set, the template's page
            // index replaces pageindex.
            if (pageIndex < 1)
                pageIndex = 1;
            if (pagin)
                pageIndex = this.Template.PageIndex;
            int pageSize = this.Attributes.GetInt("pagesize");
            if (pageSize < 1)
                pageSize = 1;
            Meta.Data.SortOrder os = new Meta.Data.SortOrder();
            string sos = this.Attributes["so"];
            if (!string.IsNullOrEmpty(sos))
            {
                // so is a comma list. An entry ending in desc, any case, sorts descending with its
                // last four characters cut, so "hits desc" becomes the field "hits " with its
                // space kept. Other entries use AddField's default order.
                string[] so = sos.Split(',');
                foreach (string s in so)
                {
                    if (s.ToLower().EndsWith("desc"))
                        os.AddField(s.Substring(0, s.Length - 4), SortOrderType.DESC);
                    else
                        os.AddField(s);
                }
            }
            int uid = this.Attributes.GetInt("uid");
            ObjectSet olist = Meta.Contents.Accessor.GetAttachContents(contentType,nrcon, uid, pageIndex, pageSize, os);
            foreach (Attach a in olist.List)
            {
               // One profile lookup per attachment on the page.
               a.SetMember( ProfileAccess.GetMember(a.UserId));
            }
            this.Template.Attributes["total"] = olist.TotalCount.ToString();
            if (pagin)
            {
                // Ceiling division: 45 items at size 10 give 5 pages.
                int pcount = olist.TotalCount / pageSize;
                if (olist.TotalCount % pageSize > 0)
                    pcount++;
                // A pagecount attribute above 1 is capped at the real page count. A value of 0 or
                // 1 is left as is and never sets HasMorePages.
                if (pageCount > 1 && pageCount > pcount)
                    pageCount = pcount;
                this.Template.Attributes["pageall"] = pcount.ToString();
                if (pageCount > 1 && pageCount > this.Template.PageIndex)
                    this.Template.HasMorePages = true;
                this.Template.Attributes["pagecount"] = pageCount.ToString();
                // Beyond page 100, HasMorePages is forced off whatever the counts say.
                if (this.Template.PageIndex > 100)
                {
                    this.Template.HasMorePages = false;
                }
            }
            return olist;
        }
    }
}
