/*
 * Represents one friendship link made of a user, a friend and a group, and loads the related
 * group, user and profile lazily. GroupName, UserName, AvatarFile and Address read through lazy
 * lookups against Groups, Users and ProfileAccess. Each non-null result is kept in a field for the
 * life of this object, so later reads reuse it even if the stored data changes.
 */
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    /// <summary>
    /// 用户好友
    /// </summary>
    public class Friend
    {
        private int userId;
        private int friendId;
        private int groupId;
        private Group group;
        private User friendUser;
        private Profile profile;

        /// <summary>
        /// 用户编号
        /// </summary>
        public int UserID
        {
            set { userId = value; }
            get { return userId; }
        }

        /// <summary>
        /// 好友编号
        /// </summary>
        public int FriendID
        {
            set { friendId = value; }
            get { return friendId; }
        }

        /// <summary>
        /// 用户分组编号
        /// </summary>
        public int GroupID
        {
            set { groupId = value; }
            get { return groupId; }
        }

        /// <summary>
        /// When Groups.GetGroup returns null, nothing is remembered: the lookup is retried on every
        /// read, and the fixed fallback label is returned.
        /// </summary>
        public string GroupName
        {
            get
            {
                if (group == null)
                {
                    this.group = Groups.GetGroup(GroupID);
                }
                if (group != null)
                {
                    return group.Name;
                }
                return "未分组";
            }
        }

        /// <summary>
        /// A null result from Users.GetUser is not remembered, so a missing user is looked up again
        /// on each access.
        /// </summary>
        private User FriendUser
        {
            get
            {
                if (friendUser == null)
                {
                    this.friendUser = Users.GetUser(friendId);
                }
                return this.friendUser;
            }
        }

        /// <summary>
        /// ProfileAccess.GetProfile may create and save an empty profile for an existing user who
        /// has none, so reading this can cause a write.
        /// </summary>
        private Profile FriendProfile
        {
            get
            {
                if (this.profile == null)
                {
                    this.profile = ProfileAccess.GetProfile(friendId);
                }
                return this.profile;
            }
        }

        public string UserName
        {
            get { return FriendUser.UserName; }
        }

        public string AvatarFile
        {
            get { return FriendProfile.AvatarFile; }
        }

        /// <summary>
        /// Builds the district path text, followed by one space and then the profile's address. The
        /// path comes from Enumerations.GetPathString with a space separator argument. When
        /// District matches no enum item, only the address is returned.
        /// </summary>
        public string Address
        {
            get
            {
                EnumItem item = Enumerations.GetEnumItem(FriendProfile.District);
                string districtName = "";
                if (item != null)
                {
                    districtName = Enumerations.GetPathString(item, true, " ") + " ";
                }
                return districtName + FriendProfile.Address;
            }
        }
    }
}
