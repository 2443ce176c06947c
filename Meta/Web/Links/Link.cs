/*
 * Gives a data list one page of hotlinks for a group, with paging and group taken from the tag
 * attributes.
 */
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace Meta.Web.Links
{
    public class Link:DataList
    {
        public Link(string expression)
            :base(expression)
        {
        }

        public Link(string att, string par):base(att, par)
        {
        }

        /// <summary>
        /// 获取数据源
        /// </summary>
        protected override object GetProvider()
        {
            // pageSize defaults to 100 and pageIndex to 1. groupId is passed through unchecked.
            int pageSize = Attributes.GetInt("pagesize");
            int pageIndex = Attributes.GetInt("pageIndex");
            int groupId = Attributes.GetInt("groupId");

            if (pageSize < 1)
                pageSize = 100;

            if (pageIndex < 1)
                pageIndex = 1;

            // Visitors only ever get Approved links from this tag.
            ObjectSet set = HotlinkAccess.GetHotlinks(groupId, ApproveState.Allow, pageIndex, pageSize);
            // The cast expects set.List to be a List<object>; any other list type throws
            // InvalidCastException here.
            return (System.Collections.Generic.List<object>)set.List;
        }
    }
}
