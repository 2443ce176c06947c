/*
 * Content is the abstract base for a content item. It holds the stored fields and derives values
 * from them: the formatted title, the description, the tags and the static or dynamic page URLs.
 * It also lazily loads related objects (channel, parent, author, children, neighbours, poll data)
 * and keeps them per instance. Many public methods take string arguments and parse them with
 * defaults, so templates can call them directly. Setting ChannelId drops the cached channel and
 * merges the channel's extended fields into the indexer. Setting PageUrl rebuilds the per-page
 * URLs "pageurl1" to "pageurl29" in customProperties. PluginMenu is a separate XML-serialized menu
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using Meta.Passport;
using Meta.Data;
using Meta;

namespace Meta.Contents
{
    /// <summary>
    /// 表示内容的基类
    /// </summary>
    [Serializable]
    public abstract class Content : BaseObject
    {
        #region 基本定义

        /// <summary>
        /// An id of -1 marks an item without a stored id. The Tags getter, GetExtendRow and
        /// SetExtendRow all branch on id &lt; 0.
        /// </summary>
        private int id = -1;
        private Guid contentId;
        private Guid parentId;
        /// <summary>
        /// -1 makes Childs use the channel's own child-content definition instead of looking one up
        /// by this id.
        /// </summary>
        private int childid = -1;
        protected int userid;
        protected int sortId;
        protected int adminId;
        protected int channelId;
        protected string username;
        protected string userip;
        /// <summary>
        /// Starts at the moment the object is constructed, not when it is saved.
        /// </summary>
        protected DateTime dateline = DateTime.Now;
        protected string tags;
        protected string subject;
        protected string description;
        protected bool allowreply = true;
        protected string pageUrl;
        protected string color;
        protected string poll;
        protected string recommends;
        protected int sortorder;
        protected TitleStyle titleStyle = TitleStyle.Regular;
        protected int totalView;
        protected int totalReply;
        protected int totalPoll;
        protected ApproveState state;
        protected string approvedby;
        /// <summary>
        /// extended turns true once the extended columns have been copied into the indexer, after
        /// which SetExtendRow and GetExtendRow do nothing. autoDes is on by default, so Description
        /// generates text when empty.
        /// </summary>
        private bool extended, autoDes = true;
        /// <summary>
        /// Set by the vote handler once a vote is recorded through PollVote.
        /// </summary>
        internal bool _Polled;
        private PollVote pollVote;
        protected Content()
        {
        }
        /// <summary>
        /// Default page size of 1000. The PageSize setter ignores non-positive values, so this
        /// stays in force unless a positive size is set.
        /// </summary>
        protected int pageSize = 1000;
        int pageIndex;
        public abstract string ContentType { get; }
        public abstract bool AllowExtend { get; }

        /// <summary>
        /// 内容编号
        /// </summary>
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// 内容唯一性编号
        /// </summary>
        public Guid ContentId
        {
            get { return this.contentId; }
            set { this.contentId = value; }
        }
        /// <summary>
        /// 父内容编号
        /// </summary>
        public Guid ParentId
        {
            get { return this.parentId; }
            set { this.parentId = value; }
        }
        /// <summary>
        /// 子内容编号
        /// </summary>
        public int ChildId
        {
            get { return this.childid; }
            set { this.childid = value; }
        }
        /// <summary>
        /// 创建者编号
        /// </summary>
        public virtual int UserId
        {
            get { return this.userid; }
            set { this.userid = value; }
        }
        public virtual int AdminId
        {
            get { return this.adminId; }
            set { this.adminId = value; }
        }
        /// <summary>
        /// 创建者用户名
        /// </summary>
        public virtual string UserName
        {
            get { return this.username; }
            set { this.username = value; }
        }
        /// <summary>
        /// 创建者IP
        /// </summary>
        public virtual string UserIP
        {
            get { return this.userip; }
            set { this.userip = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Dateline
        {
            get { return this.dateline; }
            set { this.dateline = value; }
        }
        /// <summary>
        /// 内容Tag
        /// </summary>
        public virtual string Tags
        {
            get
            {
                // Only an item with no id (id < 0) may get tags generated from Subject on read.
                // Saved items return their stored tags unchanged.
                if (id < 0)
                {
                    DefaultTag();
                }
                return tags;
            }
            set { this.tags = value; }
        }
        /// <summary>
        /// 内容主题
        /// </summary>
        public virtual string Subject
        {
            get
            {
                return subject;
            }
            // Decoding before encoding keeps already-encoded input from being encoded twice, so
            // "&amp;" stays "&amp;" rather than becoming "&amp;amp;". Null or empty input is
            // stored as "".
            set { subject = HtmlEncode(value); }
        }
        /// <summary>
        /// 静态页地址(相对路径)
        /// </summary>
        public virtual string PageUrl
        {
            get
            {
                return this.pageUrl;
            }
            set
            {
                // The field must be assigned before SetMorePage, because SetMorePage reads PageUrl
                // to build "pageurl1" to "pageurl29".
                this.pageUrl = value;
                SetMorePage(1, 29);
            }
        }
        /// <summary>
        /// 标题颜色
        /// </summary>
        public virtual string Color
        {
            get { return this.color; }
            set { this.color = value; }
        }
        /// <summary>
        /// 内容推荐
        /// </summary>
        public virtual string Recommends
        {
            get { return this.recommends; }
            set { this.recommends = value; }
        }
        /// <summary>
        /// 排序
        /// </summary>
        public virtual int SortOrder
        {
            get { return this.sortorder; }
            set { this.sortorder = value; }
        }
        /// <summary>
        /// 允许评论
        /// </summary>
        public virtual bool Allowreply
        {
            get { return allowreply; }
            set { allowreply = value; }
        }
        /// <summary>
        /// 评论数
        /// </summary>
        public virtual int TotalReply
        {
            get { return this.totalReply; }
            set { this.totalReply = value; }
        }
        /// <summary>
        /// 查看数
        /// </summary>
        public virtual int TotalView
        {
            get { return this.totalView; }
            set { this.totalView = value; }
        }
        /// <summary>
        /// 投票总数
        /// </summary>
        public virtual int TotalPoll
        {
            get { return this.totalPoll; }
            set { this.totalPoll = value; }
        }
        /// <summary>
        /// 审核状态
        /// </summary>
        public ApproveState State
        {
            get { return this.state; }
            set { this.state = value; }
        }
        /// <summary>
        /// 审核人
        /// </summary>
        public virtual string ApprovedBy
        {
            get { return this.approvedby; }
            set { this.approvedby = value; }
        }
        /// <summary>
        /// 栏目编号
        /// </summary>
        public virtual int ChannelId
        {
            get
            {
                return channelId;
            }
            set
            {
                channelId = value;
                // Clearing cn makes the Channel getter reload for the new id before SetExtendRow
                // reads Channel.Extended. Reversing these two steps would consult the old channel.
                cn = null;
                SetExtendRow();
            }
        }
        /// <summary>
        /// 文档下级序列
        /// </summary>
        public int SortId
        {
            get { return this.sortId; }
            set { this.sortId = value; }
        }
        /// <summary>
        /// 标题样式
        /// </summary>
        public virtual TitleStyle TitleStyle
        {
            get { return this.titleStyle; }
            set { this.titleStyle = value; }
        }
        /// <summary>
        /// 投票数据
        /// </summary>
        public virtual string Poll
        {
            get { return this.poll; }
            set { this.poll = value; }
        }
        /// <summary>
        /// 返回内容页的完整地址(动态或静态)
        /// </summary>
        public virtual string PageUrlB
        {
            get
            {
                if (string.IsNullOrEmpty(this.PageUrl)||(SiteConfig.GetConfig().AspxPage && !StringHelper.IsAbsoluteUrl(PageUrl)))
                    return SiteConfig.GetConfig().SiteUrl + "/view-" + ContentConfig.GetConfig().Get(ContentType).ID + "-" + Id + ".aspx";
                return PageUrlA;
            }
        }
        /// <summary>
        /// 返回静态页的完整路径
        /// </summary>
        public virtual string PageUrlA
        {
            get
            {
                string r = PageUrl;
                // With no static URL the result is "" rather than a site-relative address.
                if (string.IsNullOrEmpty(r)) return "";

                // Any exception while rewriting, such as a failed channel lookup, is swallowed.
                // The URL is returned as far as it had been rewritten.
                try
                {
                    SiteConfig sc = SiteConfig.GetConfig();
                    // Absolute URLs pass through unchanged; only relative ones are prefixed.
                    if (!StringHelper.IsAbsoluteUrl(r))
                    {
                        if (sc.AbsolutePath)
                        {
                            // With AbsolutePath on, the channel's path prefix is replaced by its
                            // domain form. If that already produces an absolute URL, it is used as
                            // is.
                            r = r.Replace(Channels.ChannelPath(Channel), Channels.DomainChannelPath(Channel));
                            if (!StringHelper.IsAbsoluteUrl(r))
                            {
                                // If the replacement changed nothing, the site URL is prefixed.
                                // Otherwise the channel's domain is prefixed to the rewritten
                                // path.
                                if (r == pageUrl) r = sc.SiteUrl + r;
                                else r = Channels.GetDomain(Channel) + r;
                            }
                        }
                        else
                            r = sc.SiteUrl + r;
                    }
                }
                catch { }
                return r;

            }
        }
        void DefaultTag()
        {
            // Tags are generated only when a subject exists and no tags are set. The subject is
            // segmented into words, single-character words are dropped and duplicates skipped. For
            // example, segments "a", "ab", "ab", "cd" give "ab,cd".
            if (!string.IsNullOrEmpty(Subject) && string.IsNullOrEmpty(tags))//自动生成Tag
            {
                double pr;
                string[] ss = WordSeger.SegText(Subject, out pr);
                List<string> st = new List<string>();
                foreach (string s in ss)
                {
                    if (s.Length > 1 && !StringHelper.InArray(s, st.ToArray(), true))
                        st.Add(s);
                }

                tags = string.Join(",", st.ToArray());
            }
        }
        /// <summary>
        /// 根据正文自动生成自动摘要
        /// </summary>
        public bool AutoDescription
        {
            get { return autoDes; }
            set { autoDes = value; }
        }
        /// <summary>
        /// 内容摘要
        /// </summary>
        public string Description
        {
            get
            {
                // With AutoDescription on and no description, the text from GetDescription is
                // HTML-encoded and kept in the field. A non-empty result is therefore computed
                // once, while an empty one is recomputed on each read.
                if (autoDes && string.IsNullOrEmpty(this.description))
                    this.description = HtmlEncode(GetDescription());
                // Runs of whitespace collapse to one space. A null description with
                // AutoDescription off is read as an empty string.
                return Regex.Replace(description ?? "", @"\s+", " ").Replace("\r", "").Trim();
            }
            set { this.description = value; }
        }
        /// <summary>
        /// 格式化标题
        /// </summary>
        public virtual string FormatSubject
        {
            get
            {
                string ts = Subject;
                // The wrappers nest in a fixed order: bold innermost, then italic, underline and
                // strikethrough, with the font colour outermost. Bold plus Italic with colour
                // "red" gives "<font color='red'><i><b>T</b></i></font>". SetTitleStyle then lets
                // derived types adjust the result.
                if ((TitleStyle & TitleStyle.Bold) == TitleStyle.Bold) ts = "<b>" + ts + "</b>";
                if ((TitleStyle & TitleStyle.Italic) == TitleStyle.Italic) ts = "<i>" + ts + "</i>";
                if ((TitleStyle & TitleStyle.Underline) == TitleStyle.Underline) ts = "<u>" + ts + "</u>";
                if ((TitleStyle & TitleStyle.Strikethrough) == TitleStyle.Strikethrough) ts = "<s>" + ts + "</s>";
                if (!string.IsNullOrEmpty(Color))ts = "<font color='" + this.Color + "'>" + ts + "</font>";
                SetTitleStyle(ref ts);
                return ts;
            }
        }
        /// <summary>
        /// 获取内容的关键字
        /// </summary>
        public virtual string KeyWords
        {
            // Unlike Tags, this returns the raw field and never triggers tag generation.
            get { return this.tags; }
        }
        #endregion


        #region 扩展数据
        /// <summary>
        /// Used by the Subject setter and the Description getter. Null or empty input becomes "".
        /// </summary>
        protected string HtmlEncode(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = HttpUtility.HtmlDecode(value);
                return HttpUtility.HtmlEncode(value);
            }
            return "";
        }
        /// <summary>
        /// 取得扩展ExtendRow
        /// </summary>
        public ExtendRow GetExtendRow
        {
            get
            {
                // Returns null when the item or channel has no id, when the fields were already
                // merged, or when the channel has no extension model. Otherwise the row is fetched
                // on every read, not cached.
                if (id < 0 || channelId < 0) return null;
                if (extended || !Channel.Extended) return null;

                return DataExtend.GetExtendRow(Id, ChannelId, Channel.ExtendId);
            }
        }
        /// <summary>
        /// 取扩展属性
        /// </summary>
        protected virtual void SetExtendRow()
        {
            if (id < 0 || channelId < 0) return;
            if (extended || !Channel.Extended) return;
            // Each column of the extended row is copied into this object's indexer as a string.
            // extended is set only when the row has at least one column, so an empty or missing
            // row lets later calls try again.
            ExtendRow er = DataExtend.GetExtendRow(Id, ChannelId, Channel.ExtendId);
            if (er != null && er.Count > 0)
            {
                foreach (string key in er.Keys)
                {
                    this[key] = er[key].ToString();
                }
                extended = true;
            }
        }
        /// <summary>
        /// 加载栏目扩展模型数据
        /// </summary>
        public void LoadExtendData()
        {
            // Types whose AllowExtend is false never load extended fields. Prototype returns true.
            if (!AllowExtend) return;
            SetExtendRow();
        }
        /// <summary>
        /// 设置标题样式
        /// </summary>
        /// <param name="title"></param>
        protected virtual void SetTitleStyle(ref string title)
        {}
        #endregion

        #region 摘要
        /// <summary>
        /// The base version turns a null description into "" and returns the stored value. It is
        /// virtual so derived types can supply generated text for Description.
        /// </summary>
        protected virtual string GetDescription()
        {
            if (description == null)
                description = "";
            return description;
        }
        #endregion

        #region 解析远程通道
        public void ChannelToCopy()
        {
            // Gives this item a new Channel object carrying the listed properties of its current
            // channel. Later changes to cn therefore do not reach the instance returned by
            // Channels.GetChannel, and properties not listed keep Channel's defaults.
            Channel fj = Channel;
            cn=new Channel();
            cn.ChannelCode=fj.ChannelCode;
            cn.ChannelId=fj.ChannelId;
            cn.ParentId=fj.ParentId;
            cn.ChannelCode=fj.ChannelCode;
            cn.ChannelName=fj.ChannelName;
            cn.Comment=fj.Comment;
            cn.ContentTemplate = fj.ContentTemplate;
            cn.ContentPath = fj.ContentPath;
            cn.Extension=fj.Extension;
            cn.ChannelTemplate=fj.ChannelTemplate;
            cn.ChannelPage=fj.ChannelPage;
            cn.OnlyIndex=fj.OnlyIndex;
            cn.ImageUrl=fj.ImageUrl;
            cn.Display=fj.Display;
            cn.ContentType=fj.ContentType;
            cn.SortOrder=fj.SortOrder;
            cn.NavigateUrl=fj.NavigateUrl;
            cn.Approval=fj.Approval;
            cn.Description=fj.Description;
            cn.KeyWords=fj.KeyWords;
            cn.PageId=fj.PageId;
            cn.ExtendId=fj.ExtendId;
        }
        #endregion


       
        #region 投票
        public PollVote PollVote
        {
            get
            {
                // Built on first access from the stored Poll string and TotalPoll. The Voted
                // subscription writes every recorded vote back into this item.
                if (pollVote == null)
                {
                    pollVote = new PollVote(Poll, TotalPoll);
                    pollVote.Voted += new EventHandler(pollVote_Voted);
                }
                return pollVote;
            }
        }
        /// <summary>
        /// 投票人数
        /// </summary>
        public int PollCount
        {
            get { return PollVote.TotalPoll; }
        }
        void pollVote_Voted(object sender, EventArgs e)
        {
            // Reserializes the vote state into poll, counts the voter and flags the item as
            // polled, so the new totals can be saved.
            poll = PollVote.ToString();
            totalPoll++;
            _Polled = true;
        }
        /// <summary>
        /// 返回 pvp值
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int Pvp(string index)
        {
            // With no votes it returns 0, avoiding a division by zero. The option number is
            // 1-based and falls back to 1 when it can't be parsed. The share is rounded to two
            // decimals and scaled, so 1 of 4 votes gives 0.25 and then 25.
            if (PollVote.TotalPoll == 0) return 0;
            int idx = TypeParse.ToInt(index, 1) - 1;
            return (int)(Math.Round((double)PollVote[idx] / PollVote.TotalPoll, 2) * 100);
        }
        /// <summary>
        /// 返回平均分
        /// </summary>
        /// <param name="max"></param>
        /// <returns></returns>
        public string Pva(string max)
        {
            // Returns "" with no votes. Otherwise it is the average score, weighting option i by i
            // over the first max options. For example, max "5" with counts 0,0,0,1,2 and 3 votes
            // gives (4 + 10) / 3 = "4.7".
            if (PollVote.TotalPoll == 0) return "";
            int mx = TypeParse.ToInt(max, 1);

            int s = 0;
            for (int i = 0; i < mx; i++)
            {
                s = s + PollVote[i] * (i + 1);
            }
            return ((double)s / PollVote.TotalPoll).ToString("0.#");
        }
        /// <summary>
        /// 返回投票数
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public int Pv(string idx)
        {
            // The template passes a 1-based option number; unparsable input falls back to 1, the
            // first option.
            int index = TypeParse.ToInt(idx, 1) - 1;
            return PollVote[index];
        }
        public int Cpv(string index)
        {
            // Asks Comments for the average poll value recorded in this item's comments. An
            // unparsable index becomes 0.
            return Comments.GetAvePollByContent(contentId, TypeParse.ToInt(index, 0));
        }
        #endregion

        #region 分页属性
        public virtual int PageSize
        {
            get { return pageSize; }
            // Non-positive values are ignored, so the previous size is kept.
            set { if (value > 0) pageSize = value; }
        }
        /// <summary>
        /// 是否包含下一页
        /// </summary>
        public virtual bool HasMorePages
        {
            // The base type always reports a single page; derived types override these properties
            // to paginate.
            get { return false; }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        public virtual int PageCount
        {
            get { return 1; }
        }
        /// <summary>
        /// 当前页
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// 返回一个可识别的页名
        /// </summary>
        public virtual string PageName
        {
            get
            {
                // If the channel's Extension has a dot after its first character, the first
                // comma-separated entry is the page name. Otherwise the name joins the digit count
                // of the channel id, the channel id and the item id. Channel 12 with id 345 gives
                // "212345", and the count keeps channel 1 with id 23 ("1123") apart from channel
                // 12 with id 3 ("2123").
                if (Channel != null && Channel.Extension.IndexOf(".") > 0)
                {
                    string[] Extension = Channel.Extension.Split(',');
                    return Extension[0];
                }
                return ChannelId.ToString().Length + ChannelId.ToString() + Id.ToString();
            }
        }

        protected virtual void SetMorePage(int min, int max)
        {
            for (int i = min; i < max + 1; i++)
            {
                // Uses the same dynamic-versus-static test as PageUrlB. Dynamic pages get "-i"
                // before ".aspx", so page 2 of item 42 of type 3 ends in "view-3-42-2.aspx".
                if (string.IsNullOrEmpty(PageUrl) || (SiteConfig.GetConfig().AspxPage && !StringHelper.IsAbsoluteUrl(PageUrl)))
                {
                    customProperties["pageurl" + i.ToString()] = SiteConfig.GetConfig().SiteUrl + "/view-" + ContentConfig.GetConfig().Get(ContentType).ID + "-" + Id + "-" + i + ".aspx";
                    continue;
                }
                // Static pages insert "a" plus the page number before each dot in pageUrl, so
                // "/n/abc.html" becomes "/n/abca2.html" for page 2.
                customProperties["pageurl" + i.ToString()] = pageUrl.Replace(".", "a" + i.ToString() + ".");
            }
        }
        #endregion

        /// <summary>
        /// 内容的头一个评论
        /// </summary>
        public Comment LastComment
        {
            get
            {
                // Requests a single comment (page 1, size 1) for this content and returns null
                // when there is none.
                ObjectSet objs = Comments.GetComments(contentId, 1, 1, true);
                if (!objs.HasData) return null;
                return objs.List[0] as Comment;
            }
        }



        #region 冗余属性

        Channel cn;
        public Channel Channel
        {
            get
            {
                // Loaded from Channels on first read and kept until ChannelId is set again or
                // ChannelToCopy replaces it.
                if (cn == null)
                    cn = Channels.GetChannel(channelId);
                return cn;
            }
            internal set { cn = value; }
        }
        /// <summary>
        /// 获得所属模型的URL地址
        /// </summary>
        public string ChannelUrl
        {
            get { return Channel.Url; }
        }
        /// <summary>
        /// 返回内容所属的模型名
        /// </summary>
        public string ChannelName
        {
            get
            {
                // Returns "" when the channel can't be found, instead of throwing.
                if (Channel != null)
                    return Channel.ChannelName;
                return "";
            }
        }
        User user;
        /// <summary>
        /// 作者昵称
        /// </summary>
        public string NickName
        {
            get
            {
                // The user is kept once found. A failed lookup is retried on every read and the
                // fixed anonymous name is returned meanwhile.
                if (user == null)
                    user = Users.GetUser(UserId);
                if (user != null)
                    return user.NickName;
                return "匿名";
            }
        }
        /// <summary>
        /// Tag集
        /// </summary>
        public string[] TagArray
        {
            // Reading Tags here may generate them first. An empty tag string yields an array with
            // one empty entry, while null yields an empty array.
            get { return this.Tags == null ? new string[0] : this.Tags.Split(','); }
        }
        #endregion

        #region 相关内容
        List<object> childs;
        /// <summary>
        /// 相关子集
        /// </summary>
        public List<object> Childs
        {
            get
            {
                // Children are resolved once per instance. With childid < 0 the channel's child
                // definition is used; otherwise the child definition with that id is looked up and
                // its GetChild taken. If neither gives a list, an empty list is stored so the
                // lookup is not repeated.
                if (childs == null)
                {
                    ChildContent cc = null;
                    if (childid < 0)
                    {
                        cc = Channel.GetChildContent();
                    }
                    else
                    {
                        ChildContent child = Channels.GetChildContent(childid, false);
                        if (child != null)
                            cc = child.GetChild;
                    }
                    if (cc != null)
                    {

                        childs = Accessor.GetCtChilds(this, cc.ContentTypeCode);
                    }
                    if (childs == null)
                        childs = new List<object>();
                }
                return childs;
            }
        }

        public int ChildCount
        {
            get
            {
                if (Childs != null)
                    return Childs.Count;
                return 0;
            }
        }
        List<object> relate;
        /// <summary>
        /// 相关内容
        /// </summary>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public List<object> Relate(string pageSize)
        {
            // The list is fetched on the first call and reused afterwards, so later calls ignore
            // their pageSize argument. An unparsable size defaults to 100.
            if (relate == null)
                relate = Accessor.GetContents(this.ContentType, this.ContentId, null, 0, 1, TypeParse.ToInt(pageSize, 100)).List;
            return relate;
        }
        /// <summary>
        /// 顶级内容唯一性编号
        /// </summary>
        public Guid TopID
        {
            get { return Top.ContentId; }
        }
        Content parent;
        /// <summary>
        /// 顶级内容
        /// </summary>
        public Content Top
        {
            get
            {
                Content c = this;
                // Follows Parent links until an item with an empty ParentId is reached. An item
                // without a parent is its own top.
                while (c.ParentId != Guid.Empty)
                {
                    c = c.Parent;
                }
                return c;
            }
        }
        /// <summary>
        /// 当前对象的父对象(使用属性)
        /// </summary>
        /// <returns>返回文章</returns>
        public Content Parent
        {
            get
            {
                // The parent is fetched once by its Guid and then kept; an empty ParentId always
                // yields null.
                if (parent == null && parentId != Guid.Empty)
                    parent = Accessor.GetContent(parentId);
                return parent;
            }
        }
        /// <summary>
        /// 选项查询
        /// </summary>
        /// <param name="pn"></param>
        /// <returns></returns>
        public List<EnumItem> Enums(string pn)
        {
            object fieldValue = Get(pn);
            if (fieldValue != null)
            {
                // The field holds comma-separated dictionary item ids. Empty entries are removed
                // and unknown ids dropped, so "3,,7" yields the items for 3 and 7 if both exist.
                string[] es = fieldValue.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<EnumItem> ls = new List<EnumItem>();
                foreach (string s in es)
                {
                    EnumItem ei = Dictionarys.GetDDItem(TypeParse.ToInt(s));
                    if (ei != null)
                        ls.Add(ei);
                }
                return ls;
            }
            return new List<EnumItem>();
        }
        /// <summary>
        /// 附件查询
        /// </summary>
        /// <param name="pn"></param>
        /// <returns></returns>
        public List<Attachment> Atts(string pn)
        {
            object fieldValue = Get(pn);
            if (fieldValue != null)
            {
                // Every comma-separated piece of the field is passed to
                // Attachments.GetAttachments; a missing field gives an empty list.
                return Attachments.GetAttachments(fieldValue.ToString().Split(','));
            }
            return new List<Attachment>();
        }
        /// <summary>
        /// 获取附件的物理路径
        /// </summary>
        /// <param name="pn"></param>
        /// <returns></returns>
        public string AttFile(string pn)
        {
            object fieldValue = Get(pn);
            if (fieldValue != null)
            {
                // The field is read as one attachment id, and only positive ids are looked up. A
                // missing field, a non-positive id or an unknown attachment all give "".
                int attId = TypeParse.ToInt(fieldValue.ToString());
                if (attId > 0)
                {
                    Attachment att = Attachments.GetAttachment(attId);
                    if (att != null)
                        return att.FullName;
                }
            }
            return "";
        }
        /// <summary>
        /// 推荐
        /// </summary>
        /// <param name="num"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Re(string num, string value)
        {
            // recommends is a '|'-separated list of flags. The value comes back only when num is
            // one of them, so with "1|3" and num "3" the value is returned.
            if (!string.IsNullOrEmpty(recommends) && StringHelper.InArray(num, recommends.Split('|'), true))
                return value;
            return "";
        }
        /// <summary>
        /// 排序值判断(大于0则返回value)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string So(string value)
        {
            // Lets a template output value only for items with a positive sort order.
            if (sortorder <= 0) return "";
            return value;
        }
        /// <summary>
        /// 根据字段名返回附件(根据附件编号)
        /// </summary>
        /// <param name="pn"></param>
        /// <returns></returns>
        public Attachment Att(string pn)
        {
            // Same lookup as AttFile, but returns the Attachment itself, or null.
            object fieldValue = Get(pn);
            if (fieldValue != null)
            {
                int attId = TypeParse.ToInt(fieldValue.ToString());
                if (attId > 0)
                {
                    Attachment att = Attachments.GetAttachment(attId);
                    if (att != null)
                        return att;
                }
            }
            return null;

        }


        Content next;
        Content prev;
        /// <summary>
        /// 下一个内容
        /// </summary>
        public Content Next
        {
            get
            {
                // Both neighbours are cached. When none exists, a new empty instance of the same
                // content type is used, so templates get an object whose Id starts at -1 instead
                // of null.
                if (next == null)
                {
                    next = Accessor.GetNext(this);
                    if (next == null)
                        next = ContentConfig.GetConfig().Get(ContentType).CreateInstance() as Content;
                }
                return next;
            }
        }
        /// <summary>
        /// 前一个内容
        /// </summary>
        public Content Prev
        {
            get
            {
                if (prev == null)
                {
                    prev = Accessor.GetPrevious(this);
                    if (prev == null)
                        prev = ContentConfig.GetConfig().Get(ContentType).CreateInstance() as Content;
                }

                return prev;
            }
        }
        #endregion

        #region 操作

        object adminObj;
        public object AdminObj
        {
            get
            {
                // Skipped when adminId is below zero. The object comes from the assembly
                // registered as "adminobj"; if that is absent or not an IAdminObject, null is
                // returned and the lookup retried on the next read.
                if (adminObj == null && adminId > -1)
                {
                    IAdminObject ado = Assemblies.GetAssemblie("adminobj") as IAdminObject;
                    if (ado != null)
                    {
                        adminObj = ado.GetObj(adminId);
                    }
                }
                return adminObj;
            }
        }
        /// <summary>
        /// 是否已审核
        /// </summary>
        public bool IsApprove
        {
            get { return this.State == ApproveState.Approved; }
        }
        /// <summary>
        /// Does nothing in the base type; derived types can override it to react to the given
        /// action.
        /// </summary>
        public virtual void Saved(ActionType action)
        {

        }
        #endregion

        public virtual String[] Disableds()
        {
            return new String[] { };
        }
    }

    /// <summary>
    /// Serialized as XML with Name, Url and PermissionFlag as attributes.
    /// </summary>
    [Serializable]
    public class PluginMenu
    {
        string text = "", url = "";
        [XmlAttribute("Name")]
        public string Name
        {
            get { return text; }
            set { text = value; }
        }
        [XmlAttribute("Url")]
        public string Url
        {
            get
            {
                if (string.IsNullOrEmpty(url))
                    return "";
                // "^" in the stored value is turned back into "&" before formatting, so
                // "a.aspx?x=1^y=2" is formatted as "a.aspx?x=1&y=2". An empty value stays "".
                return Locations.Fomat(url.Replace("^", "&"));
            }
            set { url = value; }
        }
        int permissionFlag = -1;
        [XmlAttribute("PermissionFlag")]
        public int PermissionFlag
        {
            get { return permissionFlag; }
            set { permissionFlag = value; }
        }
    }
}
