/*
 * Supplies a list of Meta.Contents.Sort counters for a list tag by passing the channel, sid, sort
 * fields, type, by field and count to Channels.SortBy. A group value above 0 passes the list
 * through GroupList.GetList instead.
 */
namespace Meta.Contents.Tags
{
    using Meta;
    using Meta.Contents;
    using Meta.Generating.Tags;
    using System;
    using System.Collections.Generic;

    public class Sort : DataList
    {

        public Sort(string expression) : base(expression)
        {
        }

        public Sort(string att,string par) : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            string cid = Attributes["cid"];

            // The cid attribute wins; otherwise the template's channelId is used.
            int channelId = string.IsNullOrEmpty(cid) ? ((Meta.Generating.Tags.Parser)Template).Attributes.GetInt("channelId") : TypeParse.ToInt(cid);
            int sid = Attributes.GetInt("sid");
            string[] sort = Attributes.GetString("so").Split(',');
            string type = Attributes["type"];
            string by = Attributes["by"];
            if (string.IsNullOrEmpty(by))
            {
                by = "sortid";
            }
            // Without a count attribute, at most 100 is requested.
            int count = Attributes.GetInt("count", 100);
            // A missing type returns an empty array and skips the lookup.
            if (string.IsNullOrEmpty(type))
            {
                return new string[0];
            }
           
            List<Meta.Contents.Sort> sorts = Channels.SortBy(by, type, channelId, sid, count, sort);
            int groupby = Attributes.GetInt("group");
            if (groupby > 0)
            {
                return GroupList.GetList(sorts, groupby);
            }
            return sorts;
        }
    }
}
