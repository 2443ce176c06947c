/*
 * Adapts channels to the IPluginType permission contract. ContentPermission uses the channel's id
 * and name, and its operations come from ContentPermissionType. ContentAdminPermission is a single
 * fixed entry whose id is PermissionDefine.ContentAdmin. GetName gives a breadcrumb label for a
 * channel.
 */
using System.Collections.Generic;
using Meta.Passport;
using Meta.Data;

namespace Meta.Contents
{
    public class ContentPermission : IPluginType
    {
        private Channel channel;
        public ContentPermission(Channel cn)
        {
            channel = cn;
        }
        private string name;

        public string GetName
        {
            get
            {
                if (name == null)
                {
                    // The ancestor names are joined in the order GetParentList returns them,
                    // followed by this channel. Ancestors "Root", "News" and the channel "Sport"
                    // give "Root > News > Sport". The label is built once and cached.
                    Channel[] chs = Channels.GetParentList(channel);
                    string[] ret = new string[chs.Length + 1];
                    for (int i = 0; i < ret.Length - 1; i++)
                    {
                        ret[i] = chs[i].ChannelName;
                    }
                    ret[ret.Length - 1] = channel.ChannelName;
                    name = string.Join(" > ", ret);
                }
                return name;
            }
        }

        public static List<ContentPermission> ToPermission(List<Channel> list)
        {
            // Makes one permission per channel, in the order of the list.
            List<ContentPermission> pers = new List<ContentPermission>();
            foreach (Channel channel in list)
            {
                pers.Add(new ContentPermission(channel));
            }
            return pers;
        }

        #region IPluginType 成员

        public int PermissionId { get { return channel.ChannelId; } }

        public string PermissionName { get { return channel.ChannelName; } }

        public IPermissionType PermissionType
        {
            // A new operation-type object is returned on each read.
            get { return new ContentPermissionType(); }
        }

        #endregion
    }

    /// <summary>
    /// 内容管理员权限
    /// </summary>
    public class ContentAdminPermission : IPluginType
    {
        #region IPluginType 成员

        public int PermissionId
        {
            get { return PermissionDefine.ContentAdmin; }
        }

        public string PermissionName
        {
            get { return "内容管理"; }
        }

        public IPermissionType PermissionType
        {
            get { return new ContentAdminPermissionType(); }
        }

        #endregion
    }
}
