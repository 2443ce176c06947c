/*
 * Describes template management as a plugin type: the TemplateAdmin permission id, the
 * "$Templets$Manage" name, and a new TemplatePermissionType each time PermissionType is read.
 */
using Meta.Passport;
using Meta.Data;

namespace Meta.Contents
{
    public class TemplatePermission : IPluginType
    {
        #region IPluginType 成员

        public int PermissionId
        {
            get
            {
                return PermissionDefine.TemplateAdmin;
            }
        }

        public string PermissionName
        {
            get
            {
                return "$Templets$Manage";
            }
        }

        public IPermissionType PermissionType
        {
            get
            {
                return new TemplatePermissionType();
            }
        }

        #endregion
    }
}
