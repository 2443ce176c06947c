/*
 * Abstract base for every content item. It carries the shared columns (ids, author, dates,
 * subject, tags, counters, approval state, channel and topic) and derives display values from
 * them. The channel, the posting user and the poll are fetched lazily and kept for the life of the
 * object. Subclasses supply ContentType and can override GetDescription, HasMorePages and
 * PageCount. PageUrl holds the page path that BuildHtml saves after a build, and Url turns it into
 * a link.
 */
using System;
using System.IO;
using Meta.Data;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using ObjectSet = Meta.Web.Common.ObjectSet;
using SortOrder = Meta.Web.Common.SortOrder;
using ApproveState = Meta.Web.Common.ApproveState;
using BaseObject = Meta.Web.Common.BaseObject;
using Meta.Web.Configuration;
using Meta.Portal.Channels;
using FendeVo.Configuration;
using System.Security.Cryptography;

namespace FendeVo
{
    public abstract class Content : BaseObject, IContent
    {
        /// <summary>
        /// The defaults mark an item that is not yet saved: id -1, user id int.MinValue and sort
        /// order -1. Dateline starts at the moment the object is created.
        /// </summary>
        private int id = -1;
        private Guid contentId;
        private int userid = int.MinValue;
        private int channelId;
        private int specialId;
        private string username;
        private string userip;
        private DateTime dateline = DateTime.Now;
        private int sortorder = -1;
        private string source;
        private string author;
        private string tags;
        private string subject;
        private string description;
        private string pageName;
        private string subhead;
        private string pagekeyword;
        private string color;
        private string poll;
        private string recommends;
        private bool allowreply = true;
        private int totalView;
        private int totalReply;
        private int totalPoll;
        private ApproveState state;
        private string approvedby;
        private Content prev;
        private Content next;
        private User user;
        private bool autoDes = false;

        /// <summary>
        /// 原型.
        /// </summary>
        public abstract string ContentType
        {
            get;
        }

