/*
 * Gates the member admin area. It checks that the visitor is authenticated and holds
 * Permissions.Validate(9004, 1). It marks an admin session by storing the signed-in user's name in
 * the Member_AdminUserName cookie. LoginAdminUser writes that cookie and LogoutAdminUser blanks
 * it. IsLoginAdminUser treats the session as live only while the cookie still matches the current
 * user.
 */
using System.Web;
using System.Web.Security;
using Meta.Passport;
using Meta.Web.UI;

namespace Meta.Member
{
    /// <summary>
    /// Summary description for Admin.
    /// </summary>
    public class Admin
    {
        static private string cookieKey = "Member_AdminUserName";

        /// <summary>
        /// Each failing check calls PageHelper.GoHistory, and Validator.AdminCheck is called after
        /// both checks.
        /// </summary>
        public static void Validate(System.Web.UI.Page page)
        {
            if (!Authentication.IsAuthenticated)
                PageHelper.GoHistory();
            if (!Permissions.Validate(9004, 1))
            {
                PageHelper.GoHistory();
            }
            Validator.AdminCheck();
        }
        /// <summary>
        /// Returns false at the first failing check. Unlike the page overload, it also requires
        /// Validator.IsLoginAdminUser.
        /// </summary>
        public static bool Validate()
        {
            if (!Authentication.IsAuthenticated)
                return false;
            if (!Validator.IsLoginAdminUser())
                return false;
            if (!Permissions.Validate(9004, 1))
            {
                return false;
            }
            return true;
        }
        public static void LoginAdminUser(string userName)
        {
            CookieHelper.WriteCookie(cookieKey, userName);
        }
        public static void LogoutAdminUser()
        {
            try
            {
                // Overwrites the cookie with an empty value and a negative lifetime argument. Any
                // exception is swallowed, so logout never throws.
                CookieHelper.WriteCookie(cookieKey, "", -999999);
            }
            catch { }
        }
        public static bool IsLoginAdminUser()
        {
            if (!Authentication.IsAuthenticated)
                return false;
            if (!Permissions.Validate(9002, 1))
            {
                return false;
            }
            string s = CookieHelper.GetCookie(cookieKey);
            // Plain string equality, so a missing cookie or a name differing only in case returns
            // false.
            if (s == Authentication.User.UserName)
                return true;
            return false;
        }
    }
}
