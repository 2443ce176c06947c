/*
 * Builds template data from enumeration items for two tags. Both read a channelid attribute first
 * and return an empty result when it names a channel other than the template's. Both then pick
 * their items the same way: from the named type when a type attribute is set, or else from the
 * children of sortId. MultiSort pairs each item with its direct children. SortMenu returns a flat
 * list, cut to one page when paging attributes are given.
 */
using System;
using System.Collections.Generic;
using FendeVo.Configuration;
using Meta.Portal.Tags;
using Meta.Web.Common;

namespace FendeVo.Template
{
    public class MultiSort : MultiList
    {
        public MultiSort(string expression) : base(expression) { }
        public MultiSort(string att, string par) : base(att, par) { }

        protected override object[] GetProvider()
        {
            // When a channelid attribute is given, the tag renders only on that channel's page. On
            // any other page it yields no entries.
            int channelId = Attributes.GetInt("channelid");
            if (channelId > -1)
            {
                int cid = Template.Attributes.GetInt("channelid");
                if (cid != channelId)
                {
                    return new object[0];
                }
            }
            string type = Attributes["type"];
            int sortid = Attributes.GetInt("sortId");
            // Any non-empty type wins and sortId is then ignored. An empty or missing type uses
            // the children of sortId.
            List<EnumItem> list = string.IsNullOrEmpty(type) ? Enumerations.GetEnumChilds(sortid) : Enumerations.GetEnums(type);
            
            object[] result = new object[list.Count];
            // Each result entry is an object[2]: the item, then its child items.
            for (int i = 0; i < list.Count; i++)
            {
                object[] tem = new object[2];
                EnumItem item = list[i];
                tem[0] = item;
                // Only one level of children is fetched per item, so grandchildren never appear in
                // the nested list.
                List<EnumItem> nest = Enumerations.GetEnumChilds (item.Id);
                tem[1] = nest;
                result[i] = tem;
            }
            return result;
        }
    }
    
    public class SortMenu : DataList
    {
        public SortMenu(string expression) : base(expression) { }
        public SortMenu(string att, string par) : base(att, par) { }

        /// <summary>
        /// Same channel check as MultiSort. Paging works like Menu: page 2 with size 5 gives min 4,
        /// so items 5 to 9 are taken.
        /// </summary>
        protected override object GetProvider()
        {
            int channelId = Attributes.GetInt("channelid");
            if (channelId > -1)
            {
                int cid = Template.Attributes.GetInt("channelid");
                if (cid != channelId)
                {
                    return new List<EnumItem>();
                }
            }
            string type = Attributes["type"];
            int sortId = Attributes.GetInt("sortId");
            List<EnumItem> list = string.IsNullOrEmpty(type) ? Enumerations.GetEnumChilds(sortId) : Enumerations.GetEnums(type);
            
            int pageindex = Attributes.GetInt("pageindex");
            int pagesize = Attributes.GetInt("pagesize");
            // When either pageindex or pagesize is missing or below 1, the whole list comes back
            // unpaged.
            if (pageindex > 0 && pagesize > 0)
            {
                int min = (pageindex - 1) * pagesize - 1;
                List<EnumItem> temp = new List<EnumItem>();
                // The loop ends once the page holds pagesize items or the list runs out. A page
                // past the end gives an empty list, e.g. page 3 of size 5 over 8 items.
                for (int i = 0; temp.Count < pagesize && i < list.Count; i++)
                {
                    if (i > min)
                    {
                        temp.Add(list[i]);
                    }
                }
                return temp;
            }
            return  list;
        }
    }
}
