/*
 * Builds a paged content list that the page loads on the client. At generation time, SetAttributes
 * and GetPostPage put the format, pager, callback and filters into post data and a query URL. The
 * generated function showlist{ID}(p) takes the page number, and the body onload calls it with 1.
 * When the request arrives, CreateObject reads the same keys back (p, s, t, c, r, d, so, sid, uid
 * or u), queries Accessor.GetContents and fills the paging fields. Both halves must keep their
 * parameter keys in step.
 */
using System;
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 动态数据标签的列表
    /// </summary>
    public class DList : Generating.Tags.DynamicDataList
    {
        /// <summary>
        /// Set only by the two-argument constructor, from par. The other constructors leave it null
        /// until SetAttributes runs it through Contexts.Replace.
        /// </summary>
        private string format;

        public DList()
            : base("")
        {
        }
        public DList(string expression)
            : base(expression)
        {
        }
        public DList(string att, string par)
            : base(att, par)
        {
            this.format = par;
        }

        protected override string GetClientElement()
        {
            return Attributes["client"];
        }


        protected override Type GetTagTypeForChildObject()
        {
            return typeof(View);
        }

        protected override void SetAttributes()
        {
            // Template placeholders in format and pager are resolved before they are posted. The
            // fun value is a format string whose {0} receives the page number, and CreateObject
            // turns it into the page link format.
            string pager = Attributes["Pager"];
            this.format = Generating.Contexts.Replace(format, this.Template);
            pager = Generating.Contexts.Replace(pager, this.Template);
            PostData.Add("format", format);
            PostData.Add("pager", pager);
            PostData.Add("fun", "showlist" + this.ID + "({0})");
            this.Template.Script.RegisterBodyOnLoad("loaddata_" + this.ID, "showlist" + this.ID + "(1)");
        }
        protected override string GetPostPage()
        {
            string contenttype = this.Attributes["type"];
            string sortIds = this.Attributes["cids"];
            string refId = this.Attributes["re"];
            string days = this.Attributes["days"];
            string specialId = this.Attributes["sid"];
            string sortOrder = this.Attributes["so"];
            string userId = Attributes["uid"];
            int pageSize = TypeParse.ToInt(Attributes["pagesize"], 20);
            // With no cids, the template's channel decides the list. If a name is given, all
            // channels of that name under it are joined with commas, so ids 5 and 9 give "5,9".
            // Otherwise the channel id alone is used.
            if (string.IsNullOrEmpty(sortIds))
            {
                int channelId = this.Template.Attributes.GetInt("channelid");
                string channelName = Attributes["name"];
                if (!string.IsNullOrEmpty(channelName))
                {//显示指定名称的栏目
                    List<Channel> channels = Channels.GetChannelsByName(channelId, channelName);
                    for (int i = 0; i < channels.Count; i++)
                    {
                        sortIds += (i > 0 ? "," : "") + channels[i].ChannelId;
                    }
                }
                else
                {
                    sortIds = channelId.ToString();
                }
            }
            //输出的子栏目都是专栏子栏目
            if (TypeParse.ToInt(sortIds) > Channels.SidepageChannelFactor)
            {
                // An id above Channels.SidepageChannelFactor is sent as -1.
                sortIds = "-1";
            }
            // The '+p+' piece closes and reopens a quoted JavaScript string, so the script's p
            // argument is spliced in when the page runs. A trailing call value is appended only
            // when it is non-empty.
            string path = base.GetPostPage() + "?p='+p+'&s=" + pageSize + "&t=" + contenttype + "&c=" + sortIds + "&r=" + refId + "&d=" + days + "&so=" + sortOrder + "&sid=" + specialId;
            if (!string.IsNullOrEmpty(userId))
            {
                path += "&uid=" + userId;
            }
            string call = this.Attributes["call"];
            if (!string.IsNullOrEmpty(call))
            {
                path += "&call=" + call;
            }
            return path;
        }
        protected override Generating.Script CreateFunction()
        {
            return new Generating.Script("showlist" + this.ID, "p");
        }

        protected override object CreateObject(Generating.Tags.DynamicQuery query, ref string errMsg)
        {
            // Any size below 1 is reset to 20, which also keeps the page-count division at the end
            // from dividing by zero.
            int pageSize = TypeParse.ToInt(query.CurrentRequest["s"], 20);
            if (pageSize < 1)
                pageSize = 20;
            int refId = TypeParse.ToInt(query.CurrentRequest["r"]);//摘自文章的id
            int[] sortIds = null;
            // A reference id above -1 becomes a one-element array; any other value gives an empty
            // array.
            if (refId > -1)
            {
                sortIds = new int[] { refId };
            }
            else
            {
                sortIds = new int[0];
            }
            SortOrder sortOrder = new SortOrder();
            string so = query.CurrentRequest["so"];
            if (!string.IsNullOrEmpty(so))
            {
                // Each comma-separated field ending in "desc", in any case, is sorted descending
                // with its last four characters cut off, so "hitsdesc" sorts on "hits". Other
                // fields use AddField's default order.
                string[] fds = so.Split(',');
                foreach (string f in fds)
                {
                    if (f.ToLower().EndsWith("desc"))
                    {
                        sortOrder.AddField(f.Substring(0, f.Length - 4), Meta.Data.SortOrderType.Desc);
                    }
                    else
                    {
                        sortOrder.AddField(f);
                    }
                }
            }
            int days = TypeParse.ToInt(query.CurrentRequest["d"]);
            pageIndex = TypeParse.ToInt(query.CurrentRequest["p"], 1);
            // Page links become javascript: calls of the posted fun format, for example
            // "javascript:showlist3(2)" for page 2.
            pageUrlFormat = "javascript:" + query["fun"];
            int userId = TypeParse.ToInt(query.Get("uid"));
            int specialId = TypeParse.ToInt(query.Get("sid"));
            // The user falls back from uid to u, and then to the signed-in user when both are 0.
            if (userId == 0)
            {
                userId = TypeParse.ToInt(query.Get("u"), 0);
                if (userId == 0)
                {
                    userId = Meta.Passport.Users.CurrentUser.UserId;
                }
            }
            string contenttype = query.Get("t");//文章类型: notice,poll,upload,link,infomation,prototype,Topic
            string sortId = query.Get("c");
            // The c list is split into integer ids, so "5,9" becomes {5, 9}.
            string[] sortIds2 = sortId.Split(',');
            int[] sorts = new int[sortIds2.Length];
            for (int i = 0; i < sortIds2.Length; i++)
            {
                int sId = TypeParse.ToInt(sortIds2[i]);
                sorts[i] = sId;
            }
            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            // A positive d limits the results to the last d days up to now. Otherwise both bounds
            // stay DateTime.MinValue.
            if (days > 0)
            {
                start = DateTime.Now.AddDays(-days);
                end = DateTime.Now;
            }
            ObjectSet set = Accessor.GetContents(contenttype, userId, sorts, sortIds, specialId, start, end, pageIndex, pageSize, sortOrder);
            PluginItem plugin = ContentConfig.GetConfig().Get(contenttype);
            // Extended data is loaded item by item, and only for content types whose plugin allows
            // extension.
            if (plugin.AllowExtend)
            {
                foreach (Content ct in set.List)
                {
                    ct.LoadExtendData();
                }
            }
            // This is ceiling division. 45 items at 20 per page give 44/20+1 = 3 pages. 0 items
            // give 1 page, because -1/20 truncates to 0.
            pageCount = (set.TotalCount - 1) / pageSize + 1;
            totalCount = set.TotalCount;
            return set.List;
        }
    }
}
