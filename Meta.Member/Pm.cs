/*
 * Private message record with static helpers that work only for the current user. Send stores a
 * new message, Read formats the unread count, Get loads one message and marks it read, GetList
 * pages the inbox, and Delete removes one or many by id. Reads and deletes all filter on the
 * current user's id, so a user can only reach messages sent to them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net.Mail;

using Meta;
using Meta.Passport;
using Meta.Data;


namespace Meta.Member
{
    public class Pm
    {
        public static string EntityCode = "pm";

        private int id;
        private string sendName;
        private int userId;
        private int pmtype;
        private bool read;
        private string subject;
        private string body;

        /// <summary>
        /// -1 marks a system sender, and Send uses it for type 0. New instances start with this
        /// value.
        /// </summary>
        private int sendId = -1;
        private DateTime senddate = DateTime.Now;

        /// <summary>
        /// 记录ID  
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 发送者用户ID   
        /// </summary>
        public int SendId
        {
            get
            {
                return sendId;
            }
            set
            {
                sendId = value;
            }
        }

        /// <summary>
        /// 发送者名称   
        /// </summary>
        public string SendName
        {
            get
            {
                return sendName;
            }
            set
            {
                sendName = value;
            }
        }


        /// <summary>
        /// 接收者用户ID 
        /// </summary>
        public int UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        /// <summary>
        /// 短信类型
        /// </summary>
        public int Pmtype
        {
            get
            {
                return pmtype;
            }
            set
            {
                pmtype = value;
            }
        }

        /// <summary>
        /// 发送日期
        /// </summary>
        public DateTime Senddate
        {
            get
            {
                return senddate;
            }
            set
            {
                senddate = value;
            }
        }


        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead
        {
            get
            {
                return read;
            }
            set
            {
                read = value;
            }
        }


        /// <summary>
        /// 短信标题
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }

        /// <summary>
        /// 短信正文
        /// </summary>
        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                body = value;
            }
        }

        /// <summary>
        /// 格式化标题
        /// </summary>
        public string Fsubject
        {
            // Always HTML-encodes the subject, and wraps it in bold while the message is unread.
            get
            {
                if (!read)
                {
                    return "<b>" + HttpUtility.HtmlEncode(this.subject) + "</b>";
                }
                return HttpUtility.HtmlEncode(subject);
            }
        }


        /// <summary>
        /// 发送短信息
        /// </summary>
        /// <param name="type">短信类型ID，0 为系统消息</param>
        /// <param name="subject">短信标题</param>
        /// <param name="body">短信正文</param>
        /// <param name="toUserId">短信接收者</param>
        public static void Send(int type, string subject, string body, int toUserId)
        {
            // An anonymous user cannot send. The call returns without storing anything.
            User user = Users.CurrentUser;
            if (user.IsAnonymousUser)
            {
                return;
            }

            // Subject and body are cut to 50 and 300 by StringHelper.UnicodeSubString, with no
            // suffix added.
            subject = StringHelper.UnicodeSubString(subject, 50, "");
            body = StringHelper.UnicodeSubString(body, 300, "");


            Pm m = new Pm();
            // Type 0 is a system message: the sender name is "系统" and the id is -1. Any other type
            // records the current user as sender.
            if (type != 0)
            {
                m.sendId = user.UserId;
                m.SendName = user.UserName;
            }
            else
            {
                m.SendName = "系统";
                m.SendId = -1;
            }
            m.Pmtype = type;
            m.Subject = subject;
            m.Body = body;
            m.UserId = toUserId;
            // IsRead starts false and Senddate starts at creation time from the field
            // initializers, so the new message is stored as unread.
            DataHelper.Access(EntityCode, m, ActionType.Add);
        }




        /// <summary>
        /// 获取短信状态
        /// </summary>
        /// <param name="str">带有数值替换符的字符串</param>
        /// <returns></returns>
        public static string Read(string str)
        {
            // Page size 1 is enough because only TotalCount is used. For example, a str of "({0})"
            // with 3 unread messages gives "(3)", and no unread messages give "".
            Query query = new Query(EntityCode);
            query.PageIndex = 1;
            query.PageSize = 1;
            query.AddParam("userid", Users.CurrentUser.UserId);
            query.AddParam("isread", 0);
            ObjectSet objSet = DataHelper.GetList(query);
            if (!objSet.HasData)
            {
                return "";
            }
            return string.Format(str, objSet.TotalCount);
        }
       
        /// <summary>
        /// 读取短信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Pm Get(int id)
        {
            // Returns null for anonymous users and for messages addressed to someone else, which
            // are then not marked. Any other message is marked read and saved on every call, even
            // if it was already read.
            User user = Users.CurrentUser;
            if (user.IsAnonymousUser)
            {
                return null;
            }
            Pm m= DataHelper.Get(EntityCode, id) as Pm;
            if (m != null)
            {
                if (m.UserId != user.UserId)
                    return null;
                m.IsRead = true;
                DataHelper.Access(EntityCode, m, ActionType.Update);
            }
            return m;
        }

        /// <summary>
        /// 读取短信息列表
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetList(int type,int pageIndex, int pageSize)
        {
            // A type of -1 skips the type filter and lists all of the user's messages. They are
            // sorted by id.
            Query query = new Query(EntityCode);
            query.PageIndex = pageIndex;
            query.PageSize = pageSize;
            query.AddParam("userid", Users.CurrentUser.UserId);
            if (type != -1)
            {
                query.AddParam("pmtype", type);
            }
          
            query.AddSort("id", true);
            return DataHelper.GetList(query);
        }
        /// <summary>
        /// 删除短信息
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(int id)
        {
            // The delete runs through GetList with QueryStyle.Delete. The userid condition means a
            // message is removed only if it belongs to the current user.
            Query query = new Query(EntityCode);
            query.Style = QueryStyle.Delete;
            query.AddParam("userid", Users.CurrentUser.UserId);
            query.AddParam("id", id);
            DataHelper.GetList(query);
        }
        /// <summary>
        /// 删除短信息
        /// </summary>
        /// <param name="ids"></param>
        public static void Delete(int[] ids)
        {
            Query query = new Query(EntityCode);
            query.Style = QueryStyle.Delete;
            query.AddParam("userid", Users.CurrentUser.UserId);
            // The ids are joined into an "in" list, so {4, 9} becomes "(4,9)". The userid
            // condition still limits the delete to the current user's messages.
            query.AddParam("id",  "(" + StringHelper.Join(",", ids) + ")", "in");
            DataHelper.GetList(query);
        }

    }
}
