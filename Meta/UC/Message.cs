/*
 * Data object for one message between users, with plain properties for its ids, text, post date
 * and state. UserName and AvatarFile describe the sender. Their user and profile are loaded from
 * fromuserid on first read and kept on the instance.
 */
using System;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class Message
    {
        private int id;
        private int userid;
        private int fromuserid;
        private string subject;
        private string body;
        private DateTime postdate;
        private int type;
        private int sortId;
        private User user;
        private Profile profile;

        public int Id
        {
            set { id = value; }
            get { return id; }
        }

        public int UserId
        {
            set { userid = value; }
            get { return userid; }
        }

        public int FromUserId
        {
            set { fromuserid = value; }
            get { return fromuserid; }
        }

        public int SortId
        {
            set { sortId = value; }
            get { return sortId; }
        }

        public string Subject
        {
            set { subject = value; }
            get { return subject; }
        }

        public string Body
        {
            set { body = value; }
            get { return body; }
        }

        public DateTime PostDate
        {
            set { postdate = value; }
            get { return postdate; }
        }

        /// <summary>
        /// State is stored in the field named type.
        /// </summary>
        public int State
        {
            set { type = value; }
            get { return type; }
        }

        /// <summary>
        /// Looks up fromuserid, so UserName and AvatarFile always describe the sender, never the
        /// recipient held in UserId.
        /// </summary>
        private User ToOrFromUser
        {
            get
            {
                // Only a user that was found is kept. Changing FromUserId after the first read
                // does not reload it.
                if (user == null)
                {
                    this.user = Users.GetUser(fromuserid);
                }
                return this.user;
            }
        }

        /// <summary>
        /// Loaded by fromuserid like ToOrFromUser. Only a profile that was found is kept, so a
        /// missing profile is looked up again on each read.
        /// </summary>
        private Profile UserProfile
        {
            get
            {
                if (this.profile == null)
                {
                    this.profile = ProfileAccess.GetProfile(fromuserid);
                }
                return this.profile;
            }
        }

        public string UserName
        {
            // Reads ToOrFromUser twice. When no user matches, both reads query again and the
            // result is null instead of an exception.
            get { return ToOrFromUser != null ? ToOrFromUser.UserName : null; }
        }

        public string AvatarFile
        {
            // Gives null when no profile exists for the sender, using the same double read as
            // UserName.
            get { return UserProfile != null ? UserProfile.AvatarFile : null; }
        }
    }
}
