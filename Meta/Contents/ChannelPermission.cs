/*
 * Exposes the channel-administration permission as a plugin type with a fixed id, a display name
 * and a permission type.
 */
using Meta.Passport;


namespace Meta.Contents
{
    public class ChannelPermission : IPluginType
    {

        #region IPluginType 成员

        public int PermissionId
        {
            get { return PermissionDefine.ChannelAdmin; }
        }

        public string PermissionName
        {
            get { return "$Channels$ Manage"; }
        }

        public IPermissionType PermissionType
        {
            // Each read builds a new ChannelPermissionType instance.
            get { return new ChannelPermissionType(); }
        }

        #endregion
    }
}
