/*
 * Exposes one enum type as a permission-bearing plugin. PermissionId is the enum's ID plus
 * PermissionDefine.EnumFactor (20000), so ID 5 becomes 20005 and does not collide with the fixed
 * ids 9001–9006. The EnumPermissionType is created on first access and cached.
 */
using Meta.Contents;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 枚举项权限
    /// </summary>
    public class EnumPermission:IPluginType
    {
        Meta.Data.EnumType enumType;
        EnumPermissionType ept;

        public EnumPermission(Meta.Data.EnumType etype)
        {
            enumType = etype;
        }


        #region IPluginType 成员

        public int PermissionId
        {
            get {
                return enumType.ID + PermissionDefine.EnumFactor;
            }
        }

        public string PermissionName
        {
            get { return enumType.Name; }
        }


        /// <summary>
        /// 角色配置类
        /// </summary>
        public IPermissionType PermissionType
        {
            get 
            {
                if (ept == null)
                {
                    // Created once per EnumPermission, on first use, and reused afterwards.
                    ept = new EnumPermissionType(enumType);
                }
                return ept;
            }
        }
        #endregion
    }

}
