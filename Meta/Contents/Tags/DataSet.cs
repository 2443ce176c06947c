/*
 * Builds the paged content set for a data tag from the tag's attributes and the surrounding
 * template. It picks the channel ids, recommend flag, sort order, date window, content type and
 * page, passes them all to Accessor.GetContents, loads extend data when the type allows it, and
 * then writes the total and paging values back into the template's attributes.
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
    /// 数据集
    /// </summary>
    public class DataSet : DataView
    {
        public DataSet(string expression) : base(expression) { }
        public DataSet(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            // The template's channel is the fallback when neither cids nor cid is given.
            int ch = Template.Attributes.GetInt("channelId");
            bool pagin = Attributes.GetBool("pagin");
            int pagecount = Attributes.GetInt("pagecount");
            int pageindex = Attributes.GetInt("pageindex");
            if (pageindex < 1) pageindex = 1;
            // With pagin on, the template's current page replaces any pageindex attribute, even
            // one below 1.
            if (pagin)
            {
                pageindex = Template.PageIndex;
            }
            int pagesize = Attributes.GetInt("pagesize");
            // Clamping to 1 also keeps the page-count division below from dividing by zero.
            if (pagesize < 1) pagesize = 1;

            string scid = Attributes["cids"];
            if(string.IsNullOrEmpty(scid)) scid = Attributes["cid"];
            // The lookup order is cids, then cid, then the template channel, then "-1".
            if (string.IsNullOrEmpty(scid))
            {
                if (ch > -1)
                {
                    scid = ch.ToString();
                }
                else
                {
                    scid = "-1";
                }
            }
            string[] _cids = scid.Split(',');
            int[] cids = new int[_cids.Length];
            for (int i = 0; i < _cids.Length; i++)
            {
                // A non-numeric entry, such as the empty one in "1,,2", makes int.Parse throw.
                int c = int.Parse(_cids[i]);
                cids[i] = c;
            }

            int re = Attributes.GetInt("re");
            // A re of -1 means no recommend filter, so an empty array is passed.
            int[] recommend = re > -1 ? new int[] { re } : new int[] { };

            SortOrder order = new SortOrder();
            string so = Attributes["so"];
            if (!string.IsNullOrEmpty(so))
            {
                string[] sorts = so.Split(',');
                foreach (string sort in sorts)
                {
                    // The suffix check ignores case, so "hitsDESC" becomes field "hits"
                    // descending; "hits desc" keeps its trailing space as "hits ".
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

            int days = Attributes.GetInt("days");
            int uid = Attributes.GetInt("uid");
            int aid = Attributes.GetInt("aid");
            int sid = Attributes.GetInt("sid");

            string type = Attributes["type"];
            // With no type attribute, the template's numeric type is mapped to a code, and "proto"
            // is the last fallback.
            if (string.IsNullOrEmpty(type)) 
            {
                int t = Template.Attributes.GetInt("type");
                type = ContentConfig.GetCode(t);
            }
            if (string.IsNullOrEmpty(type))
            {
                type = "proto";
            }
            DateTime dStart = DateTime.MinValue;
            DateTime dEnd = DateTime.MinValue;
            // For days 7, the window runs from seven days ago to now; otherwise both ends stay
            // MinValue.
            if (days > 0)
            {
                dStart = DateTime.Now.AddDays(-days);
                dEnd = DateTime.Now;
            }

            string sql = Attributes["sql"];
            ObjectSet set = Accessor.GetContents(type, uid, aid, cids, recommend, sid, dStart, dEnd, sql, pageindex, pagesize, order);


            PluginItem item = ContentConfig.GetConfig().Get(type);
            if (item.AllowExtend)
            {
                foreach (Content content in set.List)
                {
                    content.LoadExtendData();
                }
            }
            Template.Attributes["total"] = set.TotalCount.ToString();
            
            if (pagin)
            {
                // This rounds up, so a total of 45 with pagesize 20 gives 2 plus 1 for the
                // remainder, which is 3 pages.
                int _pageCount = set.TotalCount / pagesize;
                if (set.TotalCount % pagesize > 0) _pageCount++;
                // A requested pagecount above 1 is capped to the real page count.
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
                // Past page 100, no further pages are offered.
                if (Template.PageIndex > 100)  Template.HasMorePages = false;
            }

            return set;
        }
    }
}
