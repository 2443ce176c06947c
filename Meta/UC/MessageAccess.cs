/*
 * Sends, reads, deletes and lists private messages through UsersDataProvider. GetMessage keeps a
 * per-request copy in Context under "Message-{id}". The two Send overloads stamp the sender and
 * date on a single Message object and create one stored record per recipient. The group overload
 * first expands a group ID into recipient IDs, and a negative ID expands to every user.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class MessageAccess : Access
    {
        public static Message GetMessage(int id, bool markForRead)
        {
            string key = string.Format("Message-{0}", id);
            Message message = Context[key] as Message;

            // A cached copy is bypassed whenever markForRead is true, so the provider call that
            // marks the message read still runs. The fresh copy then replaces the cached one.
            if (message == null || markForRead)
            {
                message = UsersDataProvider.Instance().GetMessage(id, markForRead);
                Context[key] = message;
            }
            return message;
        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="userIds">发送人集合</param>
        public static void Send(Message msg, int[] userIds)
        {
            // The sender is always the current user, overwriting any FromUserId the caller set.
            // Every recipient's copy shares this PostDate.
            msg.FromUserId = MContext.Current.User.UserId;
            msg.PostDate = DateTime.Now;
            UsersDataProvider dataprovider = UsersDataProvider.Instance();
            // The same msg instance is reused: UserId is overwritten for each recipient, so
            // afterwards the object holds the last ID. An empty array creates nothing.
            foreach (int id in userIds)
            {
                msg.UserId = id;
                dataprovider.MessageAccessOperate(msg, ObjectAction.Create);
            }
        }

        /// <summary>
        /// 按ID删除
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(int id)
        {
            // Only the ID is passed, and no Context entry is cleared, so a copy already cached in
            // this request can still be returned by GetMessage.
            UsersDataProvider.Instance().MessageAccessOperate(id, ObjectAction.Delete);
        }

        /// <summary>
        /// 发信息给用户组的所有成员
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="groupId"></param>
        public static void Send(Message msg, int groupId)
        {
            int totalRecords = 0;
            List<User> users = new List<User>();
            // A negative groupId such as -1 sends to all users returned by Users.GetAllUsers,
            // while 0 or above sends to that one group.
            if (groupId > -1)
            {
                users = Users.GetUsers(groupId, 10000000, 1, ref totalRecords);
            }
            else
            {
                users = Users.GetAllUsers(ref totalRecords);
            }
            int[] userIds = new int[users.Count];
            for (int i = 0; i < users.Count; i++)
            {
                userIds[i] = users[i].UserId;
            }
            Send(msg, userIds);
        }

        /// <summary>
        /// 获得信箱列表
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="type"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetMessages(int userId, int type, int pageIndex, int pageSize)
        {
            return UsersDataProvider.Instance().GetMessages(userId, type, pageIndex, pageSize);
        }

        /// <summary>
        /// 获得已发送的信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static ObjectSet GetSendMessages(int userId, int pageIndex, int pageSize)
        {
            // This overload takes no type argument and calls a different provider GetMessages
            // overload from the one used by GetMessages above.
            return UsersDataProvider.Instance().GetMessages(userId, pageIndex, pageSize);
        }
    }
}
