/*
 * Ties member-administration permission checks to permission ID 8000, held in MemberAdmin. The
 * Check overloads call Permissions.AccessCheck, using Admin access when none is given. Validate
 * returns the bool from Permissions.Validate for Admin access.
 */
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class Validator
    {
        /// <summary>
        /// 权限 
        /// </summary>
        public static int MemberAdmin = 8000;

        #region Check

        public static void Check(PermissionAccess pacc)
        {
            Permissions.AccessCheck(MemberAdmin, pacc);
        }

        public static void Check()
        {
            Permissions.AccessCheck(MemberAdmin, PermissionAccess.Admin);
        }
        #endregion

        public static bool Validate()
        {
            return Permissions.Validate(MemberAdmin, PermissionAccess.Admin);
        }
    }
}
