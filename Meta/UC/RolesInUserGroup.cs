using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class RolesInUserGroup
    {
        /// <summary>
        /// Roles are cached per user group under "rolesforusergroup-{groupId}". Both write methods
        /// clear that key.
        /// </summary>
        public static int[] RolesForUserGroup(int groupId)
        {
            string key = string.Format("rolesforusergroup-{0}", groupId);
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
            // The cache entry is dropped before the provider call, so the next RolesForUserGroup
            // reads from the provider.
            MCache.Remove(key);
            UsersDataProvider.Instance().RemoveRolesFromUserGroup(groupId, roleIds);
        }

        public static void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            string key = string.Format("rolesforusergroup-{0}", groupId);
            MCache.Remove(key);
            UsersDataProvider.Instance().AddRolesToUserGroup(groupId, roleIds);
        }
    }
}
