/*
 * Implements the passport membership store (users, roles, user-role links, permissions,
 * password-recovery records and daily statistics) against an OLE DB database by building SQL text
 * and handing it to SqlHelper, SqlDatabaseHelper and ODConvert. Every table name is resolved
 * through SqlHelper.GetTableName or DataHelper.Tableprefix, so all tables share one configured
 * prefix. String values are embedded in SQL literals only after Quote doubles their single quotes;
 * numeric ids are concatenated directly. Each method opens and disposes its own helper, so no
 * state is shared between calls; ValidateUser reuses GetUser and then writes the login fields.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;

using Meta.Passport;

namespace Meta.Data
{
    public class PassportDataProvider : BasePassportDataProvider
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static string Quote(string s)
        {
            // Doubling each single quote lets the value sit inside a '...' SQL literal, e.g. it's
            // becomes it''s; null passes through as null.
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// 将多个用户添加到多个角色上
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="roleIds"></param>
        public override void AddUsersToRoles(int[] userIds, int[] roleIds)
        {
            // Inserts one link row for every user/role pair, so 2 users and 3 roles produce 6
            // Insert calls; existing pairs are not checked first.
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("usersinroles")))
                foreach (int uid in userIds)
                    foreach (int rid in roleIds)
                        h.Insert(uid, rid);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="newPassword">新密码</param>
        /// <returns></returns>
        public override bool ChangePassword(string username, string newPassword)
        {
            // Succeeds only when exactly one row was updated; an unknown user name (0 rows)
            // returns false.
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
                return h.Update(string.Format("username='{0}'", Quote(username)), "password", newPassword) == 1;
        }

        /// <summary>
        /// 修改指定用户对象属性
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">更新后的对象的属性值</param>
        public override void ChangeProperty(string userName, string propertyName, params object[] value)
        {
            // An empty dbname means the property is unknown, and then no update is issued. Only
            // value[0] is used, so an empty value array throws before any lookup.
            string dbname = "";
            object v = value[0];
            // Matching is case-insensitive, so "EMAIL" and "Email" both map to the email column.
            switch (propertyName.ToLower())
            {
                case "passwordanswer":
                    dbname = "passwordAnswer";
                    break;
                case "email":
                    dbname = "email";
                    break;
                case "groupid":
                    dbname = "groupId";
                    break;
                case "state":
                    dbname = "state";
                    break;
                default:
                    // Any other name falls back to a public instance property of User, matched
                    // ignoring case; the property's declared spelling becomes the column name.
                    PropertyInfo pi = typeof(User).GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                    dbname = pi == null ? "" : pi.Name;
                    break;
            }
            if (!string.IsNullOrEmpty(dbname))
            {
                using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
                {
                    h.Update("username='" + Quote(userName) + "'", dbname, v);
                }
            }
        }

        /// <summary>
        /// 创建找回密码的验证信息
        /// </summary>
        /// <param name="pv"></param>
        public override void CreatePasswordVerify(PasswordVerify pv)
        {
            // Inserts the verification object into the passwordverify table through
            // SqlHelper.ObjectAccess with ActionType.Add.
            SqlHelper.ObjectAccess(pv, SqlHelper.GetTableName("passwordverify"), ActionType.Add);
        }

        /// <summary>
        /// 创建新用户
        /// </summary>
        /// <param name="u"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public override User CreateUser(User u, out UserCreateStatus status)
        {
            #region 初始化状态
            // UnKnow serves as the "no problem found" marker; any other value at the check below
            // aborts creation.
            status = UserCreateStatus.UnKnow;
            #endregion

            #region(验证用户名可用性)
            // {0} is the column, {1} the quoted value, {2} the table; the same template serves
            // both the user name and the nickname checks.
            string sql = " select count(userid) from {2} where {0}='{1}'";
            using (SqlDatabaseHelper h = new SqlDatabaseHelper())
            {
                //验证用户名可用性
                int isExiste = int.Parse(h.Execute(string.Format(sql, "username", Quote(u.UserName), SqlHelper.GetTableName("users"))).ToString());
                if (isExiste > 0)
                    status = UserCreateStatus.DuplicateUserName;
                //验证昵称可用性
                isExiste = int.Parse(h.Execute(string.Format(sql, "nickname", Quote(u.NickName), SqlHelper.GetTableName("users"))).ToString());
                // This check runs even after a duplicate user name, so when both collide the
                // status ends as DuplicateNickName.
                if (isExiste > 0)
                    status = UserCreateStatus.DuplicateNickName;
            }
            if (status != UserCreateStatus.UnKnow)
                return null;
            #endregion
            // The id returned by DataInsert is written back into the passed object, which is then
            // returned.
            u.UserId = SqlHelper.DataInsert(u, SqlHelper.GetTableName("users"));
            return u;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userId"></param>
        public override void DeleteUser(int userId)
        {
            string sql = " delete from {1} where userid={0}";
            using (SqlDatabaseHelper h = new SqlDatabaseHelper())
            {
                // The same template removes the user row and then the user's role links; no
                // transaction groups the two statements.
                h.Execute(string.Format(sql, userId, SqlHelper.GetTableName("users")));
                h.Execute(string.Format(sql, userId, SqlHelper.GetTableName("usersinroles")));
            }
        }

        /// <summary>
        /// 查找找回密码的验证数据
        /// </summary>
        /// <param name="verify"></param>
        /// <param name="updateRequest"></param>
        /// <returns></returns>
        public override PasswordVerify GetPasswordVerify(string verify, bool updateRequest)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("passwordverify")))
            {
                object o = null;
                // Only one record is materialised from the reader, and the reader is disposed
                // before the counter update below runs.
                using (OleDbDataReader reader = h.GetDataReader("verifystr='" + Quote(verify) + "'"))
                {
                    o = ODConvert.FillObject(reader, typeof(PasswordVerify), true);
                }
                if (o != null)
                {
                    // The request counter is incremented only when a matching record exists and
                    // the caller asked for it.
                    if (updateRequest)
                    {
                        using (SqlDatabaseHelper s = new SqlDatabaseHelper())
                            s.Execute(" update  " + SqlHelper.GetTableName("passwordverify") + " set request = request+1 where verifystr='" + Quote(verify) + "'");
                    }
                }
                return o == null ? null : (PasswordVerify)o;
            }
        }

        /// <summary>
        /// 获取权限表的信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override List<Permission> GetPermissions(int id)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("permissions")))
            {
                List<Permission> list = new List<Permission>();
                // Collects every permission row whose id equals the argument; an unmatched id
                // yields an empty list, not null.
                using (OleDbDataReader reader = h.GetDataReader(" id = " + id))
                    ODConvert.FillCollection(reader, typeof(Permission), list);
                return list;
            }
        }

        /// <summary>
        /// 获取全部角色
        /// </summary>
        /// <returns></returns>
        public override List<Role> GetRoles()
        {
            List<Role> list = new List<Role>();
            try
            {
                // Reads every row of the roles table with no filter and maps each to a Role.
                using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("roles")))
                using (OleDbDataReader reader = h.GetDataReader())
                    ODConvert.FillCollection(reader, typeof(Role), list);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }


        /// <summary>
        /// 获取用户的角色表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public override List<Role> GetRolesForUser(int userId)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("usersinroles")))
            {
                List<Role> list = new List<Role>();
                try
                {
                    using (OleDbDataReader reader = h.GetDataReader("userid = " + userId))
                    {
                        while (reader.Read())
                        {
                            // The roleid column must hold a 32-bit integer for this cast; each id
                            // is resolved to a Role object through Roles.GetRole, one call per
                            // link row.
                            list.Add(Roles.GetRole((Int32)reader["roleid"]));
                        }
                        reader.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return list;
            }
        }

        /// <summary>
        /// 从数据库获取指定的用户数据
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="userName">用户名</param>
        /// <returns></returns>
        public override User GetUser(int userId, string userName)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                // A positive userId wins; with 0 or less the lookup falls back to the quoted user
                // name, which ValidateUser relies on.
                string where = userId > 0 ? "userid=" + userId : "username='" + Quote(userName) + "'";
                OleDbDataReader reader = h.GetDataReader(where);
                return ODConvert.FillObject(reader, typeof(User), true) as User;
            }
        }

        /// <summary>
        /// 通过邮件地址查找用户
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public override User GetUserByEmail(string email)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                // Looks up by exact email match and maps the first row to a User, or returns null
                // when none matches.
                OleDbDataReader reader = h.GetDataReader(" email='" + Quote(email) + "'");
                return ODConvert.FillObject(reader, typeof(User), true) as User;
            }
        }

        /// <summary>
        /// 从数据库获取用户列表
        /// </summary>
        /// <param name="groupId">用户组编号：-1检索全部分组</param>
        /// <param name="state">用户状态</param>
        /// <param name="username">用户名</param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public override ObjectSet GetUsers(int groupId, int state, string username, int pageSize, int pageIndex)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                #region(初始化Sql语句)
                List<string> q = new List<string>();
                // Passing -1 (or less) for groupId or state leaves that filter out entirely.
                if (groupId > -1)
                    q.Add("groupid=" + groupId);
                if (state > -1)
                    q.Add("state=" + state);
                SqlQuery query = new SqlQuery();

                if (!string.IsNullOrEmpty(username))
                {
                    // Both placeholders get the same "%text%" pattern, added in the order they
                    // appear, so the text matches anywhere in either the user name or the
                    // nickname.
                    q.Add("(username like @username or nickName like @nickname)");
                    query.SqlParams.Add(new OleDbParameter("@username", "%" + username + "%"));
                    query.SqlParams.Add(new OleDbParameter("@nickname", "%" + username + "%"));
                }
                // Filters are ANDed; e.g. groupId=2, state=-1, username "ab" gives "groupid=2 and
                // (username like @username or nickName like @nickname)". With no filters the
                // string is empty.
                query.SqlString = string.Join(" and ", q.ToArray());
                #endregion
                ObjectSet set = new ObjectSet();
                int recordCount = 0;
                // recordCount is the total across all pages, stored separately from the one page
                // of users filled into set.List.
                using (OleDbDataReader reader = h.GetDataReader(pageSize, pageIndex, query, out recordCount, "userid"))
                {
                    set.TotalCount = recordCount;
                    ODConvert.FillCollection(reader, typeof(User), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// 将多个用户从一个或多个角色上移除
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="roleIds"></param>
        public override void RemoveUsersFromRoles(int[] userIds, int[] roleIds)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("usersinroles")))
            {
                // A null roleIds removes every role link of each listed user rather than specific
                // pairs.
                if (roleIds == null)
                {
                    foreach (int uid in userIds)
                        h.Delete("userid=" + uid);
                    return;
                }
                foreach (int uid in userIds)
                    foreach (int rid in roleIds)
                        h.Delete(uid, rid);
            }
        }

        /// <summary>
        /// 角色访问
        /// </summary>
        /// <param name="role"></param>
        /// <param name="atype"></param>
        public override void RoleAction(Role role, ActionType atype)
        {
            // Insert and update use the prefix plus "roles" directly; any ActionType other than
            // Add or Update is treated as a delete.
            string tname = DataHelper.Tableprefix + "roles";
            if (atype == ActionType.Add)
                SqlHelper.DataInsert(role, tname);
            else if (atype == ActionType.Update)
            {
                SqlHelper.DataUpdate(role, tname);
            }
            else
            {
                using (SqlDatabaseHelper h = new SqlDatabaseHelper())
                {
                    // Deleting a role also clears its user links, its permissions and its
                    // user-group links, in four separate statements.
                    h.Execute(string.Format("delete from {1} where roleid={0}", role.RoleId, SqlHelper.GetTableName("roles")));
                    h.Execute(string.Format("delete from {1} where roleid={0}", role.RoleId, SqlHelper.GetTableName("usersInRoles")));
                    h.Execute(string.Format("delete from {1} where roleid={0}", role.RoleId, SqlHelper.GetTableName("permissions")));
                    h.Execute(string.Format("delete from {1} where roleid={0}", role.RoleId, SqlHelper.GetTableName("rolesInUserGroup")));
                }
            }
        }

        /// <summary>
        /// 更新角色权限
        /// </summary>
        /// <param name="p"></param>
        public override void UpdatePermission(Permission p)
        {
            using (SqlDatabaseHelper h = new SqlDatabaseHelper())
            {
                // A non-empty AllowString is an upsert keyed on (id, roleid); an empty or null one
                // removes the permission row instead.
                if (!string.IsNullOrEmpty(p.AllowString))
                {
                    // The count result is unboxed straight to int, so the scalar must come back as
                    // a boxed Int32.
                    if ((int)h.Execute(string.Format("select count(*) from {0}permissions where id={1} and roleid={2}", DataHelper.Tableprefix, p.Id, p.RoleId)) > 0)
                        h.Execute(string.Format("update {0}permissions set allowstring='{3}' where id={1} and roleid={2}", DataHelper.Tableprefix, p.Id, p.RoleId, Quote(p.AllowString)));
                    else
                        h.Execute(string.Format("insert into {0}permissions(id,roleid,allowstring) values({1},{2},'{3}')", DataHelper.Tableprefix, p.Id, p.RoleId, Quote(p.AllowString)));
                }
                else
                    h.Execute(string.Format("delete * from {0}permissions where id={1} and roleid={2}", DataHelper.Tableprefix, p.Id, p.RoleId));
            }
        }

        /// <summary>
        /// 更新网站统计信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        /// <param name="value"></param>
        public override void UpdateCounts(StatisticsKey key, int count, string value)
        {
            try
            {
                // Statistics keep one row per day keyed by today's short date string, whose format
                // follows the current culture.
                string day = DateTime.Today.ToString("d");
                string tname = DataHelper.Tableprefix;
                string pstr = "select count(*) from " + tname + "Statistics where createddate='" + day + "'";
                string psql = "  update " + tname + "Statistics set {0} where createddate='" + day + "'";
                // Finds the name of the most recently created user; it is only used when the day's
                // row is first created.
                string userstr = "select username from " + tname + "users where creationdate=(select max(creationdate) from " + tname + "users)";
                string str = "insert into  " + tname + @"Statistics(createddate,TotalOnlines,TotalUsers,TotaContents,LastRegister) values ('{0}',{2},{3},{4},'{1}')";
                using (SqlDatabaseHelper s = new SqlDatabaseHelper())
                {
                    bool b = (int)s.Execute(pstr) > 0;
                    if (!b)
                    {
                        string userName = s.Execute(userstr).ToString();
                        // For a new row the count goes into the column matching the key and the
                        // other totals start at 0, e.g. TotalOnlines with count 5 inserts (day,
                        // name, 5, 0, 0).
                        if (key == StatisticsKey.TotalUsers)
                            str = string.Format(str, day, Quote(userName), 0, count, 0);
                        else if (key == StatisticsKey.TotalOnlines)
                            str = string.Format(str, day, Quote(userName), count, 0, 0);
                        s.Execute(str);
                    }
                    else
                    {
                        // On an existing row the count is added, e.g. TotalUsers with count 1 runs
                        // TotalUsers = TotalUsers +1 and stores value as LastRegister.
                        if (key == StatisticsKey.TotalUsers)
                            psql = string.Format(psql, " TotalUsers = TotalUsers +" + count.ToString() + " , LastRegister='" + Quote(value) + "'");
                        else if (key == StatisticsKey.TotalOnlines)
                            psql = string.Format(psql, " TotalOnlines = TotalOnlines+ " + count.ToString());
                        s.Execute(psql);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 验证用户输入的用户名和密码
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <returns></returns>
        public override bool ValidateUser(string username, string password)
        {
            // userId 0 forces GetUser to search by user name.
            User u = GetUser(0, username);
            if (u == null)
                return false;
            // The stored password is compared as a plain string; no transformation is applied
            // here.
            if (u.Password == password)
            {
                using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
                {
                    // On success the last login time and client IP are written in one update for
                    // that user name.
                    h.Update(" username='" + Quote(username) + "'", "LastLoginDate,LastloginIP", DateTime.Now, MContext.GetUserIP());
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取角色下的用户
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public override ObjectSet GetUsersInRole(int roleId, int pageSize, int pageIndex)
        {
            using (SqlHelper h = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                // The join keeps only users linked to roleId; the condition spells out the
                // prefixed table names because both tables have a userid column.
                h.JoinTable(SqlHelper.GetTableName("usersinroles"),
                    string.Format("{0}usersinroles.userid = {0}users.userid and roleid={1}", DataHelper.Tableprefix, roleId));
                ObjectSet set = new ObjectSet();
                int recordCount = 0;
                // An empty SqlQuery adds no extra filter, so paging runs over the joined result
                // alone; the total goes into TotalCount.
                using (OleDbDataReader reader = h.GetDataReader(pageSize, pageIndex, new SqlQuery(), out recordCount, "userid"))
                {
                    set.TotalCount = recordCount;
                    ODConvert.FillCollection(reader, typeof(User), set.List);
                }
                return set;
            }
        }
    }
}
