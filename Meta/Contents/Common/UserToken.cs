/*
 * Holds a user name, password and services key, supplied through the only constructor. As an
 * ILogicalThreadAffinative it can travel with .NET Remoting call context.
 */
using System;
using System.Runtime.Remoting.Messaging;

namespace Meta.Contents.Common
{
    /// <summary>
    /// 认证Token
    /// </summary>
    [Serializable]
    public class UserToken:ILogicalThreadAffinative
    {
        private string username;
        private string password;
        private string serviceskey;

        public string UserName{
            get {return username;}
            set {username =value;}
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        /// <summary>
        /// 自定义调用： 调用模块名称，调用编码格式
        /// </summary>
        public string ServicesKey
        {
            get { return serviceskey; }
            set { serviceskey = value; }
        }

        public UserToken(string un, string pw,string key)
        {
            username = un;
            serviceskey = key;
            password = pw;
        }
        /// <summary>
        /// 验证Token是否为空
        /// </summary>
        public bool IsNULL {
            // True when either the name or the password is null or empty. ServicesKey is not
            // checked, so a token holding only a key still counts as empty.
            get {
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return true;
                return false;
            }
        }
    }
}
