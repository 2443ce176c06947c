/*
 * Stores role permissions in cms_permissions, one row per permission and role pair. Each row holds
 * the allow and deny masks as the bytes of the decimal text of their long value, encoded with
 * Encoding.Default. Create and Update write that form, and PopulatePermissionFromIDataReader
 * reverses it for both read methods.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Data;
namespace FendeVo.SqlDataProvider
{
    public class SqlPermissionsDataProvider : IPermissionsDataProvider
    {

        public void Create(Meta.Web.Security.Permission p)
        {
            using (DataProvider db = new DataProvider("cms_permissions"))
            {
                // Each mask is cast to long, turned into decimal text and stored as bytes, so a
                // mask of 5 is stored as the bytes of "5". Values are passed positionally as
                // permission id, role id, allow mask, deny mask, in the same order as in Update.
                db.Insert(p.PermissionId, p.RoleId, System.Text.Encoding.Default.GetBytes(((long)p.AllowMask).ToString()), System.Text.Encoding.Default.GetBytes(((long)p.DenyMask).ToString()));
            }
         }

        public void Delete(Permission perm)
        {
            using (DataProvider db = new DataProvider("cms_permissions"))
            {
                db.Delete(string.Format("roleid={0} and  permissionid={1}",perm.RoleId,perm.PermissionId));
            }
        }

        /// <summary>
        /// When isRoleId is true, id is taken as a role and all of that role's rows are removed;
        /// otherwise id is taken as a permission id.
        /// </summary>
        public void Delete(int id, bool isRoleId) {
            using (DataProvider db = new DataProvider("cms_permissions"))
            {
                if (isRoleId) {
                    db.Delete("roleid = " + id);
                } else {
                    db.Delete("permissionid = "+id);
                }
            }
        }

        public void Update(Permission perm)
        {
            using (DataProvider db = new DataProvider("cms_permissions"))
            {
                db.Update(perm.PermissionId, perm.RoleId, System.Text.Encoding.Default.GetBytes(((long)perm.AllowMask).ToString()), System.Text.Encoding.Default.GetBytes(((long)perm.DenyMask).ToString()));
            }
        }

        public Permission PopulatePermissionFromIDataReader(IDataReader dr)
        {
            Permission p = new Permission();

            p.PermissionId=(int)dr["permissionid"];
            p.RoleId=(int)dr["roleid"];
            // Reverses the stored form: bytes are decoded to text, parsed as a long and cast back
            // to PermissionAccess. Text that is not numeric makes long.Parse throw.
            p.AllowMask = (PermissionAccess)long.Parse(System.Text.Encoding.Default.GetString((byte[])dr["AllowMask"]));

            p.DenyMask = (PermissionAccess)long.Parse(System.Text.Encoding.Default.GetString((byte[])dr["DenyMask"]));
            return p;
        }


        public List<Permission> GetPermissions(int permId)
        {
            using (DataProvider db = new DataProvider("cms_permissions"))
            {
                IDataReader dr = db.GetDataReader(" Permissionid = " + permId);
                List<Permission> pl = new List<Permission>();
                while (dr.Read())
                {
                    pl.Add(PopulatePermissionFromIDataReader(dr));
                }
                dr.Close();
                return pl;
            }
        }


        /// <summary>
        /// Only the first matching row is read; the result is null when the pair has no row.
        /// </summary>
        public Permission GetPermission(int permId, int roleId)
        {
            using (DataProvider db = new DataProvider("cms_permissions"))
            {
                IDataReader dr=db.GetDataReader(" permissionid = "
                    +permId+" and roleId = "+roleId);
                Permission p=null;
                if (dr.Read())
                {
                    p = this.PopulatePermissionFromIDataReader(dr);
                }
                dr.Close();
                return p;
            }
        }

        public int GetPermissionID(string name)
        {
            return -1;
        }


        
    }
}
