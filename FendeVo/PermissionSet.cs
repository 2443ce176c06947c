#region Using
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
#endregion

namespace FendeVo
{
    /// <summary>
    /// Permission-role mapping
    /// </summary>
    public class PermissionSet
    {
        IPermission permObj;
        Permission permisson;
        Role _role;

        /// <summary>
        /// Gets the permission id.
        /// </summary>
        /// <value>The permission id.</value>
        public int PermId
        {
            get { return permObj.PermId; }
        }
        /// <summary>
        /// Gets the name of the permission.
        /// </summary>
        /// <value>The name of the permission.</value>
        public string PermName
        {
            get { return permObj.Name; }
        }

        /// <summary>
        /// Gets the role id.
        /// </summary>
        /// <value>The role id.</value>
        public int RoleId
        {
            get{return _role.RoleId;}
        }
        /// <summary>
        /// Gets the name of the role.
        /// </summary>
        /// <value>The name of the role.</value>
        public string RoleName
        {
            get { return _role.RoleName; }
        }

        /// <summary>
        /// Loaded on first read from PermId and RoleId and kept for the life of this object; a null
        /// result is looked up again on the next read.
        /// </summary>
        public Permission Permission
        {
            get {
                if (permisson == null)
                    permisson = Permissions.GetPermission(PermId, RoleId);
                return permisson; }
        }

         public PermissionSet(IPermission perm, Role role)
         {
             _role = role;
             permObj = perm;
         }

         /// <summary>
         /// The role is looked up by id; RoleId and RoleName read from it, so the id must resolve
         /// to a role.
         /// </summary>
         public PermissionSet(IPermission perm, int roleId)
         {
             _role = Meta.Passport.Roles.GetRole(roleId);
             permObj = perm;
         }
    }
}
