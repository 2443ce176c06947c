/*
 * Authenticates SOAP callers from a credentials header. Validate, the one web method here, calls
 * LoginSetSection, which runs Login and then the AllocateSection hook. Login checks the header's
 * username and password against Users and sets a forms-authentication cookie. It stores the loaded
 * user both in CurrentUser and on MContext.Current, so later code in the request can see who is
 * signed in. Any failure reaches the client as a SecurityException.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace CommunityServer.Components
{
    /// <summary>
    /// 成员服务接口--添加到MembershipService中
    /// </summary>
    public class MembershipService : System.Web.Services.WebService
    {
        /// <summary>
        /// SOAP身份验证头
        /// </summary>
        public class ServiceCredentials : SoapHeader
        {
            /// <summary>
            /// 用户名
            /// </summary>
            public string Username;
            /// <summary>
            /// 密码
            /// </summary>
            public string Password;
            /// <summary>
            /// 应用程序名称
            /// </summary>
            public string SectionName;
        }

        /// <summary>
        /// 登陆请求头
        /// </summary>
        public ServiceCredentials Credentials = new ServiceCredentials();
        /// <summary>
        /// 当前用户
        /// </summary>
        protected User CurrentUser;

        /// <summary>
        /// 登陆系统
        /// </summary>
        protected void LoginSetSection()
        {
            // Login runs first, so CurrentUser is already set when an AllocateSection override
            // runs, and a failed login throws before any section is allocated.
            Login();
            AllocateSection();
        }

        /// <summary>
        /// 登陆系统
        /// </summary>
        protected void Login()
        {
            // Null and empty values are rejected before any lookup, so Users.ValidateUser is never
            // called with a missing username or password.
            if (Credentials.Username == null || Credentials.Username.Length == 0 ||
               Credentials.Password == null || Credentials.Password.Length == 0)
                throw new System.Security.SecurityException("Invalid (or unsupplied) Username, or Password");

            bool validated = Users.ValidateUser(Credentials.Username,Credentials.Password);
            if (validated)
            {
                // The false argument makes the cookie non-persistent, so it lasts only for the
                // client's session.
                System.Web.Security.FormsAuthentication.SetAuthCookie(Credentials.Username, false);

                CurrentUser = Users.GetUser(Credentials.Username);
                MContext.Current.User = CurrentUser;
            }
            else
            {
                //这个错误信息要么在SoapFault.Message中返回给客户端(在WS-I AP 1.0下需要修改web.config)，要么得protcol.errormessage
                throw new System.Security.SecurityException("Invalid User Credentials");
            }
        }

        /// <summary>
        /// 设置当前站点
        /// </summary>
        protected virtual void AllocateSection()
        {
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = false, MessageName = "Validate")]
        [SoapHeader("Credentials")]
        public virtual bool Validate()
        {
            // Returns true only when login succeeds; on bad or missing credentials LoginSetSection
            // throws, so the caller never receives false.
            LoginSetSection();
            return true;
        }
    }
}
