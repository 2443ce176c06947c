/*
 * Plain data holder for a single comment on a piece of content, keyed by an int Id and tied to its
 * content by a Guid. Every property is a bare get/set over a private field with no validation, so
 * any value, including null strings, is stored as given.
 */
using System;
using Meta.Web.Common;

namespace FendeVo
{
    /// <summary>
    /// 内容评论
    /// </summary>
    public class Comment : BaseObject
    {

        private int id;

        /// <summary>
        /// 获取或设置Comment的Id
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// ContentId is a Guid while Id and ParentId are ints, so the comment and its content use
        /// different kinds of key.
        /// </summary>
        private Guid contentId;

        /// <summary>
        /// 获取或设置Comment的ContentId
        /// </summary>
        public Guid ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }

        private int parentid;

        /// <summary>
        /// 获取或设置Comment的ParentId
        /// </summary>
        public int ParentId
        {
            get { return parentid; }
            set { parentid = value; }
        }

        private int userid;

        /// <summary>
        /// 获取或设置Comment的UserId
        /// </summary>
        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        private string username;

        /// <summary>
        /// 获取或设置Comment的UserName
        /// </summary>
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }

        private string userip;

        /// <summary>
        /// 获取或设置Comment的UserIP
        /// </summary>
        public string UserIP
        {
            get { return userip; }
            set { userip = value; }
        }

        /// <summary>
        /// Set when the object is constructed, so a Comment whose Dateline is never assigned
        /// carries its creation time rather than DateTime.MinValue.
        /// </summary>
        private DateTime dateline = DateTime.Now;

        /// <summary>
        /// 获取或设置Comment的Dateline
        /// </summary>
        public DateTime Dateline
        {
            get { return dateline; }
            set { dateline = value; }
        }

        private int emoticonId;

        /// <summary>
        /// 获取或设置Comment的EmoticonId
        /// </summary>
        public int EmoticonId
        {
            get { return emoticonId; }
            set { emoticonId = value; }
        }

        private string subject;

        /// <summary>
        /// 获取或设置Comment的Subject
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        private string content;

        /// <summary>
        /// 获取或设置Comment的Content
        /// </summary>
        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        /// <summary>
        /// Backs the ContentType property; the field is named differently from the property, so
        /// search for "type" when tracing it.
        /// </summary>
        private string type;

        /// <summary>
        /// 获取或设置Comment的ContentType
        /// </summary>
        public string ContentType
        {
            get { return type; }
            set { type = value; }
        }
    }
}
