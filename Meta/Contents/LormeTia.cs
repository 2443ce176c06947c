/*
 * Relays local passport actions to a remote site. Each action builds ApiArgs with a method name
 * and user fields, reads the key, secret and URL from CMSConfig through GetConfig, and invokes the
 * remote "syn" service at AppUrl + "/api.ashx". The typed Syn overload dispatches PassportKey
 * values to Login, Logout, Registe and Edit. Login and Logout then redirect the browser by writing
 * a script into the current response, so they need a live HttpContext.
 */
using Meta.Passport;
using System.Web;
using Meta;
using System.Web.Security;
using System.Collections.Generic;

namespace Meta.Contents
{
    #region PassportKey
    /// <summary>
    /// 通行证键值
    /// </summary>
    public enum PassportKey
    {
        /// <summary>
        /// 登录
        /// </summary>
        Login,
        /// <summary>
        /// 退出
        /// </summary>
        Logout,
        /// <summary>
        /// 注册
        /// </summary>
        Register,
        /// <summary>
        /// 更新密码
        /// </summary>
        UpdatePassword,
        /// <summary>
        /// 获取
        /// </summary>
        Get
    }
    #endregion
    /// <summary>
    /// 本地账户验证
    /// </summary>
    public class LORMETIA: IPassport
    {
        #region IPassport Members

        /// <summary>
        /// PassportKey.Get matches no branch, so it does nothing. Logout uses only retUrl and
        /// ignores username and password.
        /// </summary>
        public void Syn(PassportKey key, string username, string password, string retUrl)
        {
            if (key == PassportKey.Login)
            {
                Login(username, password, retUrl);
            }
            else if (key == PassportKey.Logout)
            {
                Logout( retUrl);
            }
            else if (key == PassportKey.Register)
            {
                Registe(username, password);
            }
            else if (key == PassportKey.UpdatePassword)
            {
                Edit(username, password);
            }
        }

        /// <summary>
        /// 按动作 (login | logout | reg | uppw) 通知对方站点的 syn 服务
        /// </summary>
        public string Syn(string action, string username, Dictionary<string, string> args)
        {
            // The method values the receiving Syn.Invoke understands are login, logout, reg and
            // uppw. Any other value makes it answer "-1".
            ApiArgs apiArgs = new ApiArgs();
            apiArgs.Add("method", action);
            apiArgs.Add("username", username);
            // Extra arguments are added after method and username.
            foreach (KeyValuePair<string, string> arg in args)
                apiArgs.Add(arg.Key, arg.Value);
            // GetConfig reloads the configuration on every access. If the result is not a
            // CMSConfig, config is null and the next line throws.
            CMSConfig config = GetConfig as CMSConfig;
            RemoteHelper api = new RemoteHelper(config.ApiKey, config.Secret, config.AppUrl + "/api.ashx");
            api.Invoke("syn", apiArgs);
            // The remote reply from Invoke is discarded, so this always returns an empty string.
            return "";
        }

        public void Edit(string username, string password)
        {
            ApiArgs args = new ApiArgs();
            args.Add("method", "uppw");
            args.Add("username", username);
            args.Add("password", password);
            CMSConfig config = GetConfig as CMSConfig;
            RemoteHelper api = new RemoteHelper(config.ApiKey, config.Secret, config.AppUrl + "/api.ashx");
            api.Invoke("syn", args);
        }

        public void Registe(string username, string password)
        {
            // The user must already exist locally, because the email sent to the remote site is
            // read from this record. A null user throws when Email is read.
            Meta.Passport.User user = Meta.Passport.Users.GetUser(username);
            ApiArgs args = new ApiArgs();
            args.Add("method", "reg");
            args.Add("username", username);
            args.Add("password", password);
            args.Add("email", user.Email);
            CMSConfig config = GetConfig as CMSConfig;
            RemoteHelper api = new RemoteHelper(config.ApiKey, config.Secret, config.AppUrl + "/api.ashx");
            api.Invoke("syn", args);
        }

        public void Logout(string retUrl)
        {
            ApiArgs args =new ApiArgs();
            args.Add("method","logout");
            CMSConfig config = GetConfig as CMSConfig;
            RemoteHelper api = new RemoteHelper(config.ApiKey, config.Secret, config.AppUrl + "/api.ashx");
            api.Invoke("syn", args);
            // Local sign-out happens only after the remote call returns. An exception from Invoke
            // skips it.
            FormsAuthentication.SignOut();
            // JavaScriptStringEncode escapes quotes and backslashes so retUrl stays inside the
            // single-quoted script literal.
            HttpContext.Current.Response.Write("<script type='text/javascript'>window.location.href='" + HttpUtility.JavaScriptStringEncode(retUrl) + "'</script>");
        }

        public void Login(string username, string password,string retUrl)
        {
            ApiArgs args = new ApiArgs();
            args.Add("method", "login");
            args.Add("username", username);
            args.Add("password", password);
            CMSConfig config = GetConfig  as CMSConfig;
            RemoteHelper api = new RemoteHelper(config.ApiKey,config.Secret,config.AppUrl+"/api.ashx");
            api.Invoke("syn", args);
            // No local authentication cookie is set here. Only the remote site is told about the
            // login.
            HttpContext.Current.Response.Write("<script type='text/javascript'>window.location.href='" + HttpUtility.JavaScriptStringEncode(retUrl) + "'</script>");
        }

        public IConfig GetConfig
        {
            get {
                return CMSConfig.GetConfig();
            }
        }

        #endregion
    }
}
