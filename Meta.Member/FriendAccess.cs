/*
 * Friend list access for members. Each user's friends are loaded by userid and cached under
 * friends-{userId}. Lookups by friend id or by group filter that cached list, and Access evicts
 * the owner's entry before writing so the next read reloads. Overloads without a user id act for
 * the current user.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta;
using Meta.Data;
using Meta.Passport;

namespace Meta.Member
{
    public class FriendAccess
    {
        #region Friend

        public static int Access(Friend friend, ActionType action)
        {
            // Only the owning user's list is evicted; the befriended user's cached list is left as
            // is.
            MCache.Remove("friends-" + friend.UserId);

            return DataHelper.Access(Meta.Member.Friend.EntityCode, friend, action);
        }

        public static bool ExistFriend(int userId, out Friend friend)
        {
            // Searches the current user's list, so true means userId is already that user's
            // friend.
            friend = GetFriend(userId);

            return (friend == null) ? false : true;
        }

        public static Friend GetFriend(int userId)
        {
            User user = Users.CurrentUser;

            return GetFriend(user.UserId, userId);
        }

        public static Friend GetFriend(int userId, int userId2)
        {
            List<Friend> friends = GetFriends(userId);

            foreach (Friend fund in friends)
            {
                // Linear scan; if an id appears twice, the first match wins.
                if (fund.FriendId == userId2)
                    return fund;
            }

            return null;
        }

        public static List<Friend> GetFriendsByGroupId(int gid)
        {
            List<Friend> fs = new List< Friend>();

            List<Friend> friends = GetFriends();

            // gid -1 returns every friend, unfiltered.
            if (gid == -1)
            {
                return friends;
            }

            foreach (Friend fund in friends)
            {
                if (fund.GroupId == gid)
                    fs.Add(fund);
            }

            return fs;
        }

        public static List<Friend> GetFriends()
        {
            User user = Users.CurrentUser;

            return GetFriends(user.UserId);
        }

        public static List<Friend> GetFriends(int userId)
        {
            string key=string.Format("friends-{0}",userId);

            List<Friend> fs = MCache.Get(key) as List<Friend>;

            if (fs == null)
            {
                Query query = new Query(Friend.EntityCode);

                query.AddParam("userid", userId);

                ObjectSet os = DataHelper.GetList(query);

                List<Friend> nfs = new List<Friend>();
                // Copies into a typed list so the cached value fits the List<Friend> cast used on
                // later reads.
                foreach (Friend fd in os.List)
	            {
                    nfs.Add(fd);
	            }

                MCache.Insert(key, nfs);

                return nfs;
            }


            return fs;
        }

        #endregion
    }
}
