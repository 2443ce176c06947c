/*
 * Keeps the role IDs assigned to a user group, caching the array in MCache under
 * "rolesforusergroup-{groupId}". RolesForUserGroup fills the cache on a miss. The add and remove
 * methods update the provider first and then drop the key, so the next read reloads the roles.
 */
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class RolesInUserGroup
    {
        public static int[] RolesForUserGroup(int groupId)
        {
            string key = string.Format("rolesforusergroup-{0}", groupId);
            // A cached array is returned as the same instance, so callers that modify it change
            // the cached copy.
            int[] roles = MCache.Get(key) as int[];

            if (roles == null)
            {
                roles = UsersDataProvider.Instance().RolesForUserGroup(groupId);
                MCache.Insert(key, roles);
            }
            return roles;
        }

        public static void RemoveRolesFromUserGroup(int groupId, int[] roleIds)
        {
            string key = string.Format("rolesforusergroup-{0}", groupId);
            // The cache entry is dropped after the provider call, so no read in between can
            // recache the old roles.
            UsersDataProvider.Instance().RemoveRolesFromUserGroup(groupId, roleIds);
            MCache.Remove(key);
        }

        public static void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            string key = string.Format("rolesforusergroup-{0}", groupId);
            // Same provider-then-remove order as the removal above, so a read in between cannot
            // recache the old roles.
            UsersDataProvider.Instance().AddRolesToUserGroup(groupId, roleIds);
            MCache.Remove(key);
        }
    }
}
