/*
 * Describes one visit to a content item. Create fills such a record from the current web request:
 * the client IP, the referring URL and the online user ID. The visit time is set when the object
 * is constructed.
 */
using System;
using Meta.Data;
using Meta;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 内容访问
    /// </summary>
    public class ContentVisit
    {
        private int id;
        private Guid contentid;
        private string ipaddress;
        private string refurl;
        private string userflag;
       
        /// <summary>
        /// Set when the object is built, so Create stamps the time of the call.
        /// </summary>
        DateTime visitdate = DateTime.Now;   
     
        /// <summary>
        /// ID
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 主表内容ID
        /// </summary>
        public Guid ContentId
        {
            get { return contentid; }
            set { contentid = value; }
        }
        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddress
        {
            get { return ipaddress; }
            set { ipaddress = value; }
        }
        /// <summary>
        /// 入口链接
        /// </summary>
        public string Refurl
        {
            get { return refurl; }
            set { refurl = value; }
        }
        /// <summary>
        /// 访问时间
        /// </summary>
        public DateTime Visitdate
        {
            get { return visitdate; }
            set { visitdate = value; }
        }
        /// <summary>
        /// 用户标识
        /// </summary>
        public string Userflag
        {
            get { return userflag; }
            set { userflag = value; }
        }
        /// <summary>
        /// 生成访问记录
        /// </summary>
        /// <param name="content">内容</param>
        public static ContentVisit Create(Content content)
        {
            // Reads content.ContentId, so a null content throws. The request details come from
            // MContext and UsersTracking at call time. The record is only built here; saving it is
            // left to the caller.
            return new ContentVisit()
            {
                contentid = content.ContentId,
                IpAddress = MContext.GetUserIP(),
                Refurl = MContext.GetUrlReferrer(),
                Userflag = UsersTracking.UserOnlineId()
            };
        }
    }
}
