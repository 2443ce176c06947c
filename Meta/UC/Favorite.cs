/*
 * Holds one saved favorite: its own Id, the owning user, a Guid content ID, an integer Type, a URL
 * and a subject. FavoriteAccess caches it per request by Id and sends only Id to the provider on
 * delete.
 */
using System;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class Favorite
    {
        /// <summary>
        /// Defaults to the local time when the object was constructed, not when it was stored, and
        /// callers may overwrite it.
        /// </summary>
        private DateTime createdate = DateTime.Now;
        private int id;
        private int userid;
        private Guid contentID;
        private int type;
        private string url;
        private string subject;

        public int Id
        {
            set { id = value; }
            get { return id; }
        }

        public Guid ContentID
        {
            set { contentID = value; }
            get { return contentID; }
        }

        public int UserId
        {
            set { userid = value; }
            get { return userid; }
        }

        public DateTime CreateDate
        {
            set { createdate = value; }
            get { return createdate; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
    }
}
