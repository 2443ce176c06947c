/*
 * Extends ObjectSet with a filter that walks the set's List and returns, in their original order,
 * the non-null Friend entries whose GroupID equals the given ID. An unmatched ID yields an empty
 * list, not null.
 */
using System.Collections.Generic;
using Meta.Web.Common;

namespace Meta.UC
{
    public class FriendSet : ObjectSet
    {
        /// <summary>
        /// 获取指定好友分组的好友列表
        /// </summary>
        /// <param name="groupID">好友分组标识</param>
        /// <returns>指定好友分组的好友列表</returns>
        public List<Friend> GetFriendsOfGroupID(int groupID)
        {
            List<Friend> friendList = new List<Friend>();
            foreach (Friend friend in List)
            {
                if (friend != null && friend.GroupID == groupID)
                {
                    friendList.Add(friend);
                }
            }
            return friendList;
        }
    }
}
