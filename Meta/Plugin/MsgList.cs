/*
 * Feeds a server-rendered list with one page of messages from a group and records the total on the
 * parser. When the pagin attribute is set, it follows the template's page index and limits how
 * many pages are reported.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Generating;
using Meta.Data;

namespace Meta.Plugin
{
    public class MsgList : DataList
    {
        public MsgList(string expression) : base(expression) { }
        public MsgList(string att, string par) : base(att, par) { }
        protected override object GetProvider()
        {
            bool pagin = Attributes.GetBool("pagin");
            int pageCount = Attributes.GetInt("pagecount");
            int pageIndex = Attributes.GetInt("pageindex");
            if (pageIndex < 1) pageIndex = 1;
            if (pagin) { pageIndex = Template.PageIndex; }
            int pageSize = Attributes.GetInt("pagesize");
            if (pageSize < 1) pageSize = 1;
            int groupId = Attributes.GetInt("gid");
            string so = Attributes["so"];
            if (!string.IsNullOrEmpty(so)) so = so.Replace("desc"," desc");
            ObjectSet os = MessageAccess.GetMessages(groupId, 1,1,null,pageIndex, pageSize,so);
            ((Parser)Template).Attributes["total"] = os.TotalCount.ToString();
            if (pagin)
            {
                // The pagecount value is capped to ceiling(total/pageSize); for example, 45
                // messages at 10 per page give 5, so a requested 8 becomes 5. HasMorePages is set
                // while the current page is below that count and is cleared past page 100.
                if (pageCount > 1)
                {
                    int x = os.TotalCount / pageSize;
                    if (os.TotalCount % pageSize > 0) x++;
                    if (pageCount > x) pageCount = x;
                }
                if (pageCount > 1 && pageCount > Template.PageIndex)
                    Template.HasMorePages = true;
                ((Parser)Template).Attributes["pagecount"] = pageCount.ToString();
                if (Template.PageIndex > 100) Template.HasMorePages = false;
            }
            return os.List;
        }
    }
}
