/*
 * Data list tag that lists contents related to one content item. The item is the template's
 * current Content, or else one loaded by the template's ID with a type code taken from stype,
 * type, the template's type id or "proto". Related items come from Accessor.GetContents, filtered
 * by the cids channel list and the sty value. With pagin set, it takes the page from the template,
 * publishes total, pageall and pagecount, and sets HasMorePages so the generator renders further
 * pages.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Generating.Tags;
namespace Meta.Contents.Tags
{
    /// <summary>
    /// 相关文章
    /// </summary>
    public class Rels : Generating.Tags.DataList
    {
        public Rels(string expression)
            : base(expression)
        {
        }
        public Rels(string att, string par)
            : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            int sty = Attributes.GetInt("sty", 0);
            int pageSize = Attributes.GetInt("pagesize");
            // A page size below 1 falls back to 10.
            if (pageSize < 1)
                pageSize = 10;
            bool isPaging = Attributes.GetBool("pagin");
            int pageCount = Attributes.GetInt("pagecount");
            int pageIndex = Attributes.GetInt("pageindex");
            if (pageIndex < 1)
                pageIndex = 1;
            if (isPaging)
            {
                // When paging, the template's current page replaces the pageindex attribute.
                pageIndex = this.Template.PageIndex;
            }
            string cids = this.Attributes.GetString("cids");
            string[] cid1 = cids.Split(',');
            List<int> list = new List<int>();
            foreach (string c in cid1)
            {
                int cidInt = TypeParse.ToInt(c);
                // Entries that convert to -1 or less are dropped from the channel filter.
                if (cidInt > -1)
                    list.Add(cidInt);
            }
            Content data = this.Template.CurrentData as Content;
            if (data == null)
            {
                string cntp = this.Attributes["stype"];
                if (string.IsNullOrEmpty(cntp))
                    cntp = this.Attributes["type"];
                if (string.IsNullOrEmpty(cntp))
                {
                    int tetypeid = this.Template.Attributes.GetInt("type");
                    cntp = ContentConfig.GetCode(tetypeid);
                }
                if (string.IsNullOrEmpty(cntp))
                    cntp = "proto";
                int cntId = this.Template.Attributes.GetInt("ID");
                data = Accessor.GetContent(cntp, cntId);
            }
            // When no content is found, an empty array is returned and the list renders nothing.
            if (data == null)
                return new string[] { };
            ObjectSet set = Accessor.GetContents(this.Attributes["type"], data.ContentId, list.ToArray(), sty, pageIndex, pageSize);
            this.Template.Attributes["total"] = set.TotalCount.ToString();
            if (isPaging)
            {
                // pc2 is the total divided by the page size, rounded up: 25 items at 10 per page
                // give 3.
                int pc2 = set.TotalCount / pageSize;
                if ((set.TotalCount % pageSize) > 0)
                    pc2++;
                // pagecount limits the run only when it is above 1. With pagecount 5 and pc2 3 it
                // becomes 3, and HasMorePages is then set on pages 1 and 2.
                if (pageCount > 1 && pageCount > pc2)
                    pageCount = pc2;
                this.Template.Attributes["pageall"] = pc2.ToString();
                if (pageCount > 1 && pageCount > this.Template.PageIndex)
                    this.Template.HasMorePages = true;
                this.Template.Attributes["pagecount"] = pageCount.ToString();
                // Whatever the counts say, no further page is requested once the template is past
                // page 100.
                if (this.Template.PageIndex > 100)
                    this.Template.HasMorePages = false;
            }
            int group = this.Attributes.GetInt("group");
            // A group value above 0 returns the list split by GroupList.GetList instead of the
            // flat list.
            if (group > 0)
            {
                return Meta.Generating.Tags.GroupList.GetList(set.List, group);
            }
            return set.List;
        }
    }
}
