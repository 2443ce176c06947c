/*
 * Describes the site-administration permission as an IPluginType with a fixed ID, a fixed name
 * string and a permission type object.
 */
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 管理站点权限
    /// </summary>
    public class SystemPermission : IPluginType
    {
        /// <summary>
        /// 得到权限ID
        /// </summary>
        public int PermissionId
        {
            get { return PermissionDefine.SystemAdmin; }
        }

        /// <summary>
        /// 得到权限描述
        /// </summary>
        public string PermissionName
        {
            get { return "$System$Manage"; }
        }

        public IPermissionType PermissionType
        {
            // A new type object is created on every read.
            get { return new SystemPermissionType();}
        }
    }
}
