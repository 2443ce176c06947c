/*
 * Stores users, roles, permissions, password-verification records, daily statistics and prepaid
 * balances in SQL Server by overriding BasePassportDataProvider. Most methods open a SqlHelper
 * bound to one table from SqlHelper.GetTableName, build a WHERE clause by concatenating values
 * passed through Query.CleanSqlString, and map readers to objects with ODConvert; others run raw
 * batches through SqlDatabaseHelper or DataHelper. Passwords are kept as the MD5 output of
 * Meta.StringHelper, so CreateUser, ChangePassword and ValidateUser must hash the same way.
 * Balance reads the newest UserCapital row, and Prepaid and Spending each append a row carrying
 * the running balance, so that history is read in id order.
 */
namespace Meta.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text.RegularExpressions;
 using Meta.Passport;

 public class PassportDataProvider : BasePassportDataProvider
    {
        /// <summary>
        /// Inserts one usersinroles row per user-role pair, so 2 users and 3 roles give 6 inserts;
        /// an empty array on either side inserts nothing, and existing pairs are not checked before
        /// inserting.
        /// </summary>
        public override void AddUsersToRoles(int[] userIds, int[] roleIds)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("usersinroles")))
            {
                foreach (int userId in userIds)
                {
                    foreach (int roleId in roleIds)
                    {
                        sh.Insert(userId, roleId);
                    }
                }
            }
        }

        public override bool ChangePassword(string username, string newPassword)
        {
            // The plain password is replaced by its MD5 form before storage, matching the
            // comparison in ValidateUser.
            newPassword = Meta.StringHelper.MD5(newPassword);
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                var sql = string.Format("username='{0}'", Query.CleanSqlString(username));
                // Success means exactly one row changed; an unknown username changes 0 rows and
                // returns false.
                return sh.Update(sql, "password", newPassword) == 1;
            }

        }

        /// <summary>
        /// Only value[0] is written, so an empty value array throws on that access. Known property
        /// names are mapped to their column spelling, and any other name is used as the column name
        /// unchanged.
        /// </summary>
        public override void ChangeProperty(string userName, string propertyName, params object[] value)
        {
            string input = "";
            object val = value[0];
            switch (propertyName.ToLower())
            {
                case "passwordanswer":
                    input = "passwordAnswer";
                    break;
                case "email":
                    input = "email";
                    break;
                case "groupid":
                    input = "groupId";
                    break;
                case "state":
                    input = "state";
                    break;
            }
            // Because unmatched names fall back to propertyName, input stays empty only when
            // propertyName itself is an empty string.
            if (string.IsNullOrEmpty(input)) input = propertyName;
            if (!string.IsNullOrEmpty(input))
            {
                using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
                {
                    sh.Update("username='" + Query.CleanSqlString(userName) + "'", input, val);
                }
            }
        }

        /// <summary>
        /// Writes the verification record as a new passwordverify row through
        /// SqlHelper.ObjectAccess.
        /// </summary>
        public override void CreatePasswordVerify(PasswordVerify pv)
        {
            SqlHelper.ObjectAccess(pv, SqlHelper.GetTableName("passwordverify"), ActionType.Insert);
        }

        /// <summary>
        /// Returns null with a non-Success status when the user name, nick name or email is already
        /// used; the three checks run in order and each match overwrites status, so a user clashing
        /// on both name and email reports DuplicateEmail.
        /// </summary>
        public override User CreateUser(User u, out UserCreateStatus status)
        {
            status = UserCreateStatus.Success;
            // u.Password is hashed in place, so the caller's object holds the MD5 form even when
            // creation fails.
            u.Password = Meta.StringHelper.MD5(u.Password);

            // Placeholders are column, cleaned value and table name; the count comes back as a
            // scalar that is parsed with int.Parse.
            string sql = " select count(userid) from {2} where {0}='{1}'";
            using (SqlDatabaseHelper sdh = new SqlDatabaseHelper())
            {
                if (int.Parse(sdh.Execute(string.Format(sql, "username", Query.CleanSqlString(u.UserName), SqlHelper.GetTableName("users"))).ToString()) > 0)
                {
                    status = UserCreateStatus.DuplicateUserName;
                }
                if (int.Parse(sdh.Execute(string.Format(sql, "nickname", Query.CleanSqlString(u.NickName), SqlHelper.GetTableName("users"))).ToString()) > 0)
                {
                    status = UserCreateStatus.DuplicataNickName;
                }
                if (int.Parse(sdh.Execute(string.Format(sql, "email", Query.CleanSqlString(u.Email), SqlHelper.GetTableName("users"))).ToString()) > 0)
                {
                    status = UserCreateStatus.DuplicateEmail;
                }
            }
            if (status != UserCreateStatus.Success)
                return null;
            // The id returned by DataInsert is copied onto the same object, which is then
            // returned.
            u.UserId = SqlHelper.DataInsert(u, SqlHelper.GetTableName("users"));
            return u;
        }

        public override void DeleteUser(int userId)
        {
            // One batch removes the user row and every role membership for that id; both deletes
            // run even if no such user exists.
            string sql = " delete from {1} where userid={0}\r\n                          delete from {2} where userid={0}";
            using (SqlDatabaseHelper sdh = new SqlDatabaseHelper())
            {
                sdh.Execute(string.Format(sql, userId, SqlHelper.GetTableName("users"), SqlHelper.GetTableName("usersinroles")));
            }
        }

        /// <summary>
        /// Looks up a verification row by verifystr and, when found and updateRequest is true,
        /// increments its request counter in a second statement; the object is read before the
        /// increment, so its request value excludes this call.
        /// </summary>
        public override PasswordVerify GetPasswordVerify(string verify, bool updateRequest)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("passwordverify")))
            {
                object pv = null;
                using (SqlDataReader sdr = sh.GetDataReader("verifystr='" + Query.CleanSqlString(verify) + "'"))
                {
                    pv = ODConvert.FillObject(sdr, typeof(PasswordVerify), true);
                }
                if (pv != null)
                {
                    if (updateRequest)
                    {
                        using (SqlDatabaseHelper sd = new SqlDatabaseHelper())
                        {
                            sd.Execute(" update  " + SqlHelper.GetTableName("passwordverify") + " set request = request+1 where verifystr='" + Query.CleanSqlString(verify) + "'");
                        }
                    }
                }
                // A missing row leaves pv null, so null is returned and request is never
                // incremented.
                return pv == null ? null : (PasswordVerify)pv;
            }
        }

        /// <summary>
        /// Returns every permissions row whose id column equals id, or an empty list when none
        /// match.
        /// </summary>
        public override List<Permission> GetPermissions(int id)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("permissions")))
            {
                List<Permission> ps = new List<Permission>();
                using (SqlDataReader sdr = sh.GetDataReader(" id = " + id))
                {
                    ODConvert.FillCollection(sdr, typeof(Permission), ps);
                }
                return ps;
            }
        }

        /// <summary>
        /// Loads every row of the roles table; the catch only rethrows, so any failure still
        /// reaches the caller.
        /// </summary>
        public override List<Role> GetRoles()
        {
            List<Role> ks = new List<Role>();
            try
            {
                using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("roles")))
                {
                    using (SqlDataReader sdr = sh.GetDataReader())
                    {
                        ODConvert.FillCollection(sdr, typeof(Role), ks);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ks;
        }

        /// <summary>
        /// Reads only roleid from usersinroles and resolves each through
        /// Meta.Passport.Roles.GetRole, so each entry is whatever that lookup returns for the id;
        /// the cast needs roleid to be an int column.
        /// </summary>
        public override List<Role> GetRolesForUser(int userId)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("usersinroles")))
            {
                List<Role> ks = new List<Role>();
                try
                {
                    using (SqlDataReader sdr = sh.GetDataReader("userid = " + userId))
                    {
                        while (sdr.Read())
                        {
                            ks.Add(Meta.Passport.Roles.GetRole((int)sdr["roleid"]));
                        }
                        sdr.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return ks;
            }
        }

        /// <summary>
        /// A positive userId takes precedence; otherwise the cleaned userName is matched, so
        /// GetUser(0, name) finds by name. Any failure is wrapped in MException with the original
        /// as inner exception.
        /// </summary>
        public override User GetUser(int userId, string userName)
        {
            userName = Query.CleanSqlString(userName);
            try
            {
                using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
                {
                    string key = userId > 0 ? "userid=" + userId : "username='" + userName + "'";
                    var sdr = sh.GetDataReader(key);
                    // A null result from FillObject becomes a null User, which ValidateUser treats
                    // as an unknown login.
                    return ODConvert.FillObject(sdr, typeof(User), true) as User;
                }
            }
            catch (Exception ex)
            {
                throw new MException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Matches the email column exactly after cleaning; ValidateUser calls this when the login
        /// looks like an email address.
        /// </summary>
        public override User GetUserByEmail(string email)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                SqlDataReader sdr = sh.GetDataReader(" email='" + Query.CleanSqlString(email) + "'");
                return ODConvert.FillObject(sdr, typeof(User), true) as User;
            }
        }

        /// <summary>
        /// Builds an AND-joined filter from optional arguments: -1 for groupId or state and a null
        /// or empty username each drop that condition, so GetUsers(-1, -1, null, 20, 1) pages over
        /// all users. groupId 2 with username "ab" yields "groupid=2 and (username like '%ab%' or
        /// nickName like '%ab%')".
        /// </summary>
        public override ObjectSet GetUsers(int groupId, int state, string username, int pageSize, int pageIndex)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                List<string> ss = new List<string>();
                if (groupId > -1)
                {
                    ss.Add("groupid=" + groupId);
                }
                if (state > -1)
                {
                    ss.Add("state=" + state);
                }
                var q = new SqlQuery();
                if (!string.IsNullOrEmpty(username))
                {
                    ss.Add(string.Format("(username like '%{0}%' or nickName like '%{0}%')", Query.CleanSqlString(username)));
                }
                q.SqlString = string.Join(" and ", ss.ToArray());
                var os = new ObjectSet();
                int total = 0;
                // GetDataReader returns one page and sets total to the full match count, which
                // goes into TotalCount alongside that page's users.
                using (SqlDataReader sdr = sh.GetDataReader(pageSize, pageIndex, q, out total, "userid"))
                {
                    os.TotalCount = total;
                    ODConvert.FillCollection(sdr, typeof(User), os.List);
                }
                return os;
            }
        }

        /// <summary>
        /// A null roleIds removes every role membership of each listed user; otherwise each
        /// user-role pair is deleted individually, so 2 users and 2 roles give 4 deletes.
        /// </summary>
        public override void RemoveUsersFromRoles(int[] userIds, int[] roleIds)
        {
            using (SqlHelper usirs = new SqlHelper(SqlHelper.GetTableName("usersinroles")))
            {
                if (roleIds == null)
                {
                    foreach (int userId in userIds)
                    {
                        usirs.Delete("userid=" + userId);
                    }
                }
                else
                {
                    foreach (int userId in userIds)
                    {
                        foreach (int roleId in roleIds)
                        {
                            usirs.Delete(userId, roleId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Insert and Update map the Role object onto the roles table; any other action type
        /// deletes the role together with its rows in usersInRoles, permissions and
        /// rolesInUserGroup in one batch.
        /// </summary>
        public override void RoleAction(Role role, ActionType atype)
        {
            string tn = DataHelper.Tableprefix + "roles";
            if (atype == ActionType.Insert)
            {
                SqlHelper.DataInsert(role, tn);
            }
            else if (atype == ActionType.Update)
            {
                SqlHelper.DataUpdate(role, tn);
            }
            else
            {
                string sql = "delete from {1} where roleid={0} \r\n                              delete from {2} where roleid={0}\r\n                              delete from {3} where roleid={0}\r\n                              delete from {4} where roleid={0}";
                using (SqlDatabaseHelper sdh = new SqlDatabaseHelper())
                {
                    sdh.Execute(string.Format(sql, role.RoleId, SqlHelper.GetTableName("roles"),
                        SqlHelper.GetTableName("usersInRoles"), SqlHelper.GetTableName("permissions"),
                        SqlHelper.GetTableName("rolesInUserGroup")));
                }
            }
        }

        /// <summary>
        /// A non-empty AllowString upserts the row for this id and role, while an empty or null one
        /// deletes it, so clearing AllowString removes the permission entirely.
        /// </summary>
        public override void UpdatePermission(Permission p)
        {

            using (SqlDatabaseHelper sdh = new SqlDatabaseHelper())
            {
                if (!string.IsNullOrEmpty(p.AllowString))
                {
                    string sql = @" if exists ( select * from {0}permissions where id={1} and roleid={2})
                            update {0}permissions set allowstring='{3}' where id={1} and roleid={2} else 
                            insert into {0}permissions(id,roleid,allowstring) values({1},{2},'{3}')";
                    // Single quotes in AllowString are doubled so the value stays inside its
                    // quoted literal.
                    sdh.Execute(string.Format(sql, DataHelper.Tableprefix, p.Id, p.RoleId, p.AllowString.Replace("'", "''")));
                }
                else
                {
                    sdh.Execute(string.Format("delete from {0}permissions where id={1} and roleid={2}", DataHelper.Tableprefix, p.Id, p.RoleId));
                }
            }

        }

        /// <summary>
        /// Adds count to today's Statistics row, creating the row when missing; any failure is
        /// caught and ignored, so statistics never interrupt the caller.
        /// </summary>
        public override void UpdateCounts(StatisticsKey key, int count, string value)
        {
            try
            {
                // The current culture's short date string is the row key, so all calls on one day
                // accumulate into one row.
                string date = DateTime.Today.ToString("d");
                // When today's row is missing it is inserted with count in the matching column,
                // zero in the others, and LastRegister set to the name of the most recently
                // created user.
                string sql = @"if exists (select createddate from {5}Statistics where createddate='{0}' )
                               update {5}Statistics set {1} where createddate='{0}'
                            else
                               begin
                               Declare @un varchar(50)
                               select @un =(select username from {5}users where creationdate=(select max(creationdate) from {5}users) )       
                               insert into {5}Statistics(createddate,TotalOnlines,TotalUsers,TotaContents,LastRegister) values ('{0}',{2},{3},{4},@un)
                               end";

                // For TotalUser, count is added to TotalUsers and value becomes LastRegister on an
                // existing row; Onlines adds count to TotalOnlines instead.
                if (key == StatisticsKey.TotalUser)
                {
                    sql = string.Format(sql, date, " TotalUsers = TotalUsers +" + count + " , LastRegister='" + Query.CleanSqlString(value) + "'", 0, count, 0, DataHelper.Tableprefix);
                }
                else if (key == StatisticsKey.Onlines)
                {
                    sql = string.Format(sql, date, " TotalOnlines = TotalOnlines+ " + count, count, 0, 0, DataHelper.Tableprefix);
                }
                // For any other key the template is sent unformatted; a failing statement is
                // caught below and ignored.
                using (SqlDatabaseHelper sdh = new SqlDatabaseHelper())
                {
                    sdh.Execute(sql);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the user name whose userid matches a row in the given table where field equals
        /// userinfo; table and field are bracket-quoted by SqlCommandBuilder.QuoteIdentifier, the
        /// value is cleaned, and the scalar result is converted to a string.
        /// </summary>
        public override string GetUserNameByJoinTable(string userinfo, string table, string field)
        {
            string sql = "select a.username from {0}users as a join {1} as b on(a.userid=b.userid) where b.{2}='{3}'";
            using (SqlCommandBuilder builder = new SqlCommandBuilder())
            {
                sql = string.Format(sql, DataHelper.Tableprefix,
                    builder.QuoteIdentifier(DataHelper.Tableprefix + table),
                    builder.QuoteIdentifier(field),
                    Query.CleanSqlString(userinfo));
            }
            return Meta.StringHelper.ToString(DataHelper.ExecuteSql(sql));
        }

        /// <summary>
        /// Logins matching the email-like pattern are looked up by email, all others by user name;
        /// a hit whose stored hash equals the MD5 of password records the login time and client IP
        /// and returns true.
        /// </summary>
        public override bool ValidateUser(string username, string password)
        {
            Regex reg = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");

            User user = reg.IsMatch(username) ? GetUserByEmail(username) : GetUser(0, username);

            if (user == null)
                return false;
            password = Meta.StringHelper.MD5(password);
            if (user.Password == password)
            {
                using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
                {
                    // The update keys on the stored user name, so a login made with an email
                    // address still updates the right row.
                    sh.Update(" username='" + Query.CleanSqlString(user.UserName) + "'", "LastLoginDate,LastloginIP", DateTime.Now, Meta.MContext.GetUserIP());
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins usersinroles on userid and the given roleId, so only members of that role are
        /// paged; the empty SqlQuery adds no further filter.
        /// </summary>
        public override ObjectSet GetUsersInRole(int roleId, int pageSize, int pageIndex)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("users")))
            {
                sh.JoinTable(SqlHelper.GetTableName("usersinroles"), string.Format("{0}usersinroles.userid = {0}users.userid and roleid={1}", DataHelper.Tableprefix, roleId));
                ObjectSet os = new ObjectSet();
                int total = 0;
                using (SqlDataReader sdr = sh.GetDataReader(pageSize, pageIndex, new SqlQuery(), out total, "userid"))
                {
                    os.TotalCount = total;
                    ODConvert.FillCollection(sdr, typeof(User), os.List);
                }
                return os;
            }
        }

        /// <summary>
        /// Appends a credit row with BusinesType 0 whose Balance is the latest balance plus money;
        /// balance 50 and money 20 store Amount 20 and Balance 70.
        /// </summary>
        public override void Prepaid(int userId, decimal money, int appId, string des)
        {
            decimal banlance = Balance(userId);
            UserCapital uc = new UserCapital();
            uc.UserId = userId;
            uc.Amount = money;
            uc.Description = des;
            uc.Balance = banlance + money;
            uc.BsTime = DateTime.Now;
            uc.BusinesType = 0;
            uc.AppId = appId;
            SqlHelper.ObjectAccess(uc, SqlHelper.GetTableName("UserCapital"), ActionType.Insert);
        }

        /// <summary>
        /// Returns false without writing when the balance is below money; otherwise appends a
        /// BusinesType 1 row with Balance reduced by money, so 50 spending 20 stores 30, and
        /// spending exactly 50 is allowed and leaves 0.
        /// </summary>
        public override bool Spending(int userId, decimal money, int appId, string des)
        {
            decimal banlance = Balance(userId);
            if (banlance < money) return false;
            UserCapital uc = new UserCapital();
            uc.UserId = userId;
            uc.Amount = money;
            uc.Description = des;
            uc.Balance = banlance - money;
            uc.BsTime = DateTime.Now;
            uc.BusinesType = 1;
            uc.AppId = appId;
            SqlHelper.ObjectAccess(uc, SqlHelper.GetTableName("UserCapital"), ActionType.Insert);
            return true;
        }

        /// <summary>
        /// The balance is the Balance column of the user's highest-id UserCapital row, or 0 when
        /// the user has no rows.
        /// </summary>
        public override decimal Balance(int userId)
        {
            decimal banlance = 0;
            string sql = "select top 1 balance from {0} where userid={1} order by id desc";
            using (SqlDataReader sdr = DataHelper.ExecuteReader(string.Format(sql, SqlHelper.GetTableName("UserCapital"), userId)) as SqlDataReader)
            {
                if (sdr.Read())
                {
                    // The cast requires the column to come back as a decimal.
                    banlance = (decimal)sdr[0];
                }
            }
            return banlance;
        }

        /// <summary>
        /// Lists a user's capital rows newest first; the time filter applies only when both start
        /// and end are set, so DateTime.MinValue in either returns the full history.
        /// </summary>
        public override List<UserCapital> CapitalDetail(int userId, DateTime start, DateTime end)
        {
            using (SqlHelper sh = new SqlHelper(SqlHelper.GetTableName("UserCapital")))
            {
                List<string> ss = new List<string>();
                ss.Add("userId=" + userId);
                if (start != DateTime.MinValue && end != DateTime.MinValue)
                    ss.Add(" bstime between '" + start + "' and '" + end + "'");
                List<UserCapital> lst = new List<UserCapital>();
                using (SqlDataReader sdr = sh.GetDataReader(string.Join(" and ", ss.ToArray()), "id desc"))
                {
                    ODConvert.FillCollection(sdr, typeof(UserCapital), lst);
                }
                return lst;
            }
        }
    }
}
