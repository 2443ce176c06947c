/*
 * AttArt is a template data-list tag that lists article contents that carry attachments.
 * GetProvider reads paging, channel ids, a recommendation value and a sort order from the tag
 * attributes. It then asks Meta.Contents.Accessor for one page of "art" contents whose attachfiles
 * column is not empty, and returns that page's list.
 */
using System;
using Meta.Generating.Tags;
using Meta.Data;
namespace Meta.Plugin
{
    	/// <summary>
    	/// AttArt 的摘要说明
    	/// </summary>
    	public class AttArt:DataList
    	{
            public AttArt(string expression)
                : base(expression)
            { }
            public AttArt(string att, string par)
                : base(att, par)
            { }

            protected override object  GetProvider()
            {
                int channelId = Template.Attributes.GetInt("channelId");
                var channel = Meta.Contents.Channels.GetChannel(channelId);

                Attributes.GetBool("tit");
                int pageIndex = Attributes.GetInt("pageindex");
                // Missing or invalid paging values are raised to 1, so the query always asks for
                // page 1 or later with at least one row.
                if (pageIndex < 1)
                    pageIndex = 1;
                int pageSize = Attributes.GetInt("pagesize");
                if (pageSize < 1)
                    pageSize = 1;
                // cids is a comma-separated list of channel ids, and the template's own channelId
                // is used when it is absent. For example, "3,7" becomes { 3, 7 }.
                string cids = Attributes["cids"];
                if (String.IsNullOrEmpty(cids))
                    cids = channelId.ToString();

                string[] _cids = cids.Split(',');
                int[] cs = new int[_cids.Length];
                for (int i = 0; i < _cids.Length; i++)
                {
                    cs[i] = TypeParse.ToInt(_cids[i], -1);
                }

                //推荐
                int re = Attributes.GetInt("re");
                // An re of -1 or less sends an empty array, meaning no recommendation value.
                // Otherwise only that one value is passed.
                int[] rs = re <= -1 ? new int[] { } : new int[] { re };


                //排序
                SortOrder so = new SortOrder();
                string strso = Attributes["so"];
                if (!String.IsNullOrEmpty(strso))
                {
                    string[] muses = strso.Split(',');
                    foreach (string s in muses)
                    {
                        // An entry ending in desc, in any letter case, sorts descending on the
                        // text before those four letters, so "hitsdesc" sorts on hits descending.
                        // Any other entry uses AddField's default order.
                        if (s.ToLower().EndsWith("desc"))
                            so.AddField(s.Substring(0, s.Length - 4), SortOrderType.Desc);
                        else
                            so.AddField(s);
                    }
                }

                // Passed as a raw query condition that keeps only rows whose attachfiles value is
                // not an empty string.
                string attributeQuery = "attachfiles<>''";




                var os = Meta.Contents.Accessor.GetContents("art", -1, cs, rs, DateTime.MinValue, DateTime.MinValue, attributeQuery, pageIndex, pageSize, so);


                return os.List;
            }

    	}
}
