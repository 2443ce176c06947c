/*
 * Holds a visitor message together with the administrator's handling of it: the sender's details
 * and text, a Reply, a numeric state and a view count. State and SetState are two views of one int
 * field. SetState maps it to a bool, and writing SetState stores 1 or 0. Status builds a display
 * string from state, Reply and Display on each read, and nothing is cached.
 */
using System;

namespace Meta.Contents.Common
{
    [Serializable]
    public class MsgData
    {
        private int id;
        private string name;
        private bool sex;
        private string email;
        private string contact;//电话
        private string subject;
        private string content;

        private string fields;//自定义字段数据
        private string ipaddress;

        private bool display;//显示
        private int userid;//关联用户

        /// <summary>
        /// Set from local time when the object is built, not when it is stored.
        /// </summary>
        private DateTime createdate=System.DateTime.Now;

        private int groupId = 0;

        #region 管理员处理部分

        private string reply;//回复

        /// <summary>
        /// Counts as handled only when exactly 1, because both Status and SetState test state == 1.
        /// Any other value written through State, such as 2 or -1, reads as unhandled.
        /// </summary>
        private int state = 0;//是否处理
        private int totalView;//访问量
        #endregion

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public bool Sex
        {
            get { return sex; }
            set { sex = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        public string Contact
        {
            get { return contact; }
            set { contact = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string Content
        {
            get { return content; }
            set { content = value; }
        }
        public string Fields
        {
            get { return fields; }
            set { fields = value; }
        }
        public bool Display
        {
            get { return display; }
            set { display = value; }
        }
        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }
        public string IPAddress
        {
            get { return ipaddress; }
            set { ipaddress = value; }
        }
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
        public string Reply
        {
            get { return reply; }
            set { reply = value; }
        }
        public int TotalView {
            get { return totalView; }
            set { totalView = value; }
        }
        public int State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// Built fresh on each read: the handled part comes from state == 1, the replied part from
        /// whether Reply is null or empty, and the public marker is appended only when Display is
        /// true. Example: state 1, Reply "ok" and Display false give 已处理  已回复, with two spaces
        /// between the parts.
        /// </summary>
        public string Status
        {
            get
            {
                string s="";
                s += state == 1 ? "已处理" : "未处理";
                if (string.IsNullOrEmpty(Reply))
                {
                    s += "  未回复";
                }
                else {
                    s += "  已回复";
                }
                if (Display) {
                    s += "  公开";
                }
                return s;
            }
        }

        /// <summary>
        /// The getter returns state == 1, and the setter writes 1 for true and 0 for false. Any
        /// other value stored through State is replaced once SetState is written.
        /// </summary>
        public bool SetState
        {
            get {
                if (state==1) return true;
                return false; }
            set { if (value) { state = 1; } else { state = 0; }; }
        }
    }
}
