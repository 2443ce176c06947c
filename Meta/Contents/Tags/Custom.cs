/*
 * Turns tag attributes and request parameters into content and channel queries for template
 * rendering. The list tags split comma-separated channel ids into int arrays, turn a day count
 * into a window ending now, parse "field desc" sort specs into a SortOrder and, for extended
 * attributes, build QueryItem trees whose values are quoted or stripped before
 * Accessor.GetContents runs. When the plugin config for the content type allows extension, each
 * returned Content loads its extend data. The Ajax list emits at generation time a post URL and a
 * client function named after the tag ID, and the same attributes come back as query parameters in
 * CreateObject to fetch later pages. The linkage tag fills dropdowns with channels the user may
 * reach, and the other tags return child channels, special index entries or top tags as data for
 * their base lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Web;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using System.Text.RegularExpressions;

namespace Meta.Contents.Tags {
    /// <summary>
    /// js ajax
    /// </summary>
    public class DListX : Meta.Generating.Tags.DynamicDataList {
        /// <summary>
        /// Item template for the first page rendered in RenderContents; after Contexts.Replace in
        /// SetAttributes it is also posted to the client as "format".
        /// </summary>
        private string format;

        public DListX()
            : base ("") {

        }

        public DListX(string expression)
            : base (expression) {

        }

        /// <summary>
        /// Only this constructor stores par as the format; the other two leave format null.
        /// </summary>
        public DListX(string att, string par)
            : base (att, par) {
            format = par;
        }


        /// <summary>
        /// The client element is the raw value of the "client" attribute.
        /// </summary>
        protected override string GetClientElement() {
            return Attributes["client"];
        }

        /// <summary>
        /// Child items of this list are View tags.
        /// </summary>
        protected override Type GetTagTypeForChildObject() {
            return typeof(View);
        }


        /// <summary>
        /// 格式化数据
        /// </summary>
        public override string RenderContents() {
            // Without the "def" attribute the base output is returned as is; with it, page 1 is
            // queried and rendered here and merged into that output below.
            string html = base.RenderContents();

            if (Attributes.GetBool("def")) {
                string pager = Attributes["Pager"];
                string type = Attributes["type"];
                string cids = Attributes["cids"];
                int day = Attributes.GetInt("days");
                int sid = Attributes.GetInt("sid");
                string sort = Attributes["so"];
                string call = Attributes["call"];
                // Page size falls back to 20 when pagesize is missing or not a number.
                int size = TypeParse.ToInt(Attributes["pagesize"], 20);
                // With no cids attribute the template's channelid is the source: with a name,
                // every channel Channels.GetChannelsByName finds under that id is joined, e.g.
                // matches 5 and 9 give "5,9"; without a name, the template channel alone is used.
                if (string.IsNullOrEmpty(cids)) {
                    int id = Template.Attributes.GetInt("channelid");
                    string name = Attributes["name"];
                    if (!string.IsNullOrEmpty(name)) {
                        List<Channel> clist = Channels.GetChannelsByName(id, name);
                        for (int i = 0; i < clist.Count; i++) {
                            cids += (i > 0 ? "," : "") + clist[i].ChannelId;//合并符合名称的channelid
                        }
                    }
                    else {
                        cids = id.ToString();
                    }
                }
                // A channel id above Channels.SidepageChannelFactor is replaced by -1 before
                // querying.
                if (TypeParse.ToInt(cids) > Channels.SidepageChannelFactor) {
                    cids = "-1";
                }

                SortOrder order = new SortOrder();
                if (!string.IsNullOrEmpty(sort)) {
                    // Each entry ending in "desc" in any case loses its last four characters and
                    // sorts descending, e.g. "hits desc,id" gives hits DESC then id ascending;
                    // SqlField then removes the leftover space.
                    string[] fss = sort.Split(',');
                    foreach (string f in fss) {
                        if (f.ToLower().EndsWith("desc")) {
                            order.AddField(SqlField(f.Substring(0, f.Length - 4)), SortOrderType.DESC);
                        }
                        else {
                            order.AddField(SqlField(f));
                        }
                    }
                }
                // Each comma-separated entry is parsed into the channel id array given to
                // GetContents.
                string[] ss = cids.Split(',');
                int[] channelIds = new int[ss.Length];
                for (int i = 0; i < ss.Length; i++) {
                    int id = TypeParse.ToInt(ss[i]);
                    channelIds[i] = id;
                }
                // Both bounds stay at DateTime.MinValue when days is zero or less; otherwise the
                // window runs from now minus days to now, e.g. days=7 covers the last week.
                DateTime dateBegin = DateTime.MinValue, dateEnd = DateTime.MinValue;
                if (day > 0) {
                    dateBegin = DateTime.Now.AddDays(-day);
                    dateEnd = DateTime.Now;
                }
                List<QueryItem> query = new List<QueryItem>();
                string exf = Attributes["exf"];//扩展属性名称
                // exf, comp and fn are parallel comma lists: the nth exf entry names the attribute
                // holding the value, the nth comp entry is the compare code and the nth fn entry
                // is the field, e.g. exf=a,b comp=3,0 fn=title,city gives a like on title from
                // attribute a and an equality on city from attribute b.
                if (!string.IsNullOrEmpty(exf)) {
                    string comp = Attributes["comp"];//比较方式
                    string fn = Attributes["fn"];//字段
                    string[] nss = exf.Split(',');
                    string[] css = comp.Split(',');
                    string[] fss = fn.Split(',');
                    int index = 0;
                    foreach (string n in nss) {
                        string val = Attributes[n];
                        // Empty values and the literal "undefine" add no condition, but index
                        // still advances so the three lists stay aligned.
                        if (!string.IsNullOrEmpty(val) && val != "undefine") {
                            string field = fss[index];
                            int compare = TypeParse.ToInt(css[index]);
                            QueryItem item = CreateQueryItem(val, compare, field);
                            item.Addto(query);
                        }
                        index++;
                    }
                }
                // Always page 1 of size rows here, with user id -1 and an empty search text.
                ObjectSet os = Accessor.GetContents(type, -1, channelIds, sid, "", dateBegin, dateEnd, query.ToArray(), 1, size, order);
                PluginItem item2 = ContentConfig.GetConfig().Get(type);
                if (item2.AllowExtend) {
                    foreach (Content c in os.List) {
                        c.LoadExtendData();
                    }
                }
                // A separate DataList built from the stored format renders the fetched items.
                DataList dl = new DataList("", this.format);
                GetTagTypeForChildObject();
                SetDataList(dl);
                dl.CurrentData = os.List;
                string html1 = dl.Render();
                // With a pager attribute a DPager is appended whose links call the client
                // function, ID_list({0}) by default; the page count is the ceiling of total over
                // size, e.g. 41 rows at size 20 give 40/20+1 = 3, and 0 rows still give 1.
                if (!string.IsNullOrEmpty(pager)) {
                    string fun = Attributes["fun"];
                    if (string.IsNullOrEmpty(fun)) {
                        fun = this.ID + "_list({0})";
                    }
                    DPager dp = new DPager("", pager);
                    dp.PageUrlFormat = "javascript:" + fun;
                    dp.PageIndex = 1;
                    dp.PageCount = (os.TotalCount - 1) / size + 1;
                    dp.TotalCount = os.TotalCount;
                    html1 += dp.Render();
                }

                // The call text is registered as a body onload script, serving as both its key and
                // its code.
                if (!string.IsNullOrEmpty(call)) {
                    Template.Script.RegisterBodyOnLoad(call, call);
                }
                // The items are inserted wherever the base markup has adjacent tags "><", e.g. an
                // empty <div></div> becomes <div>items</div>; every occurrence is replaced. With
                // no base markup the items alone are returned.
                if (html.Length > 0) {
                    html = html.Replace("><", ">" + html1 + "<");
                }
                else {
                    html = html1;
                }
            }
            return html;

        }

        /// <summary>
        /// Prepares what the client posts back: format and pager after Contexts.Replace against the
        /// template, plus the callback name, defaulting to ID_list({0}) as in RenderContents. With
        /// "load" set, ID_list(1) runs on body load so the client fetches page 1 itself.
        /// </summary>
        protected override void SetAttributes() {
            string pager = Attributes["Pager"];
            string fun = Attributes["fun"];
            format = Contexts.Replace(format, this.Template);
            pager = Contexts.Replace(pager, this.Template);
            PostData.Add("format", format);
            PostData.Add("pager", pager);
            if (string.IsNullOrEmpty(fun)) {
                PostData.Add("fun", this.ID + "_list({0})");
            }
            else {
                PostData.Add("fun", fun);
            }
            if (Attributes.GetBool("load")) {
                this.Template.Script.RegisterBodyOnLoad("loaddata_" + this.ID, this.ID + "_list(1)");
            }

        }


        /// <summary>
        /// Builds the URL as a fragment of a JavaScript string: the quotes around p and args close
        /// and reopen the literal, so the page number and extra arguments of the client function
        /// are joined in at run time, e.g. page?pi='+p+'&amp;'+args+'&amp;ps=20&amp;type=news. Only
        /// non-empty attributes are appended, under the short names CreateObject reads.
        /// </summary>
        protected override string GetPostPage() {
            string type = Attributes["type"];
            string cids = Attributes["cids"];
            string day = Attributes["days"];
            string sid = Attributes["sid"];
            string sort = Attributes["so"];
            string call = Attributes["call"];
            int size = TypeParse.ToInt(Attributes["pagesize"], 20);
            // Unlike RenderContents, an empty cids takes the template channelid as is, with no
            // name lookup.
            if (string.IsNullOrEmpty(cids)) {
                cids = Template.Attributes["channelid"];
            }
            if (TypeParse.ToInt(cids) > Channels.SidepageChannelFactor) {
                cids = "-1";
            }
            string exf = Attributes["exf"];//扩展属性名称
            string comp = Attributes["comp"];//比较方式
            string fn = Attributes["fn"];//字段

            string url = base.GetPostPage() + "?pi='+p+'&'+args+'&ps=" + size;
            if (!string.IsNullOrEmpty(type)) {
                url += "&type=" + type;
            }
            if (!string.IsNullOrEmpty(cids)) {
                url += "&ci=" + cids;
            }
            if (!string.IsNullOrEmpty(day)) {
                url += "&ds=" + day;
            }
            if (!string.IsNullOrEmpty(sort)) {
                url += "&so=" + sort;
            }
            if (!string.IsNullOrEmpty(sid)) {
                url += "&si=" + sid;
            }
            // comp and fn are sent only together with exf, so CreateObject receives the three
            // parallel lists as a set.
            if (!string.IsNullOrEmpty(exf)) {
                url += "&exf=" + exf;
                url += "&comp=" + comp;
                url += "&fn=" + fn;
            }
            if (!string.IsNullOrEmpty(call)) {
                url += "&call=" + call;
            }
            return url;

        }

        /// <summary>
        /// The client function is named ID_list and takes p, the page index, and args, the extra
        /// query string, matching the fragment from GetPostPage.
        /// </summary>
        protected override Meta.Generating.Script CreateFunction() {
            string name = this.ID + "_list";
            string[] ps = new string[] { "p", "args" };
            return new Generating.Script(name, ps);
        }

        /// <summary>
        /// Serves a later page from the parameters GetPostPage encoded and sets pageIndex,
        /// pageCount, totalCount and pageUrlFormat for the base pager. Any exception is written to
        /// the trace log and null is returned, leaving errMsg untouched.
        /// </summary>
        protected override object CreateObject(DynamicQuery query, ref string errMsg) {
            try {
                int size = TypeParse.ToInt(query.CurrentRequest["ps"], 20);
                SortOrder order = new SortOrder();
                // The sor parameter takes precedence over so; likewise sid over si and cid over ci
                // below.
                string orderby = query.Get("sor");
                if (string.IsNullOrEmpty(orderby)) {
                    orderby = query.Get("so");
                }
                int day = TypeParse.ToInt(query.Get("ds"));
                pageIndex = TypeParse.ToInt(query.CurrentRequest["pi"], 1);
                pageUrlFormat = "javascript:" + query["fun"];
                int sid = TypeParse.ToInt(query.Get("sid"));
                // si is read only when sid parses below 1.
                if (sid < 1) {
                    sid = TypeParse.ToInt(query.Get("si"));
                }
                string type = query.Get("type");
                string cid = query.Get("cid");
                if (string.IsNullOrEmpty(cid)) {
                    cid = query.Get("ci");
                }

                if (!string.IsNullOrEmpty(orderby)) {
                    string[] fss = orderby.Split(',');
                    foreach (string f in fss) {
                        if (f.ToLower().EndsWith("desc")) {
                            order.AddField(SqlField(f.Substring(0, f.Length - 4)), SortOrderType.DESC);
                        }
                        else {
                            order.AddField(SqlField(f));
                        }
                    }
                }

                string[] ss = cid.Split(',');
                int[] channelIds = new int[ss.Length];
                for (int i = 0; i < ss.Length; i++) {
                    int id = TypeParse.ToInt(ss[i]);
                    channelIds[i] = id;
                }
                DateTime dateBegin = DateTime.MinValue, dateEnd = DateTime.MinValue;
                // The search text q is URL-decoded as UTF-8; the first page rendered in
                // RenderContents always uses an empty one.
                string q = query.Get("q");
                q = HttpUtility.UrlDecode(q, Encoding.UTF8);
                if (day > 0) {
                    dateBegin = DateTime.Now.AddDays(-day);
                    dateEnd = DateTime.Now;
                }
                // Extended conditions are rebuilt exactly as in RenderContents, reading values
                // from the request instead of the attributes.
                List<QueryItem> query2 = new List<QueryItem>();
                string exf = query.Get("exf");//扩展属性名称
                if (!string.IsNullOrEmpty(exf)) {
                    string comp = query.Get("comp");//比较方式
                    string fn = query.Get("fn");//字段
                    string[] nss = exf.Split(',');
                    string[] css = comp.Split(',');
                    string[] fss = fn.Split(',');
                    int index = 0;
                    foreach (string n in nss) {
                        string val = query.Get(n);
                        if (!string.IsNullOrEmpty(val) && val != "undefine") {
                            string field = fss[index];
                            int compare = TypeParse.ToInt(css[index]);
                            QueryItem item = CreateQueryItem(val, compare, field);
                            item.Addto(query2);
                        }
                        index++;
                    }
                }
                // Unlike the first-page query, pageIndex and the decoded q come from the request.
                ObjectSet os = Accessor.GetContents(type, -1, channelIds, sid, q, dateBegin, dateEnd, query2.ToArray(), pageIndex, size, order);
                PluginItem item2 = ContentConfig.GetConfig().Get(type);
                if (item2.AllowExtend) {
                    foreach (Content c in os.List) {
                        c.LoadExtendData();
                    }
                }
                // Same ceiling formula as the first page, e.g. 20 rows at size 20 give 19/20+1 = 1
                // page.
                pageCount = (os.TotalCount - 1) / size + 1;
                totalCount = os.TotalCount;
                return os.List;
            }
            catch (Exception ex) {
                Diagnostics.Log.WriteTrace(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted literal, e.g. O'Neil becomes
        /// O''Neil; null passes through.
        /// </summary>
        private static string SqlText(string value) {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only digits, dots, commas and hyphens and drops any hyphen followed by another
        /// hyphen, e.g. "1, 2;--3" becomes "1,2-3"; null passes through.
        /// </summary>
        private static string SqlNumbers(string value) {
            return value == null ? value : Regex.Replace(value, @"[^0-9\.,\-]|-(?=-)", "");
        }

        /// <summary>
        /// Keeps only word characters and dots, e.g. "a.title " becomes "a.title" and "x;y" becomes
        /// "xy"; null passes through.
        /// </summary>
        private static string SqlField(string value) {
            return value == null ? value : Regex.Replace(value, @"[^\w\.]", "");
        }

        /// <summary>
        /// Splits the value on '|' into alternatives: the first fills this item and each further
        /// one becomes a child item joined by OR with the same operator, e.g. "red|blue" with code
        /// 0 gives = 'red' OR = 'blue'. Codes: 3 like with surrounding %, 4 in a numeric list, 1
        /// and 2 quoted &gt; and &lt;, 5 and 6 unquoted numeric &gt; and &lt;, 7 in the child ids
        /// of a dictionary entry, any other code quoted equality.
        /// </summary>
        private QueryItem CreateQueryItem(string qv, int comp, string field) {
            QueryItem item = new QueryItem();
            string[] vss = qv.Split('|');
            qv = vss[0];
            item.Field = SqlField(field);
            if (comp == 3) {//like
                item.Compare = "like";
                item.Value = "'%" + SqlText(qv) + "%'";
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = "like";
                    item2.Value = "'%" + SqlText(vss[i]) + "%'";
                    item.Add(item2);
                }
            }
            else if (comp == 4) {//in
                item.Compare = "in";
                // The list is wrapped in parentheses after filtering, e.g. "1, 2" becomes (1,2).
                item.Value = "(" + SqlNumbers(qv) + ")";
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = "in";
                    item2.Value = "(" + SqlNumbers(vss[i]) + ")";
                    item.Add(item2);
                }
            }
            else if (comp == 1) {//>
                item.Compare = ">";
                item.Value = "'" + SqlText(qv) + "'";
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = ">";
                    item2.Value = "'" + SqlText(vss[i]) + "'";
                    item.Add(item2);
                }
            }
            else if (comp == 2) {//<
                item.Compare = "<";
                item.Value = "'" + SqlText(qv) + "'";
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = "<";
                    item2.Value = "'" + SqlText(vss[i]) + "'";
                    item.Add(item2);
                }
            }
            else if (comp == 5) {//大于
                item.Compare = ">";
                // Codes 5 and 6 compare without quotes, so "10" gives > 10 while code 1 gives >
                // '10'.
                item.Value = SqlNumbers(qv);
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = ">";
                    item2.Value = SqlNumbers(vss[i]);
                    item.Add(item2);
                }
            }
            else if (comp == 6) {//小于
                item.Compare = "<";
                item.Value = SqlNumbers(qv);
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = "<";
                    item2.Value = SqlNumbers(vss[i]);
                    item.Add(item2);
                }
            }
            else if (comp == 7) {//子分类
                item.Compare = "in";

                // Code 7 replaces each alternative with the comma-joined ids
                // Data.Dictionarys.GetChildIds returns for it, e.g. if it returns 8 and 9 the
                // clause is in (8,9).
                qv = StringHelper.Join(",", Data.Dictionarys.GetChildIds(TypeParse.ToInt(qv)));
                item.Value = "(" + qv + ")";
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = "in";
                    item2.Value = "(" + StringHelper.Join(",", Data.Dictionarys.GetChildIds(TypeParse.ToInt(vss[i]))) + ")";
                    item.Add(item2);
                }
            }
            else {
                item.Compare = "=";
                item.Value = "'" + SqlText(qv) + "'";
                for (int i = 1; i < vss.Length; i++) {
                    QueryItem item2 = new QueryItem();
                    item2.Logical = LogicalOperator.OR;
                    item2.Compare = "=";
                    item2.Value = "'" + SqlText(vss[i]) + "'";
                    item.Add(item2);
                }
            }
            return item;
        }
    }
    /// <summary>
    /// 分类联动
    /// </summary>
    public class CnSelect : LinkageList {
        public CnSelect()
            : base ("") {

        }
        public CnSelect(string expression)
            : base (expression) {

        }
        public CnSelect(string att, string par)
            : base (att, par) {

        }
        /// <summary>
        /// Returns the type attribute; GetList and GetChildList treat their param as this content
        /// type when filtering.
        /// </summary>
        protected override string GetParam() {
            return Attributes["type"];
        }
        /// <summary>
        /// True when permission op is granted on the channel itself or on any channel below it,
        /// searched depth-first through Channels.GetChannels with DisplayStyle.ALL; the child list
        /// is cleared in finally, also when a match returns early.
        /// </summary>
        private bool HasAllow(int channelId, int op) {
            if (Meta.Passport.Permissions.Validate(channelId, op)) {
                return true;
            }
            List<Channel> list = Channels.GetChannels(channelId, DisplayStyle.ALL);
            try {
                foreach (Channel channel in list) {
                    if (HasAllow(channel.ChannelId, op)) {
                        return true;
                    }
                }
                return false;
            }
            finally {
                list.Clear();
                list = null;
            }
        }
        /// <summary>
        /// Keeps, in their order, the channels whose ContentType equals type, or all of them when
        /// type parses to -1 or less, and of those only the ones where HasAllow grants operation 3
        /// on the channel or a descendant.
        /// </summary>
        private List<Channel> Copy(List<Channel> list, string type) {
            List<Channel> cs = new List<Channel>();
            int t = TypeParse.ToInt(type);
            foreach (Channel c in list) {
                if (t <= -1 || c.ContentType == t) {
                    if (HasAllow(c.ChannelId, 3)) {
                        cs.Add(c);
                    }
                }
            }
            return cs;
        }
        /// <summary>
        /// Options for the level below value: -1 yields an empty collection; otherwise the
        /// permitted children follow a "-1" placeholder entry, which is added only when at least
        /// one child remains, so a leaf gives no options at all.
        /// </summary>
        protected override NameValueCollection GetChildList(string value, string param) {
            int id = TypeParse.ToInt(value);
            NameValueCollection list = new System.Collections.Specialized.NameValueCollection();
            if (id == -1) {
                return list;
            }
            List<Channel> cs = Copy(Channels.GetChannels(id), param);
            if (cs.Count > 0) {
                list.Add("-1", "- 请选择 -");
                foreach (Channel c in cs) {
                    list.Add(c.ChannelId.ToString(), c.ChannelName);
                }
            }
            return list;
        }
        /// <summary>
        /// Options for the level that contains value, that is its siblings under the same parent;
        /// -1 lists the top-level channels and an unknown id gives an empty collection. The
        /// placeholder rule matches GetChildList.
        /// </summary>
        protected override NameValueCollection GetList(string value, string param) {
            int id = TypeParse.ToInt(value);
            NameValueCollection list = new System.Collections.Specialized.NameValueCollection();
            List<Channel> cs = new List<Channel>();
            if (id == -1) {
                cs = Copy(Channels.GetChannels(-1), param);
            }
            else {
                Channel c = Channels.GetChannel(id);
                if (c == null) {
                    return list;
                }
                cs = Copy(Channels.GetChannels(c.ParentId), param);
            }
            if (cs.Count > 0) {
                list.Add("-1", "- 请选择 -");
                foreach (Channel c in cs) {
                    list.Add(c.ChannelId.ToString(), c.ChannelName);
                }
            }
            return list;

        }

    }
    /// <summary>
    /// json数据列表
    /// </summary>
    public class JList : ScriptDataList {
        public JList()
            : base ("") {

        }

        public JList(string expression)
            : base (expression) {

        }

        public JList(string att, string par)
            : base (att, par) {

        }

        /// <summary>
        /// With baseurl the request goes to tag.ashx under it with tag=js and the formatKey
        /// attribute, adding a missing trailing slash first. Parameters follow with short names,
        /// e.g. pagesize 20 and pageindex 1 give &amp;p=1&amp;s=20.
        /// </summary>
        protected override string GetPostPage() {
            string url = base.GetPostPage();
            string baseurl = Attributes["baseurl"];
            if (!string.IsNullOrEmpty(baseurl)) {
                if (!baseurl.EndsWith("/")) {
                    baseurl += "/";
                }
                string formatKey = Attributes["formatKey"];
                url = baseurl + "tag.ashx?tag=js&formatKey=" + formatKey;
            }
            string type = Attributes["type"];
            string cids = Attributes["cids"];
            string re = Attributes["re"];
            string day = Attributes["days"];
            string sid = Attributes["sid"];
            string sort = Attributes["so"];
            // uid defaults to -2, which CreateObject reads as the case that overrides every other
            // user id rule.
            int uid = TypeParse.ToInt(Attributes["uid"], -2);
            int size = TypeParse.ToInt(Attributes["pagesize"], 20);
            int pi = TypeParse.ToInt(Attributes["pageindex"], 1);
            if (string.IsNullOrEmpty(cids)) {
                cids = Template.Attributes["channelid"];
            }
            // The format slots are not in parameter order: p takes {8} (page index), s {7} (size),
            // d {9} (days) and uid {4}.
            return string.Format("{0}&p={8}&s={7}&t={1}&c={2}&r={3}&d={9}&so={6}&uid={4}&sid={5}", url, type, cids, re, uid, sid, sort, size, pi, day);
        }

        private static string SqlField(string value) {
            return value == null ? value : Regex.Replace(value, @"[^\w\.]", "");
        }

        /// <summary>
        /// Reads the parameters written by GetPostPage and returns the contents of page p for the
        /// resolved user, channels and date window.
        /// </summary>
        protected override object CreateObject(HttpRequest request) {
            int size = TypeParse.ToInt(request["s"], 20);
            int re = TypeParse.ToInt(request["r"]);
            int[] reals;
            // An r of -1 or less gives an empty reals array; any other value a one-element array.
            if (re <= -1) {
                reals = new int[] { };
            }
            else {
                reals = new int[] { re };
            }

            SortOrder order = new SortOrder();
            string orderby = request["so"];
            if (!string.IsNullOrEmpty(orderby)) {
                string[] fss = orderby.Split(',');
                foreach (string f in fss) {
                    if (f.ToLower().EndsWith("desc")) {
                        order.AddField(SqlField(f.Substring(0, f.Length - 4)), SortOrderType.DESC);
                    }
                    else {
                        order.AddField(SqlField(f));
                    }
                }
            }
            int day = TypeParse.ToInt(request["d"]);
            int sid = TypeParse.ToInt(request["sid"]);
            int pi = TypeParse.ToInt(request["p"], 1);
            // User resolution: uid=-2 forces -1; a uid of 0 or more is used directly; otherwise u
            // is used, and if that is still negative and a user is signed in, the current user's
            // id is taken.
            int uid = TypeParse.ToInt(request["u"]);
            int userId = TypeParse.ToInt(request["uid"]);
            if (userId == -2) {//不进行权限控制
                uid = -1;
            }
            else {
                if (userId > -1) {
                    uid = userId;
                }
                if (uid < 0 && Meta.Passport.Authentication.IsAuthenticated) {
                    uid = Meta.Passport.Users.CurrentUser.UserId;
                }
            }

            string type = request["t"];
            string catids = request["c"];
            // Each comma-separated entry of c becomes one channel id, as in DListX.
            string[] ss = catids.Split(',');
            int[] channelIds = new int[ss.Length];
            for (int i = 0; i < ss.Length; i++) {
                int id = TypeParse.ToInt(ss[i]);
                channelIds[i] = id;
            }

            DateTime dateBegin = DateTime.MinValue, dateEnd = DateTime.MinValue;
            if (day > 0) {
                dateBegin = DateTime.Now.AddDays(-day);
                dateEnd = DateTime.Now;
            }
            // This overload takes the uid and reals filters and no search text or extended query
            // items.
            ObjectSet os = Accessor.GetContents(type, uid, channelIds, reals, sid, dateBegin, dateEnd, pi, size, order);
            PluginItem item2 = ContentConfig.GetConfig().Get(type);
            if (item2.AllowExtend) {
                foreach (Content c in os.List) {
                    c.LoadExtendData();
                }
            }
            return os.List;

        }

    }

    /// <summary>
    /// 指定栏目的下级
    /// </summary>
    public class Cns2 : DataList {
        public Cns2(string expression)
            : base (expression) {

        }

        public Cns2(string att, string par)
            : base (att, par) {
        }

        /// <summary>
        /// Walks ParentId upward from cid until it reaches a channel whose ParentId is -1 or less,
        /// then lists the children of that root, all of them when v=1 and only displayed ones
        /// otherwise; a missing channel gives an empty list.
        /// </summary>
        protected override object GetProvider() {
            // A negative cid falls back to the template's channelid.
            int cid = Attributes.GetInt("cid");
            if (cid < 0) {
                cid = Template.Attributes.GetInt("channelid");
            }
            Channel c = Channels.GetChannel(cid);
            while (c != null && c.ParentId > -1) {
                c = Channels.GetChannel(c.ParentId);
            }
            if (c == null) {
                return new List<Channel>();
            }

            int v = Attributes.GetInt("v", 0);
            List<Channel> list = Channels.GetChannels(c.ChannelId, v == 1 ? DisplayStyle.ALL : DisplayStyle.DISPLAY);
            int pageIndex = Attributes.GetInt("pageindex", 1);
            int pageSize = Attributes.GetInt("pagesize");
            string add = Attributes.GetString("add");
            string[] addss = add.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // start is one before the first index of the page, and items above it are kept until
            // pageSize are collected, e.g. pageindex 2 and pagesize 5 give start 4 and items 5 to
            // 9.
            if (pageIndex > 0 && pageSize > 0) {//分页
                int start = (pageIndex - 1) * pageSize - 1;
                List<Channel> list2 = new List<Channel>();
                for (int i = 0; list2.Count < pageSize && i < list.Count; i++) {

                    if (i > start) {
                        Channel temp = list[i];
                        // add holds one or two '|'-separated values: with "a|b", the channel equal
                        // to cid or directly under it gets "b" and the rest "a"; with "a",
                        // matching channels get "a" and the rest an empty string. Entries are
                        // written only inside this paging branch.
                        if (!string.IsNullOrEmpty(add)) {
                            if (temp.ChannelId == cid || temp.ParentId == cid) {
                                temp["add"] = addss.Length > 1 ? addss[1] : addss[0];
                            }
                            else {
                                temp["add"] = addss.Length > 1 ? addss[0] : "";
                            }
                        }

                        list2.Add(temp);
                    }
                }
                list = list2;
            }

            return list;
        }
    }
    /// <summary>
    /// 专题模型列表
    /// </summary>
    public class SpList : DataList {
        public SpList(string expression)
            : base (expression) {

        }

        public SpList(string att, string par)
            : base (att, par) {
        }

        /// <summary>
        /// Fetches one page of index entries for a special, from the sid attribute or the
        /// template's specialId when negative, and publishes total, and with paging also pageall
        /// and pagecount, into the template attributes.
        /// </summary>
        protected override object GetProvider() {
            int sid;
            sid = sid = Attributes.GetInt("sid");
            if (sid < 0) {
                sid = Template.Attributes.GetInt("specialId");
            }
            // With pagin set, the template's current PageIndex overrides the pageindex attribute;
            // a size below 1 becomes 1.
            bool pagin = Attributes.GetBool("pagin");
            int pagecount = Attributes.GetInt("pagecount");
            int pageIndex = Attributes.GetInt("pageindex");
            if (pageIndex < 1) {
                pageIndex = 1;
            }
            if (pagin) {
                pageIndex = Template.PageIndex;
            }
            int size = Attributes.GetInt("pagesize");
            if (size < 1) {
                size = 1;
            }
            ObjectSet os = Specials.GetSpecialIndexs(sid, 1, pageIndex, size);
            Template.Attributes["total"] = os.TotalCount.ToString();
            // pageall is the ceiling of total over size, computed only when pagecount exceeds 1,
            // e.g. 23 entries at size 10 give 3, and pagecount is then capped at it; otherwise
            // pageall stays 0. HasMorePages is set while pagecount exceeds the current page and
            // forced off once the page index passes 100.
            if (pagin) {
                int pageall = 0;
                if (pagecount > 1) {
                    pageall = os.TotalCount / size;
                    if (os.TotalCount % size > 0) {
                        pageall++;
                    }
                    if (pagecount > pageall) {
                        pagecount = pageall;
                    }
                }
                if (pagecount > 1 && pagecount > Template.PageIndex) {
                    Template.HasMorePages = true;
                }
                Template.Attributes["pageall"] = pageall.ToString();
                Template.Attributes["pagecount"] = pagecount.ToString();
                if (Template.PageIndex > 100) {
                    Template.HasMorePages = false;
                }
            }
            return os.List;


        }
    }
    /// <summary>
    /// 热门搜索词列表
    /// </summary>
    public class Hotwords : DataList {
        public Hotwords(string expression)
            : base (expression) {

        }

        public Hotwords(string att, string par)
            : base (att, par) {
        }

        /// <summary>
        /// Returns the list from Accessor.GetContentTags with count from the count attribute, 5
        /// when absent.
        /// </summary>
        protected override object GetProvider() {
            int count = Attributes.GetInt("count", 5);
            ObjectSet os = Accessor.GetContentTags(2, 1, count);
            return os.List;
        }
    }
}
