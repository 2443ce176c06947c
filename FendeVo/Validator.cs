/*
 * Tracks admin sign-in with a cookie on top of normal authentication and checks channel
 * permissions. Login stores the URL-encoded user name in the cookie. IsLoginAdminUser accepts a
 * request only when the user is authenticated, belongs to a configured admin group and the cookie
 * names that same user. Check, ChannelValidate and Validate all ask Permissions. They differ in
 * which channels they try and in whether a denial goes to Permissions.RedirectOrExcpetion or comes
 * back as false.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;

using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal.Channels;
using Meta.Web.Common;

namespace FendeVo
{
    public  class Validator
    {
        /// <summary>
        /// Name of the admin cookie shared by login, logout and the check. The cookie is set with
        /// no expiry, so it lasts only for the browser session.
        /// </summary>
        static string cookieKey = "Meta_AdminUserName";
        public static void LoginAdminUser(string userName)
        {
            Meta.Web.CurrentContext context = MContext.Current;
            System.Web.HttpCookie ck = new System.Web.HttpCookie(cookieKey);
            ck.Value = System.Web.HttpUtility.UrlEncode(userName);
            context.Context.Response.Cookies.Add(ck);
        }

        public static void LogoutAdminUser()
        {
            try
            {
                // Removing the cookie from the request only changes this request's view. The
                // browser drops its copy because an expired cookie with the same name is sent
                // back. Any exception is ignored.
                MContext.Current.Context.Request.Cookies.Remove(cookieKey);
                System.Web.HttpCookie expired = new System.Web.HttpCookie(cookieKey);
                expired.Expires = DateTime.Now.AddDays(-1);
                MContext.Current.Context.Response.Cookies.Add(expired);
            }
            catch
            {
            }
        }

        public static bool IsLoginAdminUser()
        {
            Meta.Web.CurrentContext context = MContext.Current;

            if (!context.IsAuthenticated) return false;

            Meta.Passport.User user = Users.GetUser(context.UserName);

            if(!InAdminUserGroups(user.GroupId))
            {
                return false;
            }
            // The cookie must exist, and its decoded value must equal the authenticated name
            // exactly, case included.
            System.Web.HttpCookie ck = context.Context.Request.Cookies [cookieKey];
            if(ck == null || ck.Value == null)
            {
                return false;
            }
            string val = System.Web.HttpUtility.UrlDecode(ck.Value);

            if(val == context.UserName)
            {
                return true;
            }
            return false;
        }

        public static List<Meta.Web.Common.EnumItem> GetAdminGroups
        {
            get
            {
                // The setting is a comma-separated list of group codes, and "administrators" is
                // used when it is empty. Codes are not trimmed, and codes with no enumeration item
                // are dropped. The list is rebuilt on every read.
                string groups = SiteConfig.Instance().AdminUserGroups;
                if (string.IsNullOrEmpty(groups))
                {
                    groups = "administrators";
                }

                string [] gs = groups.Split(',');
                List<EnumItem> l = new List<EnumItem>();
                    
                foreach(string g in gs)
                {
                    EnumItem item = Enumerations.GetEnumItem(g);
                    if (item != null)
                    {
                        l.Add(item);
                    }


                }
                return l;
                
            }
        }
        /// <summary>
        /// 检验组
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool InAdminUserGroups(string  code)
        {
            List<EnumItem> groups = GetAdminGroups;
            foreach (EnumItem ge in groups)
            {
                // Group codes are compared ignoring case.
                if (ge.Code.ToLower () == code.ToLower ())
                {
                    return true;
                }
            }
            return false;
        }


        public static bool InAdminUserGroups(int id)
        {
            List<EnumItem> groups = GetAdminGroups;
            foreach (EnumItem ge in groups)
            {
                if (ge.Id == id)
                {
                    return true;
                }
            }
            return false; 
        }


        public  static void Check(Meta.Web.Security.PermissionAccess pacc)
        {
            // Passing -1 makes the overload below take the channel from the query string.
            Check(pacc, -1);
        }

        public static void Check(PermissionAccess pacc, int vid)
        {
            Meta.Web.CurrentContext context = MContext.Current;
            // The channel comes from vid, else the "channelid" query value, else "parent". When
            // none is found, the method returns without checking anything. Otherwise access passes
            // if the channel or any channel from GetChannels(channelID, true) is allowed; if none
            // is, Permissions.RedirectOrExcpetion is called.
            int channelID = vid;


            if (channelID == -1)
            {
                channelID = context.GetIntFromQueryString("channelid");
            }
            if (channelID == -1)
            {
                channelID = context.GetIntFromQueryString("parent");
            }
            if (channelID != -1)
            {
                if (Permissions.Validate(channelID, pacc))
                {
                    return;
                }
                //继续检测父级频道
                List<Channel> channels = ChannelManager.GetChannels(channelID,true);

                foreach(Channel c in channels)
                {
                    if (Permissions.Validate(c.ChannelId, pacc))
                    {
                        return;
                    }
                }
                Permissions.RedirectOrExcpetion();

            }
        }

        public static bool ChannelValidate(PermissionAccess pacc, int vid)
        {
            try
            {
                // Tries the channels from GetChannels(vid, true) first and vid itself last. If
                // anything throws, the result is false when permission checking is enabled and
                // true when it is off.
                List<Channel> channels = ChannelManager.GetChannels(vid, true);

                foreach (Channel c in channels)
                {
                    if (Permissions.Validate(c.ChannelId, pacc))
                    {
                        return true;
                    }
                }
                return Permissions.Validate(vid, pacc);
                
            }
            catch
            {
                if(Permissions.EnableCheckPermission)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// 操作特定的栏目
        /// </summary>
        /// <param name="pacc"></param>
        /// <param name="vid"></param>
        /// <returns></returns>
        public static bool Validate(PermissionAccess pacc, int vid)
        {
            try
            {
                // Checks only vid; exceptions are handled the same way as in ChannelValidate.
                return Permissions.Validate(vid, pacc);

            }
            catch
            {
                if (Permissions.EnableCheckPermission)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

    }
}
