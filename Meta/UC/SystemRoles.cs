/*
 * Reads the built-in role IDs from the comma-separated "systemroles" app setting and tests role
 * IDs against them. Each check re-reads and re-parses the setting, and nothing is cached here.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    /// <summary>
    /// 系统内置用户组
    /// </summary>
    public class SystemRoles
    {
        /// <summary>
        /// 获取系统内置用户组
        /// </summary>
        /// <returns></returns>
        public static int[] GetSystemRoles()
        {
            string roles = AppSettings.GetValue("systemroles");
            if (!string.IsNullOrEmpty(roles))
            {
                // Each comma-separated part is converted with Utils.ToInt in its original order,
                // so "1,2,5" gives {1, 2, 5}.
                string[] r = roles.Split(',');
                int[] id = new int[r.Length];
                for (int i = 0; i < r.Length; i++)
                {
                    id[i] = Utils.ToInt(r[i]);
                }
                return id;
            }
            // A null or empty setting yields an empty array, so both InSystemRoles overloads then
            // return false.
            return new int[0];
        }

        public static bool InSystemRoles(int roleID)
        {
            int[] roles = GetSystemRoles();
            foreach (int r in roles)
            {
                if (r == roleID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true as soon as any one of roleIDs is a system role. An empty roleIDs, or no
        /// system roles, returns false.
        /// </summary>
        public static bool InSystemRoles(int[] roleIDs)
        {
            int[] roles = GetSystemRoles();
            foreach (int r in roles)
            {
                foreach (int rr in roleIDs)
                {
                    if (r == rr)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
