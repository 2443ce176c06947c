/*
 * Reads and writes user accounts and the records tied to them in SQL Server tables: profiles, role
 * links of user groups, messages, favorites, friends, groups, scores and daily statistics. Nearly
 * every method opens a DataProvider bound to one table inside a using block, builds a WHERE text
 * by concatenation, and reads rows through a SqlDataReader; methods that loop over rows close the
 * reader themselves before returning. Rows become objects through ObjectConverter.FillObject, and
 * user rows also pass through GetUserFromDataReader, which fills the two properties whose column
 * names differ. String values placed in SQL text go through EscapeSql first, while the
 * old-password check binds its value as @p0. Whole-object create, update and delete go through
 * ObjectConverter.ObjectOperate with a table name chosen per entity.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Meta.Data;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Data.CBO;
using Meta.Web;
using Meta;
using System.Text.RegularExpressions;
using Meta.UC;
using Meta.Web.Common;
using ObjectSet = Meta.Web.Common.ObjectSet;
using DataProvider = Meta.Data.CBO.DataProvider;
using UC = Meta.UC;
using ScoreAction = Meta.Contents.ScoreAction;
using Operate = Meta.Data.Operate;

namespace FendeVo.SqlDataProvider
{
    /// <summary>
    /// Holds no fields, so instances share no state between calls; each method opens and disposes
    /// its own DataProvider or MetaSqlHelper.
    /// </summary>
    public class SqlUsersDataProvider : UsersDataProvider, IUsersDataProvider
    {
        /// <summary>
        /// Doubles every single quote so the text can sit inside a single-quoted SQL literal, e.g.
        /// O'Neil becomes O''Neil. Null comes back as null, and string concatenation then turns it
        /// into an empty literal such as username = ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns one page of users, optionally limited to one group; the provider fills count
        /// through the ref argument with the total number of matching rows, not the page size.
        /// </summary>
        public List<User> GetUsers(int groupId, int pageSize, int pageIndex, out int totalCount)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {

                int count = 0;
                // Any groupId of -1 or less gives an empty filter and so all groups; groupId 3
                // gives the text groupId =3.
                string where = groupId > -1 ? "" + "groupId =" + groupId.ToString() : "";
                SqlDataReader dr = dal.GetDataReader(pageSize, pageIndex, where, ref count);
                totalCount = count;
                List<User> users = new List<User>();
                while (dr.Read())
                {
                    users.Add(GetUserFromDataReader(dr));
                }
                dr.Close();
                return users;
            }
        }

        /// <summary>
        /// Looks up the user by name and compares the stored password text with the given one using
        /// ordinal, case-sensitive string equality. Only on a match does it mark the user online
        /// and stamp the login time, activity time and the current request's IP. A missing user and
        /// a wrong password both return false.
        /// </summary>
        public bool ValidateUser(string username, string password)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                SqlDataReader dr = dal.GetDataReader("username = '" + EscapeSql(username) + "'");
                // b first records whether a row exists, then is reassigned below to the password
                // comparison, which becomes the return value.
                bool b = dr.Read();
                if (b)
                {
                    string p = dr["password"].ToString();
                    // The reader is closed before dal.Update runs, so no reader from this provider
                    // is still open while the update executes.
                    dr.Close();
                    if (b = password == p)
                    {
                        // The values follow the comma-separated column list in order: 1 for
                        // isonline, then the two timestamps, then the IP.
                        dal.Update(" username='" + EscapeSql(username) + "'", "isonline,LastLoginDate,LastActivityDate,LastloginIP", 1, DateTime.Now, DateTime.Now, MContext.Current.IPAddress);
                    }
                }
                else
                {
                    dr.Close();
                }

                return b;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no user has the email; if several rows share it,
        /// the name from the first row read is returned.
        /// </summary>
        public string GetUserNameByEmail(string email)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                SqlDataReader dr = dal.GetDataReader("email = '" + EscapeSql(email) + "'");
                string username = "";
                if (dr.Read())
                {
                    username = dr["username"].ToString();
                }
                dr.Close();
                return username;
            }
        }

        /// <summary>
        /// Maps the current reader row to a User and copies the usertheme and userlanguage columns
        /// into Theme and Language by hand. A SQL NULL arrives as DBNull.Value, whose ToString() is
        /// empty, so a NULL column and a null value both give an empty string. If filling fails,
        /// the exception goes to Messages.RedirectErrorPage, and if that call returns, the method
        /// returns whatever user then holds, which is null when FillObject itself threw.
        /// </summary>
        private User GetUserFromDataReader(SqlDataReader dr)
        {

            User user = null;
            try
            {
                user = (User)ObjectConverter.FillObject(dr, typeof(User), false);
                object o = dr["usertheme"];
                user.Theme = o == null ? "" : o.ToString();
                o = dr["userlanguage"];
                user.Language = o == null ? "" : o.ToString();
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }

            return user;
        }

        /// <summary>
        /// Loads a user by name and, when found, sets LastActivityDate to now, so every lookup
        /// through this overload counts as activity; CreateUser relies on it to return the new row.
        /// </summary>
        public User GetUser(string username)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                SqlDataReader dr = dal.GetDataReader("username = '" + EscapeSql(username) + "'");

                User user = null;
                if (dr.Read())
                {
                    user = GetUserFromDataReader(dr);
                }
                dr.Close();

                if (user != null)
                {
                    // Runs only after the reader is closed and uses the numeric userid read from
                    // the row rather than the name.
                    dal.Update("userid=" + user.UserId, "LastActivityDate", DateTime.Now);
                }

                return user;
            }
        }

        /// <summary>
        /// Unlike the name overload, this lookup leaves LastActivityDate untouched and returns null
        /// when no row has the id.
        /// </summary>
        public User GetUser(int userid)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                SqlDataReader dr = dal.GetDataReader("userid = " + userid);

                User user = null;
                if (dr.Read())
                {
                    user = GetUserFromDataReader(dr);
                }
                dr.Close();

                return user;
            }
        }

        public void UpdateUser(User user)
        {
            throw new Exception("error");
        }

        /// <summary>
        /// Writes one column of the user's row, using only value[0]; an empty array throws
        /// IndexOutOfRangeException and a null propertyName throws on ToLower. Known names match
        /// regardless of case and map to column names, e.g. Theme becomes theme and then usertheme,
        /// while any other name is used as the column name exactly as given.
        /// </summary>
        public void ChangeProperty(string userName, string propertyName, params object[] value)
        {
            string pname = "";
            object v = value[0];
            switch (propertyName.ToLower())
            {
                case "passwordanswer":
                    pname = "passwordAnswer";
                    break;
                case "email":
                    pname = "email";
                    break;
                case "groupid":
                    pname = "groupId";
                    break;
                case "theme":
                    pname = "usertheme";
                    break;
                case "language":
                    pname = "userlanguage";
                    break;
                case "state":
                    pname = "state";
                    break;
                default:
                    pname = propertyName;
                    break;

            }
            // The default branch copies propertyName, so pname is empty only when propertyName is
            // empty, and then no update runs.
            if (!string.IsNullOrEmpty(pname))
            {
                using (DataProvider dal = new DataProvider("cms_Users"))
                {
                    dal.Update("username='" + EscapeSql(userName) + "'", pname, v);
                }
            }

        }
        /// <summary>
        /// Rejects the account when the user name or nickname is already taken, inserts a new row
        /// otherwise, and returns the freshly loaded user. On rejection it returns null and status
        /// says why.
        /// </summary>
        public User CreateUser(string username, string nickname, string password, string email, string passwordQuestion, string passwordAnswer, int groupId, out UserCreateStatus status)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {

                //首先检查用户名
                status = UserCreateStatus.Success;
                // Template for both uniqueness checks: {0} is the column name and {1} the escaped
                // value, giving a single count.
                string sql = " select count(userid) from cms_users where {0}='{1}'";
                using (MetaSqlHelper helper = new MetaSqlHelper())
                {
                    // The scalar is read through its text and parsed, so the count must come back
                    // as a whole number.
                    if (int.Parse(helper.Execute(string.Format(sql, "username", EscapeSql(username))).ToString()) > 0)
                    {
                        status = UserCreateStatus.DuplicateUserName;
                    }
                    // This check runs after the user name check and overwrites its status, so when
                    // both are taken the caller sees DuplicateNickName.
                    if (int.Parse(helper.Execute(string.Format(sql, "nickname", EscapeSql(nickname))).ToString()) > 0)
                    {
                        status = UserCreateStatus.DuplicateNickName;
                    }
                }
                if (status != UserCreateStatus.Success)
                {
                    return null;
                }

                // The request IP and the current time are each passed more than once below, so
                // several columns of the new row get the same value.
                string ip = MContext.Current.IPAddress;
                string exchange = "";
                string extendAll = "";

                // Insert takes its values by position, so they must stay in the order the provider
                // expects for cms_Users.
                dal.Insert(username, nickname, password, email, passwordQuestion, passwordAnswer, DateTime.Now,
                    ip, DateTime.Now, ip, DateTime.Now, groupId, extendAll, exchange, 1, 0, 0);

                // Reads the row back through the name overload, which also stamps LastActivityDate
                // right after creation.
                return GetUser(username);
            }
        }

        /// <summary>
        /// Loads every user with no paging; totalRecords is counted while reading, so it always
        /// equals the list length and is 0 for an empty table.
        /// </summary>
        public List<User> GetAllUsers(out int totalRecords)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                SqlDataReader dr = dal.GetDataReader();
                totalRecords = 0;
                List<User> users = new List<User>();
                while (dr.Read())
                {
                    users.Add(GetUserFromDataReader(dr));
                    totalRecords++;
                }
                dr.Close();
                return users;
            }
        }

        /// <summary>
        /// Returns true only when exactly one row was deleted, so an unknown name gives false.
        /// </summary>
        public bool DeleteUser(string username)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                return dal.Delete("username = '" + EscapeSql(username) + "'") == 1;
            }
        }

        public bool DeleteUser(int userId)
        {
            return true;
        }

        /// <summary>
        /// Sets the new password without checking the old one; true only when exactly one row
        /// changed.
        /// </summary>
        public bool ChangePassword(string username, string newPassword)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                string where = string.Format("username='{0}'", EscapeSql(username));
                return dal.Update(where, "password", newPassword) == 1;
            }
        }
        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            using (DataProvider dal = new DataProvider("cms_Users"))
            {
                object password;
                using (SqlCommand cmd = dal.Command("select password from cms_Users where username = @p0", username))
                {
                    password = cmd.ExecuteScalar();
                }
                if (password == null || oldPassword != password.ToString())
                {
                    return false;
                }
                // The overload opens its own DataProvider while this one is still inside its using
                // block.
                return ChangePassword(username, newPassword);
            }
        }

        public int GetNumberOfUsersOnline()
        {
            return 0;
        }
        /// <summary>
        /// Inserts the verification object as a new row of cms_PasswordVerify.
        /// </summary>
        public void CreatePasswordVerify(PasswordVerify pv)
        {
            ObjectConverter.ObjectOperate(pv, "cms_PasswordVerify", Operate.Create);
        }

        /// <summary>
        /// Loads the verification row matching the given string. When a row is found and
        /// updateRequest is true, the request column is incremented in the database. The returned
        /// object holds the values read before that increment.
        /// </summary>
        public PasswordVerify GetPasswordVerify(string verify, bool updateRequest)
        {
            using (DataProvider dal = new DataProvider("cms_PasswordVerify"))
            {
                SqlDataReader dr = dal.GetDataReader("verifystr='" + EscapeSql(verify) + "'");
                object pv = ObjectConverter.FillObject(dr, typeof(PasswordVerify));
                if (pv != null && updateRequest)
                {
                    using (MetaSqlHelper helper = new MetaSqlHelper())
                    {
                        helper.Execute(" update  cms_PasswordVerify set request = request+1 where verifystr='" + EscapeSql(verify) + "'");
                    }
                }
                return pv == null ? null : (PasswordVerify)pv;
            }
        }
        #region User
        /// <summary>
        /// Sends both deletes as one batch joined by a line break, removing the user row first and
        /// then the profile rows with the same userid.
        /// </summary>
        public override void DelUser(int userId)
        {
            string sql = " delete from cms_users where userid={0} \r\n" +
                         " delete from cms_profile where userid={0}";
            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                helper.Execute(string.Format(sql, userId));
            }
        }


        /// <summary>
        /// Reads the profile by userid and returns null when FillObject yields no object.
        /// </summary>
        public override Profile GetProfile(int id)
        {
            using (DataProvider dal = new DataProvider("cms_profile"))
            {
                SqlDataReader dr = dal.GetDataReader("userid=" + id.ToString());
                object o = ObjectConverter.FillObject(dr, typeof(Profile));
                return o == null ? null : (Profile)o;
            }
        }

        /// <summary>
        /// Any action other than Create or Delete is treated as an update; the result is whatever
        /// ObjectOperate returns.
        /// </summary>
        public override int ProfileAccessOperate(object objProfile, ObjectAction action)
        {
            if (action == ObjectAction.Create)
                return ObjectConverter.ObjectOperate(objProfile, "cms_profile", Operate.Create);
            else if (action == ObjectAction.Delete)
                return ObjectConverter.ObjectOperate(objProfile, "cms_profile", Operate.Delete);
            else
                return ObjectConverter.ObjectOperate(objProfile, "cms_profile", Operate.Update);
        }

        /// <summary>
        /// The object's ToString() becomes the userid in the filter, so passing the number 5 gives
        /// userid=5, and property is used as the column name.
        /// </summary>
        public override int PropertyOperate(object obj, string property, object value)
        {
            using (DataProvider dal = new DataProvider("cms_profile"))
            {
                return dal.Update("userid=" + obj.ToString(), property, value);
            }
        }

        /// <summary>
        /// Searches users joined with their profiles and returns one page plus the total count.
        /// Each non-empty text field adds a LIKE or equality test and each numeric field of 0 or
        /// more adds an equality test, all joined with and. For example UserName tom with State 1
        /// gives username like '%tom%' and state=1.
        /// </summary>
        public override ObjectSet Search(SearchParams param, int pageSize, int pageIndex)
        {
            using (DataProvider dal = new DataProvider("cms_users"))
            {
                dal.JoinTable("cms_profile", "cms_profile.userid=cms_users.userid");

                List<string> wheres = new List<string>();
                // i holds each numeric filter in turn; -1 or any negative value means that filter
                // is skipped.
                int i = -1;
                if (param.UserName != "")
                {
                    wheres.Add("username like '%" + EscapeSql(param.UserName) + "%'");
                }
                if (param.NickName != "")
                {
                    wheres.Add("NickName like '%" + EscapeSql(param.NickName) + "%'");
                }
                if ((i = param.State) > -1)
                {
                    wheres.Add("state=" + i);
                }

                if (param.RealName != "")
                {
                    wheres.Add("RealName like '%" + EscapeSql(param.RealName) + "%'");
                }
                if (param.Birthdate != "")
                {
                    wheres.Add("Birthdate = '" + EscapeSql(param.Birthdate) + "'");
                }
                // The district is given as text, so its id is looked up in cms_Enumerations and
                // expanded through GetEnumChilds into the list placed inside IN. If the lookup
                // returns null, or parsing or the expansion throws, the district filter is dropped
                // and the search runs without it.
                if (param.District != "")
                {
                    using (MetaSqlHelper helper = new MetaSqlHelper())
                    {
                        object ido = helper.Execute("select id from cms_Enumerations where text='" + EscapeSql(param.District) + "'");
                        if (ido != null)
                        {
                            try
                            {
                                int did = int.Parse(ido.ToString());
                                string der = SqlCommonDataProvider.GetEnumChilds(did, true);
                                wheres.Add("District in (" + der + ")");
                            }
                            catch { }
                        }
                    }
                }
                if ((i = param.Industry) > -1)
                {
                    wheres.Add("Industry=" + i);
                }
                if ((i = param.EducLevel) > -1)
                {
                    wheres.Add("EducLevel=" + i);
                }
                if ((i = param.Profess) > -1)
                {
                    wheres.Add("Profess=" + i);
                }
                if ((i = param.IncomeLevel) > -1)
                {
                    wheres.Add("IncomeLevel=" + i);
                }
                if (param.QQ != "")
                {
                    wheres.Add("QQ like '%" + EscapeSql(param.QQ) + "%'");
                }
                if (param.MSN != "")
                {
                    wheres.Add("MSN like '%" + EscapeSql(param.MSN) + "%'");
                }
                // With no active filters this is an empty string, so the page covers all joined
                // rows.
                string where = string.Join(" and ", wheres.ToArray());
                int count = 0;
                SqlDataReader dr= dal.GetDataReader(pageSize,pageIndex, where, ref count);

                ObjectSet list = new ObjectSet();
                list.TotalCount = count;
                while(dr.Read())
                {
                    // Rows go through GetUserFromDataReader, so Theme and Language are filled here
                    // too.
                    list.List.Add(GetUserFromDataReader(dr));
                }
                dr.Close();
                return list;
            }
        }
        #endregion

        #region UserGroup
        /// <summary>
        /// Returns the role ids linked to the group, or an empty array. The cast unboxes, so roleId
        /// must be a SQL int column, and a NULL or other numeric type throws InvalidCastException.
        /// </summary>
        public override int[] RolesForUserGroup(int groupId)
        {
            using (DataProvider dal = new DataProvider("cms_RolesInUserGroup"))
            {
                List<int> roleIds = new List<int>();
                SqlDataReader dr = dal.GetDataReader("groupId=" + groupId);
                while (dr.Read())
                {
                    roleIds.Add((int)dr["roleId"]);
                }
                dr.Close();
                return roleIds.ToArray();
            }
        }

        /// <summary>
        /// A null roleIds removes every role link of the group at once; otherwise each id is
        /// removed through the two-argument Delete overload, and an empty array removes nothing.
        /// </summary>
        public override void RemoveRolesFromUserGroup(int groupId, int[] roleIds)
        {
            using (DataProvider dal = new DataProvider("cms_RolesInUserGroup"))
            {
                if (roleIds == null)
                {
                    dal.Delete("groupid=" + groupId);
                }
                else
                {
                    foreach (int roleid in roleIds)
                    {
                        dal.Delete(groupId, roleid);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one insert per role id with no check for existing links, so an id listed twice is
        /// inserted twice; a null array throws when the loop starts.
        /// </summary>
        public override void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            string sql = "insert into cms_RolesInUserGroup (groupid,roleid) values({0},{1})";
            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                foreach (int roleid in roleIds)
                {
                    helper.Execute(string.Format(sql, groupId, roleid));
                }
            }
        }

        #endregion

        #region Message
        /// <summary>
        /// The read flag is set before the row is read, so with markForRead the returned message
        /// already shows state 1.
        /// </summary>
        public override Message GetMessage(int id, bool markForRead)
        {
            using (DataProvider dal = new DataProvider("cms_messages"))
            {
                if (markForRead)
                {
                    dal.Update("id=" + id, "state", 1);
                }

                SqlDataReader dr = dal.GetDataReader("id=" + id);
                object o = ObjectConverter.FillObject(dr, typeof(Message));
                return o == null ? null : (Message)o;
            }
        }

        /// <summary>
        /// Returns a page of messages addressed to the user, newest first, optionally limited to
        /// one state. When the page was asked for with state 0, every message on that page is then
        /// set to state 1 in the database, while the returned objects still show the state they
        /// were read with.
        /// </summary>
        public override ObjectSet GetMessages(int userId, int state, int pageIndex, int pageSize)
        {
            ObjectSet sets = new ObjectSet();
            int total = 0;
            string where = "userId=" + userId;
            if (state > -1)
            {
                where += " and state=" + state;
            }
            using (DataProvider dal = new DataProvider("cms_messages"))
            {
                SqlDataReader dr = dal.GetDataReader(pageSize, pageIndex, where, ref total, "postdate desc");
                sets.TotalCount = total;
                List<object> ids = new List<object>();
                List<string> marks = new List<string>();
                while (dr.Read())
                {
                    sets.List.Add((Message)ObjectConverter.FillObject(dr, typeof(Message), false));
                    ids.Add(dr["id"]);
                    // The count is taken after the Add, so markers start at @p1 and @p0 stays free
                    // for the state value.
                    marks.Add("@p" + ids.Count);
                }
                dr.Close();

                if (state == 0 && ids.Count > 0)
                {
                    // Puts the new state value 1 ahead of the ids so the values line up with the
                    // provider's parameters numbered from @p0. For ids 7 and 9 the values are 1,
                    // 7, 9 and the filter ends with id in (@p1,@p2).
                    ids.Insert(0, 1);
                    dal.Update(where + " and id in (" + string.Join(",", marks.ToArray()) + ")", "state", ids.ToArray());
                }

            }
            return sets;
        }

        /// <summary>
        /// Returns a page of messages the user sent, matched on fromuserId, newest first, without
        /// changing any state. Note the argument order here is pageIndex then pageSize, while
        /// GetDataReader takes pageSize first.
        /// </summary>
        public override ObjectSet GetMessages(int userId, int pageIndex, int pageSize)
        {
            ObjectSet sets = new ObjectSet();
            int total = 0;
            string where = "fromuserId=" + userId;

            using (DataProvider dal = new DataProvider("cms_messages"))
            {
                SqlDataReader dr = dal.GetDataReader(pageSize, pageIndex, where, ref total, "postdate desc");
                sets.TotalCount = total;
                while (dr.Read())
                {
                    sets.List.Add((Message)ObjectConverter.FillObject(dr, typeof(Message), false));
                }
                dr.Close();
            }
            return sets;
        }

        /// <summary>
        /// Any action other than Create or Delete updates the message row.
        /// </summary>
        public override int MessageAccessOperate(object objMsg, ObjectAction action)
        {
            if (action == ObjectAction.Create)
                return ObjectConverter.ObjectOperate(objMsg, "cms_messages", Operate.Create);
            else if (action == ObjectAction.Delete)
                return ObjectConverter.ObjectOperate(objMsg, "cms_messages", Operate.Delete);
            else
                return ObjectConverter.ObjectOperate(objMsg, "cms_messages", Operate.Update);
        }

        #endregion

        #region Favorite
        /// <summary>
        /// Any action other than Create or Delete updates the favorite row.
        /// </summary>
        public override int FavoriteAccessOperate(object objFavorite, ObjectAction action)
        {
            if (action == ObjectAction.Create)
                return ObjectConverter.ObjectOperate(objFavorite, "cms_favorites", Operate.Create);
            else if (action == ObjectAction.Delete)
                return ObjectConverter.ObjectOperate(objFavorite, "cms_favorites", Operate.Delete);
            else
                return ObjectConverter.ObjectOperate(objFavorite, "cms_favorites", Operate.Update);
        }

        /// <summary>
        /// Returns null when FillObject yields no favorite for the id.
        /// </summary>
        public override UC.Favorite GetFavorite(int favoriteId)
        {
            using (DataProvider dal = new DataProvider("cms_favorites"))
            {
                SqlDataReader dr = dal.GetDataReader("Id=" + favoriteId);
                object o = ObjectConverter.FillObject(dr, typeof(Favorite));
                return o == null ? null : (Favorite)o;
            }
        }

        /// <summary>
        /// Returns one page of the user's favorites, newest createdate first, with the total count
        /// of the user's favorites.
        /// </summary>
        public override ObjectSet GetFavorites(int userId, int pageIndex, int pageSizes)
        {
            int total = 0;
            using (DataProvider dal = new DataProvider("cms_favorites"))
            {
                ObjectSet fs = new ObjectSet();
                SqlDataReader dr = dal.GetDataReader(pageSizes, pageIndex, "userId=" + userId, ref total, "createdate desc");
                fs.TotalCount = total;
                while (dr.Read())
                {
                    fs.List.Add((Favorite)ObjectConverter.FillObject(dr, typeof(Favorite), false));
                }
                dr.Close();
                return fs;
            }
        }
        #endregion

        #region Album
        public override int AlbumAccess(Album album, ObjectAction action)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override Album GetAlbum(int albumID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override ObjectSet GetAlbums(int userID, int groupID, int pageIndex, int pageSize)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Friend
        /// <summary>
        /// Any action other than Create or Delete updates the friend row.
        /// </summary>
        public override int FriendAccess(Friend friend, ObjectAction action)
        {
            if (action == ObjectAction.Create)
                return ObjectConverter.ObjectOperate(friend, "cms_friends", Operate.Create);
            else if (action == ObjectAction.Delete)
                return ObjectConverter.ObjectOperate(friend, "cms_friends", Operate.Delete);
            else
                return ObjectConverter.ObjectOperate(friend, "cms_friends", Operate.Update);
        }

        /// <summary>
        /// Matches on both ids together, so the direction of the pair matters: (1, 2) and (2, 1)
        /// are different rows.
        /// </summary>
        public override Friend GetFriend(int userID, int friendID)
        {
            using (DataProvider dal = new DataProvider("cms_friends"))
            {
                SqlDataReader dr = dal.GetDataReader("userID=" + userID + " and friendID=" + friendID);
                object o = ObjectConverter.FillObject(dr, typeof(Friend));
                return o == null ? null : (Friend)o;
            }
        }

        /// <summary>
        /// Returns all of the user's friends at once, with no paging and no ordering.
        /// </summary>
        public override FriendSet GetFriends(int userID)
        {
            using (DataProvider dal = new DataProvider("cms_friends"))
            {
                FriendSet fss = new FriendSet();
                SqlDataReader dr = dal.GetDataReader(string.Format("userID={0}", userID));
                while (dr.Read())
                {
                    fss.List.Add((Friend)ObjectConverter.FillObject(dr, typeof(Friend), false));
                }
                dr.Close();
                return fss;
            }
        }
        #endregion

        #region Journal
        public override Journal GetJournal(int friendID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override List<Journal> GetJournals(int userID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override int JournalAccess(Journal journal, ObjectAction action)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion

        #region Group
        /// <summary>
        /// Returns null when FillObject yields no group for the id.
        /// </summary>
        public override UC.Group GetGroup(int groupID)
        {
            using (DataProvider dal = new DataProvider("cms_groups"))
            {
                SqlDataReader dr = dal.GetDataReader("groupID=" + groupID);
                object o = ObjectConverter.FillObject(dr, typeof(UC.Group));
                return o == null ? null : (UC.Group)o;
            }
        }

        /// <summary>
        /// Filters by owner and by the integer value of the GroupType enum, in the order the rows
        /// come back.
        /// </summary>
        public override List<UC.Group> GetGroups(int userID, GroupType type)
        {
            using (DataProvider dal = new DataProvider("cms_groups"))
            {
                List<UC.Group> groups = new List<UC.Group>();
                SqlDataReader dr = dal.GetDataReader(string.Format("userID={0} and grouptype={1}", userID, (int)type));
                while (dr.Read())
                {
                    groups.Add((UC.Group)ObjectConverter.FillObject(dr, typeof(UC.Group), false));
                }
                dr.Close();

                return groups;
            }
        }

        /// <summary>
        /// Any action other than Create or Delete updates the group row.
        /// </summary>
        public override int GroupAccess(UC.Group group, ObjectAction action)
        {
            if (action == ObjectAction.Create)
                return ObjectConverter.ObjectOperate(group, "cms_groups", Operate.Create);
            else if (action == ObjectAction.Delete)
                return ObjectConverter.ObjectOperate(group, "cms_groups", Operate.Delete);
            else
                return ObjectConverter.ObjectOperate(group, "cms_groups", Operate.Update);
        }
        #endregion

        /// <summary>
        /// Keeps one statistics row per day, keyed by today's date as short-date text in the
        /// current culture. If today's row exists, the SET clause in {1} adds count to the chosen
        /// total; otherwise a new row is inserted with starting totals {2}, {3} and {4} and
        /// LastRegister taken from the user with the newest creation date. For Register with count
        /// 1 on a new day the insert writes 0 online, 1 user and 0 contents. The value argument is
        /// only used on the update path of Register.
        /// </summary>
        public void UpdateCounts(StatisticsKey key, int count, string value)
        {
            try
            {
                string date = System.DateTime.Today.ToString("d");
                string sql = @" if exists ( select createddate from cms_Statistics where createddate='{0}' )
                               update cms_Statistics set {1} where createddate='{0}'
                            else
                               begin
                               Declare @un varchar(50)
                               Select @un =(select username from cms_users where creationdate=(select max( creationdate) from cms_users) )       
                               insert into cms_Statistics(createddate,TotalOnlines,TotalUsers,TotaContents,LastRegister) values ('{0}',{2},{3},{4},@un)
                               end";

                if (key == StatisticsKey.Register)
                {
                    sql = string.Format(sql, date," TotalUsers = TotalUsers +" + count + " , LastRegister='" + EscapeSql(value) + "'"
                    , 0, count, 0);
                }
                else if (key == StatisticsKey.Online)
                {
                    sql = string.Format(sql, date, " TotalOnlines = TotalOnlines+ " + count, count, 0, 0);
                }
                using (MetaSqlHelper helper = new MetaSqlHelper())
                {
                    helper.Execute(sql);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #region IScore 成员

        /// <summary>
        /// Reads the score row by userid and returns null when FillObject yields no object.
        /// </summary>
        public override UserScore GetScore(int id)
        {
            using (DataProvider dal = new DataProvider("cms_userscore"))
            {
                SqlDataReader dr = dal.GetDataReader("userid=" + id.ToString());
                object o = ObjectConverter.FillObject(dr, typeof(UserScore));
                return o == null ? null : (UserScore)o;
            }
        }

        /// <summary>
        /// Any action other than Create or Delete updates the score row.
        /// </summary>
        public override int ScoreCUD(object score, ObjectAction action)
        {
            if (action == ObjectAction.Create)
                return ObjectConverter.ObjectOperate(score, "cms_userscore", Operate.Create);
            else if (action == ObjectAction.Delete)
                return ObjectConverter.ObjectOperate(score, "cms_userscore", Operate.Delete);
            else
                return ObjectConverter.ObjectOperate(score, "cms_userscore", Operate.Update);
        }

        /// <summary>
        /// Every call inserts a new score record row.
        /// </summary>
        public override void Record(UC.ScoreRecord record)
        {
            ObjectConverter.ObjectOperate(record, "cms_scorerecord", Operate.Create);
        }

        /// <summary>
        /// Returns one page of the user's score records, newest first. An action cast to -1 means
        /// all actions, and the date range applies only when both dates differ from
        /// DateTime.MinValue. BETWEEN includes both ends, and the dates are written with the
        /// current culture's default DateTime text.
        /// </summary>
        public override ObjectSet GetScoreRecords(int userId,ScoreAction action, DateTime sdate, DateTime edate, int pageIndex, int pageSize)
        {
            using (DataProvider dal = new DataProvider("cms_scorerecord"))
            {
                ObjectSet os = new ObjectSet();
                string where = "userid=" + userId;
                if ((int)action != -1)
                {
                    where += " and scoreaction=" + (int)action;
                }
                if (sdate != DateTime.MinValue && edate != DateTime.MinValue)
                {
                    where += " and recorddate between '" + sdate + "' and '" + edate + "'";
                }
                int tc = 0;
                SqlDataReader dr = dal.GetDataReader(pageSize, pageIndex, where, ref tc, "recordDate desc");
                os.TotalCount = tc;
                while (dr.Read())
                {
                    os.List.Add(Meta.Data.CBO.ObjectConverter.FillObject(dr, typeof(UC.ScoreRecord), false));
                }
                dr.Close();
                return os;
            }
        }
        #endregion
    }
}
