/*
 * Declares the channel type as a plugin type, so it can stand wherever the permission contract of
 * an ID, a name and a permission type is expected.
 */
using System;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 栏目类型
    /// </summary>
    public class ChannelType:IPluginType
    {
        #region IPluginType 成员

        public int PermissionId
        {
            get { throw new Exception ("The method or operation is not implemented."); }
        }

        public string PermissionName
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IPermissionType PermissionType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion
    }
}
