/*
 * Declares the member-centre data provider contract and some plain data types used with it.
 * Instance() resolves the concrete provider once, through ProviderManager under the name
 * "UsersDataProvider", and keeps it in MCache so later calls reuse the same object.
 * Groups.GetGroup forwards to that shared provider. Profile and Group carry values between callers
 * and the provider, and GroupType separates friend groups from album groups. IPost and IScoreset
 * are contracts only.
 */
using System;
using Meta.UC;
using Meta.Web.Common;
using Meta.Web.Configuration;

namespace Meta.Web.Security
{
    /// <summary>
    /// 旧版会员中心的数据提供者: 由 meta.config assemblies 中名为 UsersDataProvider 的类型实现
    /// (013 的 SqlUsersDataProvider)
    /// </summary>
    public abstract class UsersDataProvider
    {
        /// <summary>
        /// The same key is used to look the provider up in MCache and to request it from
        /// ProviderManager.
        /// </summary>
        public const string DataProviderName = "UsersDataProvider";

        /// <summary>
        /// The cache is checked first, and ProviderManager is asked only when the cache yields no
        /// provider. A null result is not stored, so when no provider is configured the lookup
        /// repeats on every call and the caller receives null.
        /// </summary>
        public static UsersDataProvider Instance()
        {
            UsersDataProvider provider = MCache.Get(DataProviderName) as UsersDataProvider;
            if (provider == null)
            {
                provider = ProviderManager.Instance(DataProviderName) as UsersDataProvider;
                if (provider != null) MCache.Max(DataProviderName, provider);
            }
            return provider;
        }

        public abstract void DelUser(int userId);
        public abstract Profile GetProfile(int id);
        public abstract int ProfileAccessOperate(object objProfile, ObjectAction action);
        public abstract int PropertyOperate(object obj, string property, object value);
        /// <summary>
        /// Paging argument order differs between members: Search takes pageSize before pageIndex,
        /// while GetMessages, GetFavorites, GetAlbums and GetScoreRecords take pageIndex first.
        /// Because both are int, swapping them still compiles.
        /// </summary>
        public abstract ObjectSet Search(SearchParams param, int pageSize, int pageIndex);
        public abstract int[] RolesForUserGroup(int groupId);
        public abstract void RemoveRolesFromUserGroup(int groupId, int[] roleIds);
        public abstract void AddRolesToUserGroup(int groupId, int[] roleIds);
        public abstract Message GetMessage(int id, bool markForRead);
        public abstract ObjectSet GetMessages(int userId, int state, int pageIndex, int pageSize);
        public abstract ObjectSet GetMessages(int userId, int pageIndex, int pageSize);
        public abstract int MessageAccessOperate(object objMsg, ObjectAction action);
        public abstract int FavoriteAccessOperate(object objFavorite, ObjectAction action);
        public abstract Favorite GetFavorite(int favoriteId);
        public abstract ObjectSet GetFavorites(int userId, int pageIndex, int pageSizes);
        public abstract int AlbumAccess(Album album, ObjectAction action);
        public abstract Album GetAlbum(int albumID);
        public abstract ObjectSet GetAlbums(int userID, int groupID, int pageIndex, int pageSize);
        public abstract int FriendAccess(Friend friend, ObjectAction action);
        public abstract Friend GetFriend(int userID, int friendID);
        public abstract FriendSet GetFriends(int userID);
        public abstract Group GetGroup(int groupID);
        public abstract UserScore GetScore(int id);
        public abstract int ScoreCUD(object score, ObjectAction action);
        public abstract void Record(ScoreRecord record);
        public abstract ObjectSet GetScoreRecords(int userId, Meta.Contents.ScoreAction action, DateTime sdate, DateTime edate, int pageIndex, int pageSize);
        public abstract System.Collections.Generic.List<Group> GetGroups(int userID, GroupType type);
        public abstract int GroupAccess(Group group, ObjectAction action);
        public abstract Journal GetJournal(int friendID);
        public abstract System.Collections.Generic.List<Journal> GetJournals(int userID);
        public abstract int JournalAccess(Journal journal, ObjectAction action);
    }

    /// <summary>
    /// 会员数据提供者的标记接口 (013 的 SqlUsersDataProvider 实现)
    /// </summary>
    public interface IUsersDataProvider
    {
    }

    /// <summary>
    /// 会员资料 (表 cms_profile, 按 userid)
    /// </summary>
    public class Profile
    {
        public int UserId { get; set; }
        public string AvatarFile { get; set; }
        public int District { get; set; }
        public string Address { get; set; }
        public string RealName { get; set; }
        public int Sex { get; set; }
        public string Mobile { get; set; }
    }
}

namespace Meta.UC
{
    /// <summary>
    /// 好友分组 (表 cms_groups)
    /// </summary>
    public class Group
    {
        public int GroupId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 日志 (013 的提供者未实现其读写)
    /// </summary>
    public class Journal
    {
    }

    /// <summary>
    /// 分组的类别 (cms_groups.grouptype)
    /// </summary>
    public enum GroupType
    {
        /// <summary>
        /// These explicit numbers are the stored grouptype values, so renumbering them would change
        /// how existing rows are read.
        /// </summary>
        Friend = 0,
        Album = 1
    }

    public static class Groups
    {
        /// <summary>
        /// Uses the cached provider from UsersDataProvider.Instance(). If Instance() returns null
        /// because no provider is configured, this call throws NullReferenceException.
        /// </summary>
        public static Group GetGroup(int groupId)
        {
            return Meta.Web.Security.UsersDataProvider.Instance().GetGroup(groupId);
        }
    }

    /// <summary>
    /// 会员投稿的去处 (meta.config assemblies 的 PostDataProvider, 如 006 的 UCenterPostDataProvider)
    /// </summary>
    public interface IPost
    {
        System.Collections.Generic.List<EnumItem> GetChannels { get; }
    }

    /// <summary>
    /// 积分项的设置 (ProviderManager 的 UCScoreset, 即 007 的 UCScoreset)
    /// </summary>
    public interface IScoreset
    {
        /// <summary>
        /// All three members are looked up by the same extend key.
        /// </summary>
        string ExtendName(string extend);
        string Unit(string extend);
        decimal Initial(string extend);
    }
}
