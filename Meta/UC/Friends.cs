/*
 * Caches friend lookups in MCache and clears them before writes reach UsersDataProvider. A single
 * link is keyed "friend-u:{user}-f:{friend}" and a user's full list "friends-{user}". Access
 * clears both keys for the friend's UserID and then calls the provider. ExistFriend checks a given
 * user against the friend list of the user signed in for this request.
 */
using Meta.Web.Security;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace Meta.UC
{
    public class Friends
    {
        public static int Access(Friend friend, ObjectAction action)
        {
            MCache.Remove(string.Format("friend-u:{0}-f:{1}", friend.UserID, friend.FriendID));
            // This clears the list of friend.UserID only; any cached list of FriendID is left as
            // it is.
            MCache.RemoveByPattern(string.Format("friends-{0}", friend.UserID));
            return UsersDataProvider.Instance().FriendAccess(friend, action);
        }

        public static Friend GetFriend(int userID, int friendID)
        {
            string key = string.Format("friend-u:{0}-f:{1}", userID, friendID);
            Friend friend = MCache.Get(key) as Friend;

            if (friend == null)
            {
                friend = UsersDataProvider.Instance().GetFriend(userID, friendID);
                MCache.Insert(key, friend);
            }
            return friend;
        }

        /// <summary>
        /// The parameter is the other user's ID, while the owner is always MContext.Current.User.
        /// For example, ExistFriend(7, out f) looks up the link from the current user to user 7 and
        /// also returns it through friend.
        /// </summary>
        public static bool ExistFriend(int userID, out Friend friend)
        {
            int currId = MContext.Current.User.UserId;
            friend = GetFriend(currId, userID);
            return friend != null;
        }

        public static FriendSet GetFriends(int userID)
        {
            string key = string.Format("friends-{0}", userID);
            FriendSet friends = MCache.Get(key) as FriendSet;
            if (friends == null)
            {
                friends = UsersDataProvider.Instance().GetFriends(userID);
                MCache.Insert(key, friends);
            }
            return friends;
        }
    }
}
