/*
 * Static back-office checks. IsLoginAdminUser and AdminCheck test whether the ticket user is
 * signed in and in an admin group, and send anyone else to the admin login page. LogoutAdminUser
 * ends the session. The channel helpers pass each channel to Permissions.Validate and stop at the
 * first channel that passes, except GetMyAdmins, which collects every channel that passes.
 */
using System.Collections.Generic;
using System.Web;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Web.UI
{
    /// <summary>
    /// 后台检查: 管理员登录状态和栏目权限(permId 为栏目ID, 操作项见 ContentPermissionType)
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// 登录用户(代理登录时为本人)属于管理员类型的用户组
        /// </summary>
        public static bool IsLoginAdminUser()
        {
            User user = Authentication.AuthTicket;
            // Anonymous users fail before the group lookup, so their GroupId is never checked.
            return !user.IsAnonymousUser && UserGroups.InAdminGroups(user.GroupId);
        }

        public static void AdminCheck()
        {
            // The login address comes from the "adminlogin" URL key.
            if (!IsLoginAdminUser())
                MContext.Redirect(Urls.GetUrl("adminlogin"));
        }

        /// <summary>
        /// 清理后台SESSION
        /// </summary>
        public static void LogoutAdminUser()
        {
            HttpContext.Current.Session.Abandon();
        }

        public static bool Validate(int permId, int validateId)
        {
            return Permissions.Validate(permId, validateId);
        }

        public static void AccessCheck(int permId, int validateId)
        {
            Permissions.AccessCheck(permId, validateId);
        }

        public static void RedirectOrExcpetion()
        {
            Permissions.RedirectOrExcpetion();
        }

        /// <summary>
        /// 在栏目或其下级栏目(-1 为全部栏目)中拥有该操作权限
        /// </summary>
        public static bool HasAllow(int channelId, int validateId)
        {
            // The -1 "all channels" id names no single channel, so it skips the direct check and
            // only the descendants are tried. The method returns on the first allowed channel.
            if (channelId != -1 && Permissions.Validate(channelId, validateId))
                return true;
            foreach (Channel c in Channels.GetChannels(channelId, false))
            {
                if (Permissions.Validate(c.ChannelId, validateId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 栏目的下级栏目中有该内容类型的栏目
        /// </summary>
        public static bool HasType(int channelId, int contentType)
        {
            return Channels.GetChannels(channelId, contentType, false).Count > 0;
        }

        /// <summary>
        /// 可在该内容类型的某个栏目中发布
        /// </summary>
        public static bool PostInType(int contentType)
        {
            // Passing -1 searches channels of this content type anywhere. Only the Add operation
            // counts.
            foreach (Channel c in Channels.GetChannels(-1, contentType, false))
            {
                if (Permissions.Validate(c.ChannelId, ContentPermissionType.Add))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 栏目及其下级栏目(-1 为全部栏目)中当前用户可管理的栏目
        /// </summary>
        public static List<Channel> GetMyAdmins(int channelId)
        {
            List<Channel> list = new List<Channel>();
            Channel cn = Channels.GetChannel(channelId);
            // The channel itself is added ahead of its sub-channels. If GetChannel returns null,
            // as it may for -1, only the descendants are listed.
            if (cn != null && Permissions.Validate(channelId, ContentPermissionType.Admin))
                list.Add(cn);
            foreach (Channel c in Channels.GetChannels(channelId, false))
            {
                if (Permissions.Validate(c.ChannelId, ContentPermissionType.Admin))
                    list.Add(c);
            }
            return list;
        }
    }
}
