/*
 * Handles a synchronization request. The "input" parameter is decoded with the shared secret from
 * SynConfig and parsed as URL parameters. Requests whose "time" is more than 3600 seconds older
 * than now are rejected. The "action" value then selects login, logout, registration or password
 * change. The method answers "1" on success and "-1" otherwise.
 */
using Meta.Common.Security;
using Meta.Passport;

namespace Meta.Contents
{
    //用户dz推过来的数据进行解密！和根据解密后的值进行对应的登录，退出＆注册用的
    public static class SynApi
    {
        public static string Exce()
        {
            System.Web.HttpRequest request = System.Web.HttpContext.Current.Request;
            string key = SynConfig.GetConfig().Secret;
            string code = UserSyn.AuthcodeDecode(request["input"], key);
            UrlParams uc = new UrlParams(code);
            if ((TypeParse.ToInt(UserSyn.UnixTimestamp()) - TypeParse.ToInt(uc["time"].ToString())) > 3600)//验证code 的time判断它有没有超过3600秒
            {
                return "-1";
            }
            string action = uc["action"].ToString();
            if (action == "login")//登录处理
            {
                if (Users.ValidateUser(uc["username"], uc["password"]))
                {
                    User user = Users.GetUser(uc["username"]);
                    // An unparsable or missing "expires" defaults to 2,592,000 seconds, that is 60
                    // × 60 × 24 × 30.
                    int expires = TypeParse.ToInt(uc["expires"], 60 * 60 * 24 * 30);
                    Authentication.SetAuthCookie(user, expires);
                    return "1";
                }
            }
            else if (action == "logout")//退出登录处理
            {
                Authentication.SignOut();
                return "1";
            }
            else if (action == "reg")//注册处理
            {
                int groupId = SiteConfig.GetConfig().DefaultRegisteUserGroup;
                UserCreateStatus status;
                Users.CreateUser(uc["username"], uc["username"], uc["password"], uc["email"],
                    "", "", groupId, 1, out status);
                // Only the IS status counts as a successful registration. The username is also
                // passed as the second name argument.
                if (status == UserCreateStatus.IS)
                {
                    return "1";
                }

            }
            else if (action == "uppw")//更改密码处理
            {
                Users.ChangePassword(uc["username"], uc["password"]);
                return "1";
            }


            // Reached for an unknown action, a failed login check or a failed registration.
            return "-1";
        }
    }
}