        /// <summary>
        /// 主键ID.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 内容的唯一ID.用于引用内容.
        /// </summary>
        public Guid ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }
        /// <summary>
        /// 上一条信息.
        /// </summary>
        public Content Prev
        {
            get { return prev; }
            set { prev = value; }
        }
        /// <summary>
        /// 下一条信息.
        /// </summary>
        public Content Next
        {
            get { return next; }
            set { next = value; }
        }
        /// <summary>
        /// 发布者编号.
        /// </summary>
        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }
        /// <summary>
        /// 发布者用户名.
        /// </summary>
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// 发布者IP.
        /// </summary>
        public string UserIP
        {
            get { return userip; }
            set { userip = value; }
        }
        /// <summary>
        /// 创建时间.
        /// </summary>
        public DateTime Dateline
        {
            get { return dateline; }
            set { dateline = value; }
        }
        /// <summary>
        /// 文章来源.
        /// </summary>
        public string Source
        {
            get { return source; }
            set { source = value; }
        }
        /// <summary>
        /// 作者.
        /// </summary>
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        /// <summary>
        /// 文章关键字标签.两个关键字用半角逗点“,”隔开.
        /// </summary>
        public string Tags
        {
            get { return tags; }
            set { tags = value; }
        }
        /// <summary>
        /// 标题.
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// 页面文件名.(绝对路径)
        /// </summary>
        public string PageUrl
        {
            get { return pageName; }
            set { pageName = value; }
        }
        /// <summary>
        /// 副标题.
        /// </summary>
        public string Subhead
        {
            get { return subhead; }
            set { subhead = value; }
        }
        /// <summary>
        /// 页面关键字,两个关键字之间用半角逗点“,”隔开.
        /// </summary>
        public string PageKeyWord
        {
            get { return pagekeyword; }
            set { pagekeyword = value; }
        }

        public string Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// 栏目推荐.
        /// </summary>
        public string Recommends
        {
            get { return recommends; }
            set { recommends = value; }
        }
        /// <summary>
        /// 栏目排序顺序.
        /// </summary>
        public int SortOrder
        {
            get { return sortorder; }
            set { sortorder = value; }
        }
        /// <summary>
        /// 允许回复.
        /// </summary>
        public bool Allowreply
        {
            get { return allowreply; }
            set { allowreply = value; }
        }
        /// <summary>
        /// 总评论数.
        /// </summary>
        public int TotalReply
        {
            get { return totalReply; }
            set { totalReply = value; }
        }
        /// <summary>
        /// 总点击数.
        /// </summary>
        public int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        } 
        /// <summary>
        /// 总投票数.
        /// </summary>
        public int TotalPoll
        {
            get { return totalPoll; }
            set { totalPoll = value; }
        }
        /// <summary>
        /// 信息审核状态.
        /// </summary>
        public ApproveState State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 审核者.
        /// </summary>
        public string ApprovedBy
        {
            get { return approvedby; }
            set { approvedby = value; }
        }
        /// <summary>
        /// 栏目编号.
        /// </summary>
        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }
        /// <summary>
        /// 专题编号.
        /// </summary>
        public int SpecialId
        {
            get { return specialId; }
            set { specialId = value; }
        }
        /// <summary>
        /// 投票选项列表.
        /// </summary>
        public string Poll
        {
            get { return poll; }
            set { poll = value; }
        }

        /// <summary>
        /// Strips the extension: "/news/123.html" becomes "/news/123". A null, empty or
        /// extensionless PageUrl is returned as it is.
        /// </summary>
        public string PageUrlWE
        {
            get
            {
                if (!string.IsNullOrEmpty(pageName) && Path.GetExtension(pageName).Length > 0)
                {
                    return pageName.Replace(Path.GetExtension(pageName), "");
                }
                return pageName;
            }
        }

        /// <summary>
        /// A relative PageUrl gets HostPath prepended only when PageHelper.AbsoluteUrl is on, so
        /// "/news/1.html" becomes HostPath + "/news/1.html". Absolute URLs pass through untouched.
        /// </summary>
        public string Url
        {
            get
            {
                string path = this.PageUrl;
                if (!Utils.IsAbsoluteUrl(path) && Meta.Portal.Channels.PageHelper.AbsoluteUrl)
                {
                    path = MContext.Current.HostPath + path;
                }
                return path;
            }
        }

        public string Description
        {
            get
            {
                // With AutoDescription set, each read overwrites the stored description with
                // GetDescription's result. The base version returns the stored value, so the
                // switch changes something only in subclasses that override it.
                if (autoDes)
                {
                    this.description = GetDescription();
                }
                return description;
            }
            set
            {
                description = value;
            }
        }
        /// <summary>
        /// 用户昵称.
        /// </summary>
        public string NickName
        {
            // The user is loaded on first use and kept. If no user is found, later reads repeat
            // the lookup and the fixed anonymous label is returned.
            get
            {
                if (user == null)
                {
                    user = Users.GetUser(this.UserId);
                }
                if (user != null)
                {
                    return user.NickName;
                }
                return "匿名";
            }
        }
        /// <summary>
        /// 自动摘要.
        /// </summary>
        public bool AutoDescription
        {
            get { return autoDes; }
            set { autoDes = value; }
        }

        private Channel cn;
        public Channel Channel
        {
            get
            {
                // The channel is looked up once by ChannelId and cached, so changing ChannelId
                // afterwards does not refresh it.
                if (cn == null)
                {
                    cn = ChannelManager.GetChannel(channelId);
                }
                return cn;
            }
        }

        public string ChannelName
        { 
            get
            {
                if (Channel != null)
                {
                    return Channel.ChannelName;
                }
                return "";
            }
        }

        private PollVote pollVote = null;
        public PollVote PollVote
        {
            get
            {
                // The poll object is built from Poll and TotalPoll on first access and subscribed
                // once, so each vote it raises reaches pollVote_Voted.
                if (pollVote == null)
                {
                    pollVote = new PollVote(Poll,TotalPoll);
                    pollVote.Voted += new EventHandler(pollVote_Voted);
                }
                return pollVote;
            }
        }

        /// <summary>
        /// Keeps the stored fields in step with a vote: Poll receives the poll object's string form
        /// and TotalPoll grows by one.
        /// </summary>
        void pollVote_Voted(object sender, EventArgs e)
        {
            poll = this.PollVote.ToString();
            totalPoll++;
        }

        /// <summary>
        /// 标签数组.
        /// </summary>
        public string[] TagArray
        {
            get
            {
                // Null tags give an empty array. Otherwise the string is split on commas without
                // trimming, so "a, b" gives "a" and " b", and an empty string gives one empty tag.
                if (tags == null)
                {
                    return new string[0];
                }
                return tags.Split(new char[] { ',' });
            }
        }

        /// <summary>
        /// 格式化的标题,包含颜色.
        /// </summary>
        public string FormatSubject
        {
            get
            {
                // Wraps Subject in a font element whose color attribute is Color, for example red;
                // with no colour, the plain subject is returned.
                if (!string.IsNullOrEmpty(Color))
                {
                    return "<font color='" + Color + "'>" + Subject + "</font>";
                }
                return Subject;
            }
        }
        
        /// <summary>
        /// 获得摘要.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetDescription()
        {
            return description;
        }

        /// <summary>
        /// Base items are single-page, with HasMorePages false and PageCount 1; paged content types
        /// override both.
        /// </summary>
        public virtual bool HasMorePages
        {
            get { return false; }
        }
        public virtual int PageCount
        {
            get { return 1; }
        }
        
        private int pageIndex;
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// Read-only alias of Id, so it cannot be used to set the key.
        /// </summary>
        public int ID
        {
            get { return Id; }
        }

        public bool IsApprove
        {
            // True only for the Allow state; every other approval state counts as not approved.
            get { return this.State == Meta.Web.Common.ApproveState.Allow; }
        }

        string IContent.PageName
        {
            // The page name is the GUID in its default form with hyphens removed, always 32 hex
            // digits.
            get { return ContentId.ToString().Replace("-", ""); }
        }
    }
}
