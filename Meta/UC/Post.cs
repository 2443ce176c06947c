/*
 * Holds one post's content, counters and metadata as plain properties. It adds a read-only User
 * that is loaded from Users.GetUser by UserID on first access and then kept.
 */
using System;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class Post
    {
        private string subject;
        private User user;
        private string body;
        private int userID;
        /// <summary>
        /// This field has no initializer, so PostDate stays DateTime.MinValue until it is set.
        /// </summary>
        private DateTime postDate;
        private int totalView;
        private int totalReply;
        private string tags;
        private string pageUrl;
        private int channelId;

        public DateTime PostDate
        {
            set { postDate = value; }
            get { return postDate; }
        }

        public string Tags
        {
            set { tags = value; }
            get { return tags; }
        }

        public string Body
        {
            set { body = value; }
            get { return body; }
        }

        public string Subject
        {
            set { subject = value; }
            get { return subject; }
        }

        public string PageUrl
        {
            set { pageUrl = value; }
            get { return pageUrl; }
        }

        public int TotalReply
        {
            set { totalReply = value; }
            get { return totalReply; }
        }

        public int TotalView
        {
            set { totalView = value; }
            get { return totalView; }
        }

        public int ChannelId
        {
            set { channelId = value; }
            get { return channelId; }
        }

        public int UserID
        {
            set { userID = value; }
            get { return userID; }
        }

        /// <summary>
        /// Once loaded, the User is not refreshed if UserID changes later. A null lookup result is
        /// not remembered, so the lookup is retried on each read.
        /// </summary>
        public User User
        {
            get
            {
                if (user == null)
                {
                    user = Users.GetUser(userID);
                }
                return user;
            }
        }
    }
}
