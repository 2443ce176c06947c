/*
 * Holds the base record of a content item as get/set properties with no validation. It covers
 * identifiers, author and channel data, display settings, counters and approval state. Most
 * properties are virtual and most fields protected, so a subclass can override a property or work
 * on the field directly. Id, ContentId, ParentId, ChildId, Dateline, State, Description and
 * ChannelName are not virtual, and their fields (where private) are reachable only through those
 * properties. The int Id and the Guid ContentId are separate identifiers, as are the int ChildId
 * and the Guid ParentId, and nothing here keeps them in step.
 */
using System;
using Meta.Data;

namespace Meta.Contents.Common
{
    /// <summary>
    /// 文件框架(基础)对象数据结构
    /// </summary>
    [Serializable]
    public class ContentData
    {
        /// <summary>
        /// Id and ChildId start at -1, while userid and channelId start at 0, so the test for an
        /// unassigned value differs between these fields.
        /// </summary>
        private int id = -1;
        private int childid = -1;
        private Guid contentId;
        private Guid parentId;
        protected int userid = 0;
        protected int channelId = 0;				//频道
        protected string username;					//发布者
        protected string userip;					//IP
        /// <summary>
        /// Stamped with local time at construction, not when the record is saved; set Dateline to
        /// record a different moment.
        /// </summary>
        protected DateTime dateline = System.DateTime.Now;				//时间
        protected string source;                  //来源
        protected string author;                   //作者
        protected string tags;                    //关键字
        protected string subject;					//标题
        protected string description;				//简介
        protected string pageUrl;					//内容附加字段地址
        /// <summary>
        /// New content accepts replies unless a caller clears this flag.
        /// </summary>
        protected bool allowreply = true;				//允许回复
        protected string color;						//标题颜色
        protected string poll;						//投票
        protected string recommends;					//推荐位数据
        protected int sortorder;					//排序优先级
        /// <summary>
        /// Starts at 1 rather than 0, so an object whose style was never set reports 1.
        /// </summary>
        protected int titleStyle = 1;				//标题样式
        protected int totalView;					//查看数
        protected int totalReply;					//回复次数
        protected int totalPoll;					//参加次数

        /// <summary>
        /// Holds default(ApproveState), the enum value 0, until assigned.
        /// </summary>
        protected ApproveState state;	//内容审核状态		
        protected string approvedby;			//审核人员

        /// <summary>
        /// The only string field given a non-null default; every other string field stays null
        /// until set, so only ChannelName can be concatenated or measured without a null check.
        /// </summary>
        private string channelName = "";

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public Guid ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }
        public Guid ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        public Int32 ChildId
        {
            get { return childid; }
            set { childid = value; }
        }

        public virtual int UserId{
            get { return userid; }
            set { userid=value; }
        }
        public virtual string UserName
        {
            get { return username; }
            set { username = value; }
        }
        public virtual string UserIP
        {
            get { return userip; }
            set { userip = value; }
        }
        public DateTime Dateline
        {
            get { return dateline; }
            set { dateline = value; }
        }
        public virtual string Source
        {
            get { return source; }
            set { source = value;}
        }
        public virtual string Author
        {
            get { return author; }
            set { author = value; }
        }
        public virtual string Tags
        {
            get { return tags; }
            set { tags = value; }
        }
        public virtual string Subject
        {
            get { return subject; }
            set { subject = value;}
        }
        public virtual string PageUrl
        {
            get { return pageUrl; }
            set { pageUrl = value; }
        }
        public virtual string Color
        {
            get { return color; }
            set { color = value; }
        }
        public virtual string Recommends
        {
            get { return recommends; }
            set { recommends = value; }
        }
        public virtual int SortOrder
        {
            get { return sortorder; }
            set { sortorder = value; }
        }
        public virtual bool Allowreply
        {
            get { return allowreply; }
            set { allowreply = value; }
        }
        public virtual int TotalReply
        {
            get { return totalReply; }
            set { totalReply = value; }
        }
        public virtual int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        }
        public virtual int TotalPoll
        {
            get { return totalPoll; }
            set { totalPoll = value; }
        }
        public ApproveState State
        {
            get { return state; }
            set { state = value; }
        }
        public virtual int ChannelId
        {
            get { return channelId; }
            set { channelId=value;}
        }
        public virtual int TitleStyle
        {
            get { return titleStyle; }
            set { titleStyle = value; }
        }
        public virtual string Poll
        {
            get { return poll; }
            set { poll = value; }
        }
        public virtual string ApprovedBy
        {
            get { return approvedby; }
            set { approvedby = value; }
        }
        public String Description {
            get { return description; }
            set { description = value; }
        }
        public String ChannelName
        {
            get { return channelName; }
            set { channelName = value; }
        }
    }
}
