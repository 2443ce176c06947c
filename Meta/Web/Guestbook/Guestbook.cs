/*
 * Holds one guestbook message and its reply as a plain data object with settable properties.
 * Besides the stored fields, it derives IsReply from the reply text and TypeText from the
 * GuestbookType number, which it looks up through Enumerations. Nothing here loads or saves
 * entries.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Guestbook
{
    public class Guestbook
    {
        public Guestbook()
        {
        }

        /// <summary>
        /// A public static field, so every instance shares the value and any code can change it at
        /// run time.
        /// </summary>
        public static int PermissionID = 11001;
        private int id;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private bool sex;

        public bool Sex
        {
            get { return sex; }
            set { sex = value; }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        private string contact;

        public string Contact
        {
            get { return contact; }
            set { contact = value; }
        }

        private string subject;

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        private string content;

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        private bool display;

        public bool Display
        {
            get { return display; }
            set { display = value; }
        }

        private int userid;

        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        /// <summary>
        /// Defaults to the local time at which the object is created, so a new entry needs no
        /// explicit date.
        /// </summary>
        private DateTime createdate = DateTime.Now;

        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }

        private string ipaddress;

        public string IPAddress
        {
            get { return ipaddress; }
            set { ipaddress = value; }
        }

        private int guestbooktype;

        public int GuestbookType
        {
            get { return guestbooktype; }
            set { guestbooktype = value; }
        }


        private string reply;

        public string Reply
        {
            get { return reply; }
            set { reply = value; }
        }


        private int totalView;

        public int TotalView
        {
            get { return totalView; }
            set { totalView = value; }
        }

        public bool IsReply
        {
            // A null or empty reply counts as not replied; whitespace-only text counts as a reply.
            get { return !string.IsNullOrEmpty(reply); }
        }

        public string TypeText
        {
            get
            {
                // Returns an empty string rather than null when no enumeration item matches the
                // type number.
                EnumItem item = Enumerations.GetEnumItem(this.GuestbookType);
                if (item != null)
                {
                    return item.Text;
                }

                return "";
            }
        }

    }
}
