namespace Meta.Contents
{
    public class RolesInUserGroup
    {
        /// <summary>
        /// Rolesses the for user group.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        public static int[] RolesForUserGroup(int groupId)
        {
            // Role ids per group are cached under this key; the add and remove methods clear the
            // same key.
            string ckey = string.Format("MCACHE_ROLESFORUSERGROUP-{0}", groupId);
            int[] groups = MCache.Get(ckey) as int[];
            if (groups == null)
            {
                groups = ContentDataProvider.Instance().RolesForUserGroup(groupId);
                MCache.Insert(ckey, groups);
            }
            return groups;
        }

        /// <summary>
        /// Removes the roles from user group.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="roleIds">The role ids.</param>
        public static void RemoveRolesFromUserGroup(int groupId, int[] roleIds)
        {
            string ckey = string.Format("MCACHE_ROLESFORUSERGROUP-{0}", groupId);
            // Cache is cleared before the database change; a read in between can recache the old
            // roles.
            MCache.Remove(ckey);
            ContentDataProvider.Instance().RemoveRolesFromUserGroup(groupId, roleIds);
        }

        /// <summary>
        /// Adds the roles to user group.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="roleIds">The role ids.</param>
        public static void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            string ckey = string.Format("MCACHE_ROLESFORUSERGROUP-{0}", groupId);
            MCache.Remove(ckey);
            ContentDataProvider.Instance().AddRolesToUserGroup(groupId, roleIds);
        }
    }
}
