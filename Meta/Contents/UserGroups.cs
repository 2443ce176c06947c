/*
 * Keeps the list of user groups in one cache entry: GetGroups loads it from the content data
 * provider on a miss, every lookup scans that list, and CreateOrUpdate clears the entry before
 * writing so a later read reloads.
 */
using System.Collections.Generic;
using Meta.Data;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 用户组操作
    /// </summary>
    public class UserGroups
    {
        /// <summary>
        /// 创建与修改
        /// </summary>
        /// <param name="group"></param>
        /// <param name="action"></param>
        public static void CreateOrUpdate(UserGroup group, ActionType action)
        {
            // Clearing the entry makes the next GetGroups call go back to the provider and pick up
            // the change.
            MCache.Remove(MCacheKey);
            DataHelper.Execute(group, action);
        }

        /// <summary>
        /// 取得组
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public static UserGroup GetGroup(int groupid)
        {
            // Linear scan of the cached list; the first group with a matching id wins.
            List<UserGroup> groups = GetGroups();
            foreach (UserGroup group in groups)
            {
                if (group.GroupId == groupid)
                {
                    return group;
                }
            }
            // Null when no group has this id.
            return null;
        }

        /// <summary>
        /// 取用户组列表
        /// </summary>
        /// <returns></returns>
        public static List<UserGroup> GetGroups()
        {
            string CacheKey = MCacheKey;
            List<UserGroup> list = MCache.Get(CacheKey) as List<UserGroup>;
            // Only a missing entry, or one that is not a List<UserGroup>, triggers a reload; an
            // empty cached list is returned as is.
            if (list == null)
            {
                list = ContentDataProvider.Instance().GetGroups();
                MCache.Insert(CacheKey, list);
            }
            return list;
        }

        /// <summary>
        /// 指定组是否管理组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static bool InAdminGroups(int groupId)
        {
            // An unknown id yields false rather than an error, because GetGroup returns null.
            UserGroup item = UserGroups.GetGroup(groupId);
            if (item != null && item.GroupType == UserGroupType.Administrators)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定组是否提出类型的组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static bool InGroups(int groupId, UserGroupType type)
        {
            // Same rule as InAdminGroups, checked against the given type.
            UserGroup item = UserGroups.GetGroup(groupId);
            if (item != null && item.GroupType == type)
            {
                return true;
            }
            return false;
        }

        private const string MCacheKey = "MCACHE_USERGROUPS";
    }
}
