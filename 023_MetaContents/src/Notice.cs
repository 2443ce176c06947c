using System;
using System.Web;
using Meta.Data;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 公告 (表 notice), 在开始和结束时间之间有效
    /// </summary>
    [Serializable]
    public class Notice : BaseObject
    {
        private int id;
        private string subject;
        private string color;
        private DateTime begindate = DateTime.Now;
        private DateTime enddate = DateTime.Now.AddYears(10);
        private string body;
        private int groupId;
        private int userid;
        private string username;
        private DateTime createdate = DateTime.Now;

        /// <summary>
        /// 公告的ID
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// 标题的颜色
        /// </summary>
        public string Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginDate
        {
            get { return begindate; }
            set { begindate = value; }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate
        {
            get { return enddate; }
            set { enddate = value; }
        }
        /// <summary>
        /// 内容
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        /// <summary>
        /// 接收公告的用户组, 0 为所有用户
        /// </summary>
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
        /// <summary>
        /// 发布者id
        /// </summary>
        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }
        /// <summary>
        /// 发布者
        /// </summary>
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }

        public string HtmlTile
        {
            get
            {
                if (!string.IsNullOrEmpty(Color))
                {
                    return "<font color='" + HttpUtility.HtmlEncode(Color) + "'>" + HttpUtility.HtmlEncode(Subject) + "</font>";
                }
                return HttpUtility.HtmlEncode(Subject);
            }
        }

        /// <summary>
        /// 公告是否发给该用户
        /// </summary>
        public bool IsUserNotice(User user)
        {
            return GroupId == 0 || (user != null && user.GroupId == GroupId);
        }
    }
}
