/*
 * Friendship record linking UserId to FriendId within a GroupId, with display properties
 * describing the friend. The friend's user account, profile and group are loaded lazily on first
 * use and kept in private fields. Changing FriendId or GroupId after a display property has been
 * read therefore does not refresh them.
 */
using Meta.Passport;
using Meta.Data;
namespace Meta.Member
{
   /// <summary>
    /// 用户的朋友
   /// </summary>
    public class Friend:Meta.Data.BaseObject
    {
        private int userId;

        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        private int friendId;
        public int FriendId
        {
            get { return friendId; }
            set { friendId = value; }
        }
        private int groupId;
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>
        /// Reads the friend's user name, so it loads FriendUser as a side effect.
        /// </summary>
        public string Online
        {
            get {
                if (Users.IsOnline(this.FriendUser.UserName))
                    return "online";
                return "offline";
            }
        }

        private Group group;
        public string GroupName
        {
            get {
                // A missing group leaves the field null, so the lookup repeats on every read and
                // 未分组 is returned each time.
                if(group==null)
                this.group=GroupAccess.GetGroup(this.GroupId);
                if(group!=null)
                return group.Name;
                return "未分组";
            }
        }
        private Meta.Passport.User friendUser;
        private Meta.Passport.User FriendUser
        {
            get {
                // Keyed on the friendId field, so it is fetched once per instance.
                if(friendUser==null)
                   friendUser=Meta.Passport.Users.GetUser(this.friendId);
                return friendUser;
            }
        }


        private Member profile;
        private Member FriendProfile
        {
            get
            {
                if (profile == null)
                    profile = ProfileAccess.GetMember(this.friendId);
                return profile;
            }
        }

        public string FriendName
        {
            get { return this.FriendUser.UserName; }
        }

        public string FriendAvatar
        {
            get { return this.FriendProfile.AvatarPath; }
        }
        public string FriendRegion
        {
            get {
                // Returns the region's path text joined by spaces with one trailing space, or an
                // empty string when Region has no dictionary item.
                EnumItem rr = Dictionarys.GetDDItem(this.FriendProfile.Region);
                string r = "";
                if (rr != null)
                {
                    r = Dictionarys.GetPathString(rr, true, " ")+" ";
                }
                return r;
            }
        }

        public static string EntityCode="frd";
    }
}
