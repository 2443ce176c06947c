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
            // Cache is cleared after the database change, so a read in between cannot recache the
            // old roles.
            ContentDataProvider.Instance().RemoveRolesFromUserGroup(groupId, roleIds);
            MCache.Remove(ckey);
        }

        /// <summary>
        /// Adds the roles to user group.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="roleIds">The role ids.</param>
        public static void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            string ckey = string.Format("MCACHE_ROLESFORUSERGROUP-{0}", groupId);
            ContentDataProvider.Instance().AddRolesToUserGroup(groupId, roleIds);
            MCache.Remove(ckey);
        }
    }
}
