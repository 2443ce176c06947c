/*
 * Holds one special-order record for a content item: which content it is, its type and subject,
 * when the state starts and how many hours it lasts. It also holds a state type whose display name
 * is looked up on demand.
 */
using System;
using Meta.Data;
using Meta.Passport;
using Meta;

namespace Meta.Contents
{
    /// <summary>
    /// 特殊排序
    /// </summary>
    public class ContentState
    {
        private int id;
        private Guid contentid;
        private string contenttype;
        private string subject;
        /// <summary>
        /// Defaults to the moment the object is constructed.
        /// </summary>
        DateTime startTime = DateTime.Now;

	    private int hours;
	    private int statetype;
    
	    /// <summary>
	    /// 记录ID
	    /// </summary>
	    public int Id
	    {
		    get{return id;}
		    set{id = value;}
	    }
	    /// <summary>
	    /// 记录的内容ID
	    /// </summary>
	    public Guid ContentId
	    {
		    get{return contentid;}
		    set{contentid = value;}
	    }
	    /// <summary>
	    /// 内容类型
	    /// </summary>
	    public string ContentType
	    {
		    get{return contenttype;}
		    set{contenttype = value;}
	    }
	    /// <summary>
	    /// 标题
	    /// </summary>
	    public string Subject
	    {
		    get{return subject;}
		    set{subject = value;}
	    }
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }
	    
	    /// <summary>
	    /// 有效小时数
	    /// </summary>
	    public int Hours
	    {
		    get{return hours;}
		    set{hours = value;}
	    }
	    /// <summary>
	    /// 类型，是代码表的字典项KEY
	    /// </summary>
	    public int StateType
	    {
		    get{return statetype;}
		    set{statetype = value;}
	    }
        /// <summary>
        /// 类型名称
        /// </summary>
        public string StateName
        {
            get {
                // Type 0 always reads as the built-in special-order name. Other values take the
                // Code of the matching dictionary item, or the unknown label when none exists.
                if (this.StateType == 0) return "特别排序";
                EnumItem item = Dictionarys.GetDDItem(this.StateType);
                if (item != null) return item.Code;
                return "未知";
            }
        }
    }
}
