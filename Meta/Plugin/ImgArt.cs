/*
 * Supplies the article list for an image data list. It takes channel ids from cids, or else from
 * channels named by the name attribute under the template's channel, or else from the template
 * channel itself. It adds an optional recommend filter and a sort order parsed from so, and
 * returns one page of articles with images.
 */
using System;
using Meta.Web;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Contents;
using Meta.Data;
using System.Collections.Generic;

namespace Meta.Plugin
{
    public class ImgArt : DataList
    {
        public ImgArt(string expression) : base(expression)
        {
            
        }

        public ImgArt(string att, string par) : base(att, par)
        {

        }

        protected override object GetProvider()
        {
            int channelId = this.Template.Attributes.GetInt("channelId");
            Channel channel = Channels.GetChannel(channelId);
            bool tit = Attributes.GetBool("tit");
            int pageIndex = Attributes.GetInt("pageindex");
            // Page index and page size are raised to at least 1.
            if (pageIndex < 1) pageIndex = 1;
            int pageSize = Attributes.GetInt("pagesize");
            if (pageSize < 1) pageSize = 1;
            string cids = Attributes["cids"];
            if (string.IsNullOrEmpty(cids))
            {
                string channels = Attributes["name"];
                if (!string.IsNullOrEmpty(channels))
                {
                    List<Channel> clst = Channels.GetChannelsByName(channelId, channels);
                    for(int i=0;i<clst.Count;i++)
                    {
                        // This builds a comma list of the matched channels; for example, channels
                        // 4 and 9 give "4,9".
                        cids += (i>0?",":"") + clst[i].ChannelId;
                    }
                }else
                {
                    cids = channelId.ToString();
                }
            }
            string[] arr1 = cids.Split(',');
            int[] channelIds = new int[arr1.Length];
            for (int i = 0; i < arr1.Length; i++)
            {
                // Entries that are not numbers become -1 and are kept in the array rather than
                // dropped.
                channelIds[i] = TypeParse.ToInt(arr1[i],-1);
            }
            int re = Attributes.GetInt("re");
            // A re value below 0 sends no recommend filter.
            int[] recommends = re > -1 ? new int[]{re}:new int[0];
            SortOrder so = new SortOrder();
            string sort = Attributes["so"];
            if (!string.IsNullOrEmpty(sort))
            {
                string[] arr = sort.Split(',');
                foreach (string sf in arr)
                {
                    // The "desc" test ignores case, and only the last four characters are cut.
                    // "createdate desc" therefore sorts by "createdate " with the space kept; "id"
                    // sorts ascending.
                    if (sf.ToLower().EndsWith("desc"))
                        so.AddField(sf.Substring(0,sf.Length-4),SortOrderType.DESC);
                    else
                        so.AddField(sf);
                }
            }
            string filter = "hasimage=1";
            // Only on SQL Server, and only when tit is set, rows whose titleimage converts to a
            // positive int also pass the filter.
            if (tit && MetaConfig.GetSection("data").Get("dbtype").ToLower() == "sqlserver")
                filter += " or convert(int,titleimage)>0";
            ObjectSet objs = Meta.Contents.Accessor.GetContents("art", -1, channelIds,recommends, DateTime.MinValue, DateTime.MinValue, filter, pageIndex, pageSize, so);
            return objs.List;
        }
    }

}
