/*
 * Carries one comment as a serializable record of plain get/set properties. It links to a content
 * item through the Guid ContentId and to another comment through the int ParentId. Construction
 * stamps Dateline with the local time, and UserId starts at 0.
 */
using System;

namespace Meta.Contents.Common
{
    [Serializable]
    public class CommentData
    {
        private int id;
        private Guid contentId;
        private int parentid;
        private int userid = 0;
        private string username;
        private string userip;
        /// <summary>
        /// DateTime.Now is local time read when the object is constructed, so a comment built well
        /// before it is stored keeps that earlier time unless Dateline is set.
        /// </summary>
        private DateTime dateline=System.DateTime.Now;
        private int emoticonId;
        private string subject;
        private string content;
        private string type;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public Guid ContentId {
            get { return contentId; }
            set { contentId = value; }
        }
        public int ParentId {
            get { return parentid; }
            set { parentid = value; }
        }
        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }
        public string UserIP
        {
            get { return userip; }
            set { userip = value; }
        }
        public DateTime Dateline
        {
            get { return dateline; }
            set { dateline = value; }
        }
        public int EmoticonId
        {
            get { return emoticonId; }
            set { emoticonId = value; }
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
        /// <summary>
        /// The property name differs from its backing field name, so a search for either name must
        /// also cover the other.
        /// </summary>
        public string ContentType
        {
            get { return type; }
            set { type = value; }
        }
    }
}
