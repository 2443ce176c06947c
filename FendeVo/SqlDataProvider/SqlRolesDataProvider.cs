/*
 * Reads and writes roles and user-to-role memberships through DataProvider objects bound to a
 * table name: cms_roles holds role rows and cms_usersinroles holds user/role links, while CanEdit
 * and DeleteRole also run raw SQL through MetaSqlHelper. Each method opens its own provider or
 * helper and releases it before returning, so calls share no state and can run in any order.
 * Lookups pass a filter string to GetDataReader and map rows through FormatRole. Membership writes
 * first check every role id with RoleExists, and AddUsersToRoles asks IsUserInRole before each
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Meta.Data;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.SqlDataProvider {
    /// <summary>
    /// Holds no fields, so one instance can serve every call.
    /// </summary>
    public class SqlRolesDataProvider : IRolesDataProvider {

        public Role GetRole(string name) {
            using (DataProvider RoleProvider = new DataProvider("cms_roles")) {
                // Single quotes are doubled so the name stays inside the SQL literal, e.g. O'Neil
                // becomes 'O''Neil'; a null name is looked up as ''. Only the first matching row
                // is mapped, and null is returned when none match.
                SqlDataReader dr = RoleProvider.GetDataReader("rolename = '" + (name ?? string.Empty).Replace("'", "''") + "'");
                Role role = null;
                if (dr.Read())
                    role = FormatRole(dr);
                dr.Close();
                return role;
            }
        }


        public Role GetRole(int roleId) {
            using (DataProvider RoleProvider = new DataProvider("cms_roles")) {
                // The integer is appended as is, so no quoting is needed here.
                SqlDataReader dr = RoleProvider.GetDataReader("roleid = " + roleId.ToString());
                Role role = null;
                if (dr.Read())
                    role = FormatRole(dr);
                dr.Close();
                return role;
            }
        }

        /// <summary>
        /// 修改一个角色
        /// </summary>
        /// <param name="role"></param>
        public void UpdateRole(Role role) {
            using (DataProvider RoleProvider = new DataProvider("cms_roles")) {
                // role must be non-null, since its members are read directly.
                RoleProvider.Update(role.RoleId, role.RoleName, role.Description);
            }
        }

        public bool CanEdit(int roleid) {
            // {0} takes the table and {1} the role id, so one template serves both count queries.
            string sql = "select count( roleid) from {0} where roleid = {1}";
            using (MetaSqlHelper helper = new MetaSqlHelper()) {
                // The cast assumes Execute returns the count as a boxed int.
                int result = (int)helper.Execute(string.Format(sql, "cms_UsersInRoles", roleid.ToString()));

                int permCount = (int)helper.Execute(string.Format(sql, "cms_Permissions", roleid.ToString()));
                // A role counts as editable only when nothing references it, e.g. 0 memberships
                // and 2 permission rows gives false.
                return result == 0 && permCount == 0;
            }
        }

        /// <summary>
        /// 读取一个角色
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static Role FormatRole(SqlDataReader dr) {
            Role role = new Role();
            // The direct casts throw if roleid or rolename is DBNull, while description goes
            // through ToString, so DBNull becomes an empty string.
            role.RoleId = (int)dr["roleid"];
            role.RoleName = (string)dr["rolename"];
            role.Description = dr["description"].ToString();
            return role;
        }

        /// <summary>
        /// 将一个会员加入到角色
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="roleIds"></param>
        public void AddUsersToRoles(int[] userIds, int[] roleIds) {
            using (DataProvider dboperator = new DataProvider("cms_usersinroles")) {

                // Every role id is checked before any insert, so one unknown id throws with
                // nothing written; user ids are not checked.
                foreach (int roleId in roleIds) {
                    if (!RoleExists(roleId)) {
                        throw new System.Exception("Role name not found.");
                    }
                }


                foreach (int userId in userIds) {
                    foreach (int roleId in roleIds) {
                        // Pairs already present are skipped, so repeated calls add no duplicate
                        // rows; 2 users and 3 roles give at most 6 inserts, each preceded by its
                        // own lookup.
                        if (!IsUserInRole(userId, roleId)) {
                            dboperator.Insert(userId, roleId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 该角色是否存在
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public bool RoleExists(int roleId) {
            using (DataProvider dbOpreator = new DataProvider("cms_roles")) {
                try {
                    SqlDataReader dr = dbOpreator.GetDataReader(String.Format("roleid ={0}", roleId));
                    // True when at least one row matches; the reader is closed before the result
                    // is returned.
                    bool count = dr.Read();
                    dr.Close();
                    return count;
                } catch (Exception ex) {
                    throw ex;
                }

            }
        }
        /// <summary>
        /// 该角色是否存在
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public bool RoleExists(string roleName) {
            using (DataProvider dboperator = new DataProvider("cms_roles")) {
                try {
                    // Uses the same quote doubling and null-to-empty rule as GetRole(string).
                    SqlDataReader dr = dboperator.GetDataReader(String.Format("roleName ='{0}'", (roleName ?? string.Empty).Replace("'", "''")));
                    bool count = dr.Read();
                    dr.Close();
                    return count;
                } catch (Exception ex) {
                    throw ex;
                }

            }
        }
        /// <summary>
        /// 从一个或多个角色中删除指定会员
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="roleIds"></param>
        public void RemoveUsersFromRoles(int[] userIds, int[] roleIds) {
            using (DataProvider dboperator = new DataProvider("cms_usersinroles")) {
                // A null roleIds means every membership row of each listed user is deleted, with
                // no role check.
                if (roleIds == null) {
                    foreach (int userId in userIds) {
                        dboperator.Delete("userid=" + userId);
                    }
                    return; //delete userinroles then return;
                }
                // All role ids are validated before the first delete, so an unknown id aborts the
                // whole call.
                foreach (int roleId in roleIds) {
                    if (!RoleExists(roleId)) {
                        throw new System.Exception("Role name not found.");
                    }
                }

                foreach (int userId in userIds) {
                    foreach (int roleId in roleIds) {
                        // Deletes every user/role pair without checking that the link exists.
                        dboperator.Delete(userId, roleId);
                    }
                }
            }
        }

        /// <summary>
        /// 判断某会员是否是某角色的成员
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public bool IsUserInRole(int userId, int roleId) {
            try {
                using (DataProvider dboperator = new DataProvider("cms_usersinroles")) {
                    SqlDataReader dr = dboperator.GetDataReader(String.Format("userid ={0} and Roleid ={1}", userId, roleId));
                    bool result = dr.Read();
                    dr.Close();
                    return result;
                }
            } catch {
                // Any failure, including a database error, reports the user as not in the role, so
                // AddUsersToRoles would then try to insert the pair.
                return false;
            }
        }

        /// <summary>
        /// 获取某一会员所属角色列表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<Role> GetRolesForUser(int userId) {
            using (DataProvider dboperator = new DataProvider("cms_usersinroles")) {
                List<Role> arRoles = new List<Role>();
                try {
                    // Only role ids come from the link table; each one is resolved through a
                    // separate Roles.GetRole call while this reader is still open.
                    SqlDataReader dr = dboperator.GetDataReader("userid = " + userId);
                    while (dr.Read())
                        arRoles.Add(Roles.GetRole((int)dr["roleid"]));
                    dr.Close();
                } catch (Exception ex) {
                    throw ex;
                }
                return arRoles;
            }
        }

        /// <summary>
        /// 获取某一角色下所属的会员列表
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public List<User> GetUsersInRole(int roleId) {
            using (DataProvider dboperator = new DataProvider("cms_usersinroles")) {
                List<User> ListUsers = new List<User>();
                try {
                    SqlDataReader dr = dboperator.GetDataReader("RoleId = " + roleId);
                    while (dr.Read())
                        ListUsers.Add(Users.GetUser((int)dr["userid"]));
                    dr.Close();
                } catch (Exception ex) {
                    throw ex;
                }
                return ListUsers;
            }
        }

        /// <summary>
        /// 创建一个角色
        /// </summary>
        /// <param name="roleName"></param>
        public void CreateRole(string roleName) {
            // A null roleName throws a NullReferenceException here, before any database access.
            if (roleName.IndexOf(',') >= 0)
                throw new System.Exception("Role names cannot contain commas.");
            // Uniqueness is checked by name only; the new role is stored with an empty
            // description.
            if (RoleExists(roleName))
                throw new System.Exception("Role name already exists.");
            using (DataProvider dboperator = new DataProvider("cms_roles")) {
                dboperator.Insert(roleName, "");
            }
        }


        /// <summary>
        /// 获取所有角色列表
        /// </summary>
        /// <returns></returns>
        public List<Role> GetAllRoles() {
            List<Role> roles = new List<Role>();
            try {
                using (DataProvider dboperator = new DataProvider("cms_roles")) {
                    // No filter is given, so every row of cms_roles is mapped.
                    SqlDataReader dr = dboperator.GetDataReader();
                    while (dr.Read())
                        roles.Add(FormatRole(dr));

                    dr.Close();

                }
            } catch (Exception e) {
                throw e;
            }
            return roles;
        }
        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="roleId"></param>
        public bool DeleteRole(int roleId) {

            // Both providers are created outside a using block and disposed in the finally clause,
            // so both are released even when a delete throws.
            DataProvider roleOperator = new DataProvider("cms_roles");
            DataProvider userinroleOperator = new DataProvider("cms_usersinroles");
            try {

                // Permissions are removed first, then the role row, its memberships and its
                // user-group links, each as a separate call.
                Permissions.Delete(roleId,true);
                roleOperator.Delete(roleId);
                userinroleOperator.Delete("roleId = " + roleId);
                using (MetaSqlHelper sql = new MetaSqlHelper()) {
                    sql.Execute("delete from cms_RolesInUserGroup where roleId = " + roleId);
                }
            } catch (Exception ex) {
                throw ex;
            } finally {
                roleOperator.Dispose();
                userinroleOperator.Dispose();
            }
            // Only true can be returned; any failure leaves the method as an exception instead.
            return true;
        }


    }
}
