/*
 * Serves the receiving end of the sync calls. Invoke reads args["method"] and performs a login,
 * logout, registration or password change against the local Meta.Passport store. It returns "1" on
 * success and "-1" for failure or an unknown method. SharedSecret looks up the configured passport
 * for an API key and returns its CMSConfig secret, or an empty string.
 */
using Meta;
using Meta.Passport;

namespace Meta.Contents
{
    public class Syn : IService
    {
        #region IService Members

        public string Invoke(ApiArgs args)
        {
            string opt = args["method"];
            if (opt == "login")
            {
                // A failed validation falls through to the final "-1".
                if (Meta.Passport.Users.ValidateUser(args["username"], args["password"]))
                {
                    Meta.Passport.User user = Meta.Passport.Users.GetUser(args["username"]);
                    Meta.Passport.Authentication.SetAuthCookie(user, 2592000);
                    return "1";
                }
            }
            else if (opt == "logout")
            {
                Meta.Passport.Authentication.SignOut();
                return "1";
            }
            else if (opt == "reg")
            {
                // New users are placed in the site's configured default registration group.
                int groupid = SiteConfig.GetConfig().DefaultRegisteUserGroup;
                UserCreateStatus Status;
                Users.CreateUser(args["username"], args["username"],
                    args["password"], args["email"], "", "", groupid, 1, out  Status);

                // Any status other than Success falls through to "-1".
                if (Status == UserCreateStatus.Success)
                {
                    return "1";
                }
            }
            else if (opt == "uppw")
            {
                // The result of ChangePassword is not checked, so this branch always reports "1".
                Meta.Passport.Users.ChangePassword(args["username"], args["password"]);
                return "1";
            }
            return "-1";
        }


        public string SharedSecret(string apikey)
        {
            // Get returns null when no passport is registered for the key.
            Passport passport = PassportConfig.GetConfig().Get(apikey);
            if (passport != null)
            {
                // Only passports whose assembly is a LORMETIA carry a CMSConfig secret. Other
                // types return "".
                LORMETIA lormetia = passport.GetAssembly as LORMETIA;
                if (lormetia != null)
                {
                    return ((CMSConfig)lormetia.GetConfig).Secret;
                }
            }
            return "";
        }

        #endregion
    }
}
