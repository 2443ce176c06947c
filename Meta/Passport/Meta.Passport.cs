/*
 * Provides the membership layer of a web application: user and role records, forms-authentication
 * cookies, role-based permission checks, a shared in-memory list of visitors online, and a simple
 * money account per user. Static classes (Users, Roles, Permissions, Authentication,
 * UsersTracking) sit in front of one abstract data provider, whose single instance is looked up by
 * name through DataHelper. Most reads are cached in MCache under keys that start with MCACHE_, and
 * writes drop those keys. The current user is taken first from an agent user in session, then from
 * the forms ticket cookie, and otherwise falls back to the anonymous record.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Text.RegularExpressions;

using Meta;
using Meta.Data;

namespace Meta.Passport
{
    #region TrackingHandler
    /// <summary>
    /// This class drives users online tracking,There are no checks for
    /// Authentication or exceeding memory on anonymous users
    /// use 'url' for url, 'tit','ref' for title and urlRef
    /// </summary>
    public class TrackingHandler : IHttpHandler
    {
        /// <summary>
        /// Returning true lets ASP.NET reuse one handler instance for many requests; ProcessRequest
        /// keeps nothing in instance fields, so no state carries over between calls.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // The response is cleared and nothing is written afterwards, so every call answers
            // with an empty body whatever happens in the try block.
            context.Response.Clear();
            try
            {
                // The Request indexer searches the query string, form, cookies and server
                // variables in turn; a missing key yields null, which is passed on unchanged.
                string title = context.Request["tit"];
                string urlref = context.Request["ref"];
                string url = context.Request["url"]; 
                // The url value becomes the visitor's Action. Tracking returns null when there is
                // no HttpContext or the lookup fails; that result is ignored, and any exception
                // ends in the empty catch, so the request always completes.
                UsersTracking.Tracking(url, title, urlref);
            }
            catch
            {

            }
        }
    }
    #endregion
}
namespace Meta.Passport
{
    #region User
    /// <summary>
    /// Plain data record for a member; being Serializable lets a whole User be kept in session, as
    /// Authentication.AgenLogin does.
    /// </summary>
    [Serializable]
    public class User : BaseObject
    {
        public User() { }
        /// <summary>
        /// Builds a record from the four identity fields only; Users.GetUser uses it for the fixed
        /// anonymous record with id 1 and an empty email.
        /// </summary>
        public User(int id, string name, string nick, string em)
        {
            userId = id;
            userName = name;
            nickName = nick;
            email = em;
        }
        /// <summary>
        /// No member of the class ever changes this field, so it holds the time the object was
        /// constructed, not the time of any login or activity.
        /// </summary>
        private DateTime lastActivitionTime = DateTime.Now;
        public DateTime LastActivitionTime
        {
            get { return lastActivitionTime; }
        }

        #region Properties
        /// <summary>
        /// Password
        /// </summary>
        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// CreationIP
        /// </summary>
        public virtual string CreationIP
        {
            get { return creationIP; }
            set { creationIP = value; }
        }

        /// <summary>
        /// LastloginIP
        /// </summary>
        public virtual string LastloginIP
        {
            get { return lastloginIP; }
            set { lastloginIP = value; }
        }

        /// <summary>
        /// PasswordQuestion
        /// </summary>
        public virtual string PasswordQuestion
        {
            get { return passwordQuestion; }
            set { passwordQuestion = value; }
        }

        /// <summary>
        /// PasswordAnswer
        /// </summary>
        public virtual string PasswordAnswer
        {
            get { return passwordAnswer; }
            set { passwordAnswer = value; }
        }

        /// <summary>
        /// State
        /// </summary>
        public virtual int State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// UserType
        /// </summary>
        public virtual int UserType
        {
            get { return userType; }
            set { userType = value; }
        }

        /// <summary>
        /// GroupId
        /// </summary>
        public virtual int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>
        /// LastLoginDate
        /// </summary>
        public virtual DateTime LastLoginDate
        {
            get { return lastLoginDate; }
            set { lastLoginDate = value; }
        }

        /// <summary>
        /// CreationDate
        /// </summary>
        public virtual DateTime CreationDate
        {
            get { return creationDate; }
            set { creationDate = value; }
        }

        /// <summary>
        /// Email
        /// </summary>
        public virtual string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// 界面语言 (旧版编辑器读取): 当前线程的界面区域
        /// </summary>
        public virtual string Language
        {
            // When no language was assigned, the getter falls back to the current thread's UI
            // culture name, for example "zh-CN". This is read on every get, so an unset value
            // follows whichever request thread reads it.
            get { return language ?? System.Threading.Thread.CurrentThread.CurrentUICulture.Name; }
            set { language = value; }
        }
        private string language;

        /// <summary>
        /// 界面主题 (旧版会员表的 usertheme)
        /// </summary>
        public virtual string Theme { get; set; }

        /// <summary>
        /// UserId
        /// </summary>
        public virtual int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// UserName
        /// </summary>
        public virtual string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// NickName
        /// </summary>
        public virtual string NickName
        {
            get { return nickName; }
            set { nickName = value; }
        }

        /// <summary>
        /// 是否未登录的匿名用户(Anonymous user,aka visit)
        /// </summary>
        public bool IsAnonymousUser
        {
            // True for a null or empty user name or a name exactly equal to Users.AnonymousUser.
            // The comparison is case-sensitive, so "anonymous" counts as a real name.
            // Authentication.IsAuthenticated is simply the negation of this.
            get
            {
                return string.IsNullOrEmpty(userName)
                    || UserName == Users.AnonymousUser;
            }
        }
        #endregion

        /// <summary>
        /// Backing fields start at their defaults (0, null, DateTime.MinValue) when the
        /// parameterless constructor is used, as in AuthTicket and the placeholder user returned by
        /// Users.GetUser.
        /// </summary>
        private int userId;
        private string userName;
        private string nickName;
        private string email;
        private int state;
        private DateTime creationDate;
        private DateTime lastLoginDate;
        private string creationIP;
        private string lastloginIP;
        private string passwordQuestion;
        private string passwordAnswer;
        private int groupId;
        private int userType;

        private string password;
    }
    #endregion
}
namespace Meta.Passport
{
    /// <summary>
    /// Static front for role data: reads are cached for ten minutes, and writes go to the provider
    /// and then drop cached role data.
    /// </summary>
    public class Roles
    {
        #region Query
        public static List<Role> GetRoles()
        {
            // The whole role list lives under this one key; every role write below calls
            // RemoveByPattern with it so the next read reloads from the provider.
            string cacheName = "MCACHE_ROLES";
            List<Role> roles = MCache.Get(cacheName) as List<Role>;
            // A null from the cache means the entry was never stored or has expired, so the list
            // is reloaded and cached again for ten minutes.
            if (roles == null)
            {
                roles = BasePassportDataProvider.Instance.GetRoles();
                MCache.Insert(cacheName, roles, MCache.Minute * 10);
            }
            return roles;
        }

        /// <summary>
        /// Linear scan of the cached list; returns the first role with a matching id, or null when
        /// none matches.
        /// </summary>
        public static Role GetRole(int roleId)
        {
            List<Role> roles = GetRoles();
            foreach (Role r in roles)
                if (r.RoleId == roleId)
                    return r;
            return null;
        }
        #endregion

        #region Action
        /// <summary>
        /// The provider write runs first and the cache is cleared only afterwards; if the provider
        /// throws, the cached list is left as it was.
        /// </summary>
        static void Action(Role role, ActionType at)
        {
            BasePassportDataProvider.Instance.RoleAction(role, at);
            MCache.RemoveByPattern("MCACHE_ROLES");
        }

        public static void CreateRole(Role role)
        {
            Action(role, ActionType.Create);
        }

        public static void UpdateRole(Role role)
        {
            Action(role, ActionType.Update);
        }

        public static void DeleteRole(Role role)
        {
            Action(role, ActionType.Delete);
        }

        /// <summary>
        /// Role membership changes clear the cached role list and then pass both id arrays straight
        /// to the provider, which decides how the pairs are applied.
        /// </summary>
        public static void AddUsersToRoles(int[] userIds, int[] roleIds)
        {
            MCache.RemoveByPattern("MCACHE_ROLES");
            BasePassportDataProvider.Instance.AddUsersToRoles(userIds, roleIds);
        }

        /// <summary>
        /// Uses Authentication.User, so for a request without a ticket this looks up roles for the
        /// anonymous user's id.
        /// </summary>
        public static List<Role> GetRolesForUser()
        {
            return GetRolesForUser(Authentication.User.UserId);
        }

        public static List<Role> GetRolesForUser(int userId)
        {
            // One cache entry per user, for example user 42 gives "MCACHE_ROLESFORUSER:42", kept
            // for ten minutes.
            string cacheName = "MCACHE_ROLESFORUSER:" + userId.ToString();
            List<Role> roles = MCache.Get(cacheName) as List<Role>;
            if (roles == null)
            {
                try
                {
                    roles = BasePassportDataProvider.Instance.GetRolesForUser(userId);
                    MCache.Insert(cacheName, roles, MCache.Minute * 10);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return roles;
        }

        /// <summary>
        /// 根据角色Id得到相应的用户列表
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public static ObjectSet GetUsersInRole(int roleId, int pageSize, int pageIndex)
        {
            // Each page is cached on its own: roleId 5, pageSize 20, pageIndex 2 gives the key
            // "MCACHE_ROLE-USERS:5-20-2", kept for ten minutes.
            string cacheName = string.Format("MCACHE_ROLE-USERS:{0}-{1}-{2}", roleId, pageSize, pageIndex);

            ObjectSet objSet = MCache.Get(cacheName) as ObjectSet;
            if (objSet == null)
            {
                try
                {
                    objSet = BasePassportDataProvider.Instance.GetUsersInRole(roleId, pageSize, pageIndex);
                    MCache.Insert(cacheName, objSet, MCache.Minute * 10);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return objSet;
        }

        public static void RemoveUsersFromRoles(int[] userIds, int[] roleIds)
        {
            MCache.RemoveByPattern("MCACHE_ROLES");
            BasePassportDataProvider.Instance.RemoveUsersFromRoles(userIds, roleIds);
        }
        #endregion
    }
}
namespace Meta.Passport
{
    #region UsersTracking&UserOnline
    /// <summary>
    /// One visitor's entry in the online list. It is created from the current request's agent data
    /// and then refreshed by each tracking call.
    /// </summary>
    public class UserOnline
    {
        /// <summary>
        /// These three values are stored already HTML-encoded, so they can be written into a page
        /// as they are.
        /// </summary>
        private string _action;
        private string _title;
        private string _urlref;

        /// <summary>
        /// The visitor id is the value of the tracking cookie and is also this entry's key in the
        /// shared online Hashtable.
        /// </summary>
        private string id;
        private string userName;
        private bool registed;
        private DateTime time;
        private string ip;
        private string os;
        private bool tracking;

        /// <summary>
        /// Only GetOnlineUser creates entries. IP with its looked-up location, and OS with browser,
        /// are each encoded separately and joined by a literal &lt;br/&gt; tag so each pair shows
        /// on two lines.
        /// </summary>
        internal UserOnline(string id)
        {
            this.id = id;
            ip = HttpUtility.HtmlEncode(MContext.GetUserAgent.IP) + "<br/>" + HttpUtility.HtmlEncode(IPScaner.GetIPLocation(MContext.GetUserAgent.IP).ToString());
            os = HttpUtility.HtmlEncode(MContext.GetUserAgent.OS) + "<br/>" + HttpUtility.HtmlEncode(MContext.GetUserAgent.Browser);

            // Time starts at creation; UsersOnline prunes an entry once this time is older than
            // the forms timeout.
            time = DateTime.Now;
        }

        /// <summary>
        /// Action and title are replaced on every call, but the referrer is only set while the
        /// stored one is still empty, so the first referrer seen for this entry is the one kept.
        /// The time is refreshed, which keeps the entry from being pruned.
        /// </summary>
        internal void SetAction(string action, string title, string urlref)
        {
            _action = HttpUtility.HtmlEncode(action);
            _title = HttpUtility.HtmlEncode(title);
            if (string.IsNullOrEmpty(_urlref))
            {
                _urlref = HttpUtility.HtmlEncode(urlref);
            }

            time = DateTime.Now;
            // Marks that at least one page has reported through SetAction; entries that only came
            // from GetOnlineUser keep false.
            tracking = true;
        }

        public bool Tracking { get { return tracking; } }
        public string ID { get { return id; } }
        public DateTime Time { get { return time; } }
        public string IP { get { return ip; } }
        public string OS { get { return os; } }

        public string UserName
        {
            get { return userName; }
            // GetOnlineUser rewrites the name and Registed flag on every request, so a visitor who
            // signs in keeps the same entry but with the new name.
            internal set { userName = value; }
        }

        public bool Registed
        {
            get { return registed; }
            internal set { registed = value; }
        }

        public string Action
        {
            get { return _action; }
            internal set { _action = value; }
        }

        public string Title
        {
            get { return _title; }
            internal set { _title = value; }
        }

        public string UrlRef
        {
            get { return _urlref; }
            internal set { _urlref = value; }
        }
    }

    /// <summary>
    /// Keeps the online list as one Hashtable held in MCache and shared by all requests; entries
    /// are added by Tracking and removed by time-based pruning.
    /// </summary>
    public class UsersTracking
    {
        /// <summary>
        /// Name of the cookie that carries the visitor id across requests.
        /// </summary>
        static string onlineCacheKey = "META_ANONYMOUSUSER";
        /// <summary>
        /// Static, so shared by the whole application domain. It starts at type initialization, so
        /// the first prune happens at least five minutes after that.
        /// </summary>
        static DateTime clearTime = DateTime.Now;

        public static Hashtable UsersOnline()
        {
            try
            {
                string cacheName = "MCACHE_ONLINEUSERLIST";

                // When no table is cached yet, an empty one is created and stored; all callers
                // then share this single instance and change it in place, which is why writers
                // lock its SyncRoot.
                Hashtable users = MCache.Get(cacheName) as Hashtable;
                if (users == null)
                {
                    users = new Hashtable();
                    MCache.Max(cacheName, users);
                }

                #region Clean
                // Pruning runs at most once per five minutes, on whichever call arrives first
                // after the interval has passed.
                if (clearTime.AddMinutes(5.0D) < DateTime.Now)
                {
                    // Enumeration runs over a shallow clone so entries can be removed from the
                    // live table without breaking the enumerator. Example: with a 20-minute forms
                    // timeout, an entry last touched at 10:00 is removed by the first prune after
                    // 10:20.
                    Hashtable ht = users.Clone() as Hashtable;
                    foreach (object k in ht.Keys)
                    {
                        UserOnline ol = ht[k] as UserOnline;
                        if (ol.Time.AddMinutes(OnlineCachExpiration) < System.DateTime.Now)
                        {
                            lock (users.SyncRoot)
                            {
                                users.Remove(k);
                            }
                        }
                    }
                    ht = null;
                    clearTime = DateTime.Now;
                }
                #endregion
                return users;
            }
            catch
            {
                // On any failure a new, unshared empty table is returned, so callers see nobody
                // online and anything they write to it is not kept.
                return new Hashtable();
            }
        }

        /// <summary>
        /// Resolves or creates the current visitor, records the page on it, and stores it under its
        /// id, replacing any earlier entry for the same id. Returns null when there is no
        /// HttpContext or the lookup failed.
        /// </summary>
        public static UserOnline Tracking(string url, string title, string urlfef)
        {
            UserOnline user = GetOnlineUser;
            if (user == null)
                return null;

            user.SetAction(url, title, urlfef);

            Hashtable users = UsersOnline();
            lock (users.SyncRoot)
            {
                users[user.ID] = user;
            }
            return user;
        }

        /// <summary>
        /// Returns the cookie value when present; otherwise a new GUID is generated on every call,
        /// so two calls on a request without the cookie give two different ids. Returns an empty
        /// string outside a request.
        /// </summary>
        public static string UserOnlineId()
        {
            HttpContext Context = HttpContext.Current;
            if (Context == null)
                return "";

            HttpCookie co = Context.Request.Cookies[onlineCacheKey];
            if (co == null || co.Value == null)
                return Guid.NewGuid().ToString();
            return co.Value;
        }

        /// <summary>
        /// For current UserOnline user
        /// </summary>
        internal static UserOnline GetOnlineUser
        {
            get
            {
                try
                {
                    HttpContext Context = HttpContext.Current;
                    if (Context == null)
                        return null;
                    bool isAuthenticated = Context.Request.IsAuthenticated;
                    // Authenticated requests use the identity name; others get the localized
                    // "Anonymous" resource text, which is the name that anonymous entries then
                    // carry.
                    string username = isAuthenticated ? Context.User.Identity.Name : ResourceLoader.GetString("Anonymous");
                    string id = UserOnlineId();

                    // exists records whether the request already had the tracking cookie; when it
                    // did, the id is taken from the cookie.
                    bool exists = true;
                    HttpCookie co = Context.Request.Cookies[onlineCacheKey];
                    if (co == null || co.Value == null)
                    {
                        co = new HttpCookie(onlineCacheKey);
                        exists = false;
                    }
                    else
                    {
                        id = co.Value;
                    }

                    // The cookie is appended to the response on every request with a one-year
                    // expiry, so the expiry keeps moving forward while the visitor returns.
                    co.Value = id;
                    co.Expires = DateTime.Now.AddYears(1);
                    Context.Response.AppendCookie(co);

                    UserOnline user = null;
                    // Only an id that came from a cookie can already be in the table; a freshly
                    // generated one is never looked up.
                    if (exists)
                    {
                        user = UsersOnline()[id] as UserOnline;
                    }
                    // A new entry, including one for a returning visitor whose entry was pruned,
                    // adds one to the Online statistic unless the agent is a spider. The entry is
                    // only put into the table by Tracking.
                    if (user == null)
                    {
                        user = new UserOnline(id);
                        if (!MContext.GetUserAgent.Spider)
                        {
                            Users.UpdateCounts(StatisticsKey.Online, 1, username);
                        }
                    }

                    user.UserName = username;
                    user.Registed = isAuthenticated;
                    return user;
                }
                catch(Exception ex)
                {
                    // Errors are logged and null is returned, which Tracking passes on to its
                    // caller.
                    Diagnostics.Log.WriteErrorX(ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Entry lifetime in minutes equals the forms authentication timeout, for example 30 for a
        /// 30-minute timeout.
        /// </summary>
        public static double OnlineCachExpiration
        {
            get { return Authentication.FormsTimeout.TotalMinutes; }
        }
    }
    #endregion
}
namespace Meta.Passport
{
    /// <summary>
    /// Static front for user records: creation, cached lookup by id or name, paged lists,
    /// statistics counters and the money account calls, all backed by the data provider.
    /// </summary>
    public class Users
    {
        /// <summary>
        /// Fixed name of the anonymous record; User.IsAnonymousUser compares names against it.
        /// </summary>
        public static readonly string AnonymousUser = "Anonymous";

        /// <summary>
        /// "Anonymous" is neither empty nor email-shaped, so this goes through the cached lookup by
        /// name; if the provider has no such user, the placeholder with GroupId 3 comes back
        /// instead.
        /// </summary>
        public static User GetAnonymousUser()
        {
            return GetUser(AnonymousUser);
        }

        #region Create&Action
        /// <summary>
        /// Fills a new User from the arguments, stamps the caller's IP and the current time, and
        /// lets the provider store it and set status. The Register counter is bumped only on
        /// Success, while the list caches are cleared in every case. UserType stays 0 in this
        /// overload.
        /// </summary>
        public static User CreateUser(string username,
            string nickname,
            string password,
            string email,
            string passwordQuestion,
            string passwordAnswer,
            int groupid,
            int state,
            out UserCreateStatus status)
        {
            User user = new User();
            user.UserName = username;
            user.Password = password;
            user.NickName = nickname;
            user.Email = email;
            user.PasswordAnswer = passwordAnswer;
            user.PasswordQuestion = passwordQuestion;
            user.GroupId = groupid;
            user.State = state;
            user.CreationIP = MContext.GetUserIP();
            user.CreationDate = DateTime.Now;

            user = BasePassportDataProvider.Instance.CreateUser(user, out status);

            if (status == UserCreateStatus.Success)
            {
                UpdateCounts(StatisticsKey.Register, 1, user.UserName);
            }
            MCache.RemoveByPattern("MCACHE_USERS");
            return user;
        }

        /// <summary>
        /// Same steps as the overload above, with the extra usertype argument also copied onto the
        /// record before it is stored.
        /// </summary>
        public static User CreateUser(string username,
            string nickname,
            string password,
            string email,
            string passwordQuestion,
            string passwordAnswer,
            int groupid,
            int usertype,
            int state,
            out UserCreateStatus status)
        {
            User user = new User();
            user.UserName = username;
            user.Password = password;
            user.NickName = nickname;
            user.Email = email;
            user.PasswordAnswer = passwordAnswer;
            user.PasswordQuestion = passwordQuestion;
            user.GroupId = groupid;
            user.State = state;
            user.CreationIP = MContext.GetUserIP();
            user.CreationDate = DateTime.Now;
            user.UserType = usertype;

            user = BasePassportDataProvider.Instance.CreateUser(user, out status);

            if (status == UserCreateStatus.Success)
            {
                UpdateCounts(StatisticsKey.Register, 1, user.UserName);
            }
            MCache.RemoveByPattern("MCACHE_USERS");
            return user;
        }

        /// <summary>
        /// List caches are cleared before the provider delete runs.
        /// </summary>
        public static void DeleteUser(int userId)
        {
            MCache.RemoveByPattern("MCACHE_USERS");
            BasePassportDataProvider.Instance.DeleteUser(userId);
        }
        #endregion

        #region Query

        /// <summary>
        /// 旧版调用: 用户列表与总数 (groupId 为 -1 时为全部用户)
        /// </summary>
        public static List<User> GetUsers(int groupId, int pageSize, int pageIndex, ref int totalRecords)
        {
            // Adapter for older callers: returns the page as List<User> with the total through
            // ref. Each element is cast to User, so a list holding anything else would throw
            // InvalidCastException.
            ObjectSet set = GetUsers(groupId, pageSize, pageIndex);
            totalRecords = set.TotalCount;
            return set.List.ConvertAll(delegate(object o) { return (User)o; });
        }

        public static List<User> GetAllUsers(ref int totalRecords)
        {
            // Group -1 with page size int.MaxValue and page 1 asks for every user in one page.
            return GetUsers(-1, int.MaxValue, 1, ref totalRecords);
        }

        public static ObjectSet GetUsers(int groupId, int pageSize, int pageIndex)
        {
            // Passes state -1 and a null user name to the full overload.
            return GetUsers(groupId, -1, null, pageSize, pageIndex);
        }

        public static ObjectSet GetUsers(int groupId, int state, int pageSize, int pageIndex)
        {
            return GetUsers(groupId, state, null, pageSize, pageIndex);
        }

        /// <summary>
        /// state：状态(1:正常。2：审核状态。4：注销，8：禁言)
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="state"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public static ObjectSet GetUsers(int groupId, int state, string username, int pageSize, int pageIndex)
        {
            // The key includes all five arguments, and a null name formats as empty: GetUsers(2,
            // 1, null, 20, 1) gives "MCACHE_USERS-2-1--20-1". Insert is called without a lifetime,
            // so MCache's default applies; create, delete and property changes drop these keys.
            string cceheKey = "MCACHE_USERS-{0}-{1}-{2}-{3}-{4}";
            string cacheName = string.Format(cceheKey, groupId, state, username, pageSize, pageIndex);

            ObjectSet set = MCache.Get(cacheName) as ObjectSet;
            if (set == null)
            {
                set = BasePassportDataProvider.Instance.GetUsers(groupId, state, username, pageSize, pageIndex);
                MCache.Insert(cacheName, set);
            }
            return set;
        }

        /// <summary>
        /// Caches are dropped before the write. The provider finds the user by UserName, so the
        /// passed user must carry its name; the value is wrapped in a one-element array to match
        /// the params signature.
        /// </summary>
        public static void ChangeProperty(User user, string propertyName, object value)
        {
            MCache.RemoveByPattern("MCACHE_USERS");
            RemovUserCache(user);
            BasePassportDataProvider.Instance.ChangeProperty(user.UserName, propertyName, new object[] { value });
        }

        public static User GetUser(int userId)
        {
            // Looks up by id with an empty name; a negative id therefore returns null from the
            // private overload.
            return GetUser(userId, "");
        }

        public static User GetUserByEmail(string email)
        {
            // Email lookups go straight to the provider and are never cached.
            return BasePassportDataProvider.Instance.GetUserByEmail(email);
        }

        public static User GetUser(string userName)
        {
            // An empty name returns a fresh anonymous record with id 1 without touching the cache
            // or the provider.
            if (string.IsNullOrEmpty(userName))
            {
               return new User(1, AnonymousUser, AnonymousUser, "");
            }

            Regex reg = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            if (reg.IsMatch(userName))
            {
                return GetUserByEmail(userName);
            }
            return GetUser(-1, userName);
        }

        /// <summary>
        /// The key uses the id when it is above -1, otherwise the name: id 7 gives
        /// "MCACHE_USERS-7", name "bob" gives "MCACHE_USERS-bob". A cache hit skips the provider; a
        /// miss queries it. Only the key form used for the lookup is filled.
        /// </summary>
        static User GetUser(int userid, string username)
        {
            User u = null;
            // With neither an id nor a name this returns null; it is the only path here that does.
            if (userid < 0 && string.IsNullOrEmpty(username))
            {
                return u;
            }

            Hashtable items = UserCache();
            string key = string.Format("MCACHE_USERS-{0}", userid>-1? userid.ToString() : username);
            u = items[key] as User;
            if (u == null)
            {
                u = BasePassportDataProvider.Instance.GetUser(userid, username);
            }
            // When the provider finds nobody, a placeholder named Anonymous with GroupId 3 and
            // UserId 0 is returned and not cached, so later misses ask the provider again.
            if (u == null)
            {
                u = new User();
                u.GroupId = 3;
                u.UserName = AnonymousUser;
                return u;
            }
            items[key] = u;

            return u;
        }

        /// <summary>
        /// One shared Hashtable holds all per-user entries for three minutes; when it expires, a
        /// new empty table starts and every cached user is reloaded on demand.
        /// </summary>
        private static Hashtable UserCache()
        {
            Hashtable items = MCache.Get("MCACHE_USERSCACHE") as Hashtable;
            if (items == null)
            {
                items = new Hashtable();
                MCache.Insert("MCACHE_USERSCACHE", items, MCache.Minute * 3);
            }
            return items;
        }

        /// <summary>
        /// Sets both key forms to null rather than removing them, which GetUser treats as a miss.
        /// Example: UserId 7 named "bob" clears "MCACHE_USERS-7" and "MCACHE_USERS-bob".
        /// </summary>
        public static void RemovUserCache(User user)
        {
            Hashtable items = UserCache();
            items["MCACHE_USERS-" + user.UserId] = null;
            items["MCACHE_USERS-" + user.UserName] = null;
        }
        #endregion

        #region others
        public static bool ValidateUser(string username, string password)
        {
            return BasePassportDataProvider.Instance.ValidateUser(username, password);
        }

        public static string GetUserNameByJoinTable(string userinfo, string table, string field)
        {
            return BasePassportDataProvider.Instance.GetUserNameByJoinTable(userinfo, table, field);
        }

        /// <summary>
        /// 注册用户数(Register)
        /// 在线人数(Online)
        /// 发帖数(Topic)
        /// 帖子被回复数(Reply)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        public static void UpdateCounts(StatisticsKey key, int count, string value)
        {
            BasePassportDataProvider.Instance.UpdateCounts(key, count, value);
        }

        /// <summary>
        /// 当前授权用户
        /// </summary>
        public static User CurrentUser
        {
            // Same object as Authentication.User: the agent user, the ticket user, or the
            // anonymous record.
            get { return Authentication.User; }
        }

        public static void ChangePassword(string userName, string password)
        {
            BasePassportDataProvider.Instance.ChangePassword(userName, password);
        }

        /// <summary>
        /// Scans every online entry while holding the table's lock, so Tracking's writes wait until
        /// the scan ends. Names are compared exactly, and anonymous entries carry the localized
        /// text rather than AnonymousUser.
        /// </summary>
        public static bool IsOnline(string userName)
        {
            Hashtable users = UsersTracking.UsersOnline();
            lock (users.SyncRoot)
            {
                foreach (UserOnline ul in users.Values)
                {
                    if (ul.UserName == userName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion


        #region 基本资金账户操作

        /// <summary>
        /// 充值金额
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="money"></param>
        /// <param name="appId"></param>
        public static void Prepaid(int userId, decimal money, int appId,string des)
        {
            // The account calls in this region pass straight through to the provider with no
            // caching, so each one reads or changes the stored state directly.
            BasePassportDataProvider.Instance.Prepaid(userId, money, appId,des);
        }

        /// <summary>
        /// 有偿使用
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="money"></param>
        /// <param name="appId"></param>
        /// <returns>如果指定用户余额不足以支付money则返回false</returns>
        public static bool Spending(int userId, decimal money, int appId,string des)
        {
            return BasePassportDataProvider.Instance.Spending(userId, money, appId,des);
        }

        /// <summary>
        /// 余额
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static decimal Balance(int userId)
        {
            return BasePassportDataProvider.Instance.Balance(userId);
        }

        /// <summary>
        /// 消费详情
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static List<UserCapital> CapitalDetail(int userId, DateTime start, DateTime end)
        {
            return BasePassportDataProvider.Instance.CapitalDetail(userId, start, end);
        }

        #endregion
    }
}
namespace Meta.Passport
{
    /// <summary>
    /// Resolves the current user and manages the forms ticket cookie and the session keys for admin
    /// and agent logins.
    /// </summary>
    public static class Authentication
    {
        public static bool IsAuthenticated
        {
            // True when the resolved user's name is neither empty nor Anonymous; a user placed in
            // session by AgenLogin counts as signed in.
            get { return !User.IsAnonymousUser; }
        }

        /// <summary>
        /// 获取AdminUser
        /// </summary>
        ///<remarks>If not in role return -1</remarks>
        public static int AdminId
        {
            get
            {
                if (IsAdmin)
                {
                    // Reads the admin id back from session, with -1 when the value cannot be read
                    // as an int.
                    return TypeParse.ToInt(HttpContext.Current.Session[AdminUserKey], -1);
                }
                return -1;
            }
        }
        /// <summary>
        /// Session keys: the agent key holds a whole User object, and the admin key holds an int
        /// id.
        /// </summary>
        public static string AgentUserKey = "_agentuser";
        public static string AdminUserKey = "_adminuser";
        /// <summary>
        /// Holds the forms timeout once it has been read; zero ticks means it has not been read
        /// yet.
        /// </summary>
        private static TimeSpan timeout;

        public static void AdminLogin(int adminId)
        {
            // Requires session state on the current request; HttpContext.Current.Session being
            // null would throw here.
            HttpContext.Current.Session[AdminUserKey] = adminId;
        }

        public static void AdminLogout()
        {
            HttpContext.Current.Session[AdminUserKey] = null;
        }

        public static bool IsAdmin
        {
            get
            {
                // A null session or a missing key gives false, and a stored -1 also counts as not
                // admin, so AdminLogin(-1) behaves like a logout.
                object o = HttpContext.Current.Session == null ? null : HttpContext.Current.Session[AdminUserKey];
                return o != null && TypeParse.ToInt(o) != -1;
            }
        }

        /// <summary>
        /// Puts the given user into session; from then on Authentication.User returns it ahead of
        /// the forms ticket until AgenLogout or SignOut runs. Requires session state.
        /// </summary>
        public static void AgenLogin(User user)
        {
            HttpContext.Current.Session[AgentUserKey] = user;
        }

        public static void AgenLogout()
        {
            HttpContext.Current.Session[AgentUserKey] = null;
        }

        public static bool IsAgen
        {
            get { return HttpContext.Current.Session[AgentUserKey] != null; }
        }

        /// <summary>
        /// Rebuilds a User from the forms cookie alone, with no provider call. Only name, group,
        /// id, nickname, email and type are restored, so other fields keep defaults. Without the
        /// cookie the anonymous user is returned.
        /// </summary>
        public static User AuthTicket
        {
            get
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
                if (cookie == null)
                {
                    return Users.GetAnonymousUser();
                }

                // FormsAuthentication.Decrypt reads the ticket that SetAuthCookie encrypted.
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
                User user = new User();
                user.UserName = ticket.Name;
                // UserData is a query-string style string written by SetAuthCookie; the keys read
                // here must match the ones added there.
                UrlParams p = new UrlParams(ticket.UserData);
                user.GroupId = TypeParse.ToInt(p["groupid"]);
                user.UserId = TypeParse.ToInt(p["userid"]);
                user.NickName = p["nickname"];
                user.Email = p["email"];
                user.UserType = TypeParse.ToInt(p["usertype"]);

                return user;
            }
        }

        public static User User
        {
            get
            {
                // An agent user in session takes priority; with no session or no agent user, the
                // ticket cookie decides.
                User u = HttpContext.Current.Session == null ? null : HttpContext.Current.Session[AgentUserKey] as User;
                if (u != null)
                    return u;
                return AuthTicket;
            }
        }

        public static void SignOut()
        {
            // Clears the agent user and then the forms cookie; the admin session key is left as it
            // is. Requires session state.
            AgenLogout();
            FormsAuthentication.SignOut();
        }

        public static TimeSpan FormsTimeout
        {
            get
            {
                // Reads the forms timeout from the root web configuration only once per
                // application domain, for example the default 30 minutes. Because zero marks the
                // not-read state, a configured timeout of zero would be re-read on every call.
                if (timeout.Ticks == 0)
                {
                    System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
                    AuthenticationSection authSection = (AuthenticationSection)config.GetSection("system.web/authentication");
                    timeout = authSection.Forms.Timeout;
                }
                return timeout;
            }
        }

        public static void SetAuthCookie(User u)
        {
            // Ticket lifetime equals the forms timeout, for example 30 minutes gives 1800 seconds.
            SetAuthCookie(u, (int)FormsTimeout.TotalSeconds);
        }

        public static void SetAuthCookie(User u, int seconds)
        {
            // A positive seconds value gives a persistent ticket of that length. Zero or less
            // falls back to the forms timeout with persistent false, yet the cookie below still
            // gets an Expires date. Example: SetAuthCookie(u, 0) with a 30-minute timeout makes a
            // non-persistent ticket expiring in 1800 seconds.
            bool i = seconds > 0;
            if (!i)
            {
                seconds = (int)FormsTimeout.TotalSeconds;
            }

            // These keys are read back by AuthTicket; changing a name here requires the same
            // change there.
            UrlParams param = new UrlParams();
            param.Add("groupid", u.GroupId.ToString());
            param.Add("nickname", u.NickName);
            param.Add("userid", u.UserId.ToString());
            param.Add("email", u.Email);
            param.Add("usertype", u.UserType.ToString());

            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(
                1,                                  // version
                u.UserName,                         // user's name
                System.DateTime.Now,                // issue time
                System.DateTime.Now.AddSeconds(seconds),  // expiration
                i,                          // persistent cookie
                param.QueryString,                  // user data
                FormsAuthentication.FormsCookiePath);   // path

            string hashTicket = FormsAuthentication.Encrypt(ticket);
            HttpCookie cookie = new HttpCookie(FormsAuthentication.FormsCookieName, hashTicket);
            cookie.Expires = DateTime.Now.AddSeconds(seconds);
            // HttpOnly keeps page script from reading the cookie, and Secure follows the
            // RequireSSL setting from the forms configuration.
            cookie.HttpOnly = true;
            cookie.Secure = FormsAuthentication.RequireSSL;
            HttpContext.Current.Response.Cookies.Add(cookie);
        }
    }
}
namespace Meta.Passport
{
    #region Permission
    /// <summary>
    /// Role-based permission checks: each permission id has one entry per role, holding an
    /// AllowString. A user's entries are merged into a PermissionSet, and checks redirect when they
    /// fail.
    /// </summary>
    public class Permissions
    {
        public static void Update(Permission p)
        {
            // Drops only this permission's cached list, key "MCACHE_PERMISSIONS-{Id}", before
            // writing the change.
            MCache.Remove("MCACHE_PERMISSIONS-" + p.Id);
            BasePassportDataProvider.Instance.UpdatePermission(p);
        }

        public static List<Permission> GetPermissions(int permid)
        {
            // One cached list per permission id with MCache's default lifetime, holding an entry
            // for each role.
            string cacheName = string.Format("MCACHE_PERMISSIONS-{0}", permid);

            List<Permission> perms = MCache.Get(cacheName) as List<Permission>;
            if (perms == null)
            {
                perms = BasePassportDataProvider.Instance.GetPermissions(permid);
                MCache.Insert(cacheName, perms);
            }
            return perms;
        }

        /// <summary>
        /// Never returns null: when no entry matches the role, a new unsaved Permission with an
        /// empty AllowString is returned.
        /// </summary>
        public static Permission GetPermission(int permid, int roleId)
        {
            List<Permission> perms = GetPermissions(permid);
            foreach (Permission p in perms)
            {
                if (p.RoleId == roleId)
                {
                    return p;
                }
            }

            Permission np = new Permission();
            np.Id = permid;
            np.RoleId = roleId;
            np.AllowString = "";

            return np;
        }

        /// <summary>
        /// 表示是否检查权限，可以通过MetaConfig.ConfigFile的配置文件EnableCheckPermission指定，默认为true
        /// </summary>
        public static bool EnableCheckPermission
        {
            get
            {
                // Read from configuration on every call, with true as the fallback.
                return TypeParse.ToBoolean(MetaConfig.GetSection("appsettings").Get("enablecheckpermission"), true);
            }
        }

        /// <summary>
        /// 得到指定用户的权限
        /// </summary>
        /// <param name="user">规定的登录用户</param>
        /// <param name="permId">相应的权限项目</param>
        /// <returns></returns>
        public static PermissionSet ResolvePermission(User user, int permId)
        {
            // Starts from an empty set and, for each of the user's roles, merges the AllowString
            // of the first permission entry with that role id. Example: a user in roles 2 and 5
            // against entries for roles 5 and 9 merges only role 5's string.
            PermissionSet ps = new PermissionSet("");
            List<Role> roles = Roles.GetRolesForUser(user.UserId);
            List<Permission> perms = GetPermissions(permId);
            for (int j = 0; j < roles.Count; j++)
            {
                Role r = roles[j];
                for (int i = 0; i < perms.Count; i++)
                {
                    Permission p = perms[i];
                    if (p.RoleId == r.RoleId)
                    {
                        ps.Merge(p.AllowString);
                        // Only the first matching entry per role is merged; any later entry for
                        // the same role is ignored.
                        break;
                    }
                }
            }
            return ps;
        }

        public static bool HasPermission(int permId)
        {
            return HasPermission(Authentication.User, permId);
        }

        /// <summary>
        /// 检查指定用户是否拥有该权限
        /// </summary>
        /// <param name="user"></param>
        /// <param name="permId"></param>
        /// <returns></returns>
        public static bool HasPermission(User user, int permId)
        {
            // When checks are disabled every permission passes, including for anonymous users.
            if (!EnableCheckPermission)
                return true;
            PermissionSet ps = ResolvePermission(user, permId);
            return ps.HasAllow();
        }

        public static bool Validate(int permId, int validateId)
        {
            return Validate(permId, validateId, Authentication.User);
        }

        /// <summary>
        /// 检查指定用户在permId权限下是否拥有validateId权限
        /// </summary>
        /// <param name="permId"></param>
        /// <param name="validateId"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool Validate(int permId, int validateId, User user)
        {
            if (!EnableCheckPermission)
                return true;

            PermissionSet ps = ResolvePermission(user, permId);
            // The answer for one operation comes from PermissionSet.Get on the merged set.
            return ps.Get(validateId);
        }

        /// <summary>
        /// 旧版调用: 操作项为枚举 (Meta.Web.Security.PermissionAccess)
        /// </summary>
        public static void AccessCheck(int permId, Enum access)
        {
            // Convert.ToInt32 takes the enum member's underlying value, so a member whose value is
            // 2 checks operation 2.
            AccessCheck(permId, Convert.ToInt32(access));
        }

        public static bool Validate(int permId, Enum access)
        {
            return Validate(permId, Convert.ToInt32(access));
        }

        /// <summary>
        /// 检查当前登录用户在permId权限下是否拥有validateId权限
        /// </summary>
        /// <param name="permId">Permission权限项目ID</param>
        /// <param name="validateId">Permission权限项目具体操作项</param>
        public static void AccessCheck(int permId, int validateId)
        {
            AccessCheck(permId, validateId, Authentication.User);
        }

        /// <summary>
        /// 检查当前登录用户是否拥有permId权限
        /// </summary>
        /// <param name="permId">Permission权限项目ID</param>
        public static void AccessCheck(int permId)
        {
            // Instead of returning a result, a failed check sends the user away through
            // RedirectOrExcpetion.
            if (!HasPermission(permId))
            {
                RedirectOrExcpetion();
            }
        }

        /// <summary>
        /// 检查指定在permId权限下是否拥有validateId权限
        /// </summary>
        /// <param name="permId">Permission权限项目ID</param>
        /// <param name="validateId">Permission权限项目具体操作项</param>
        /// <param name="user">指定的用户</param>
        public static void AccessCheck(int permId, int validateId, User user)
        {
            if (!Validate(permId, validateId, user))
            {
                RedirectOrExcpetion();
            }
        }

        /// <summary>
        /// 检查是否已经登录，没有则跳转到登录页面
        /// </summary>
        public static void CheckLogin()
        {
            // With checks disabled, any visitor passes, including anonymous ones.
            if (!EnableCheckPermission)
                return;

            if (!Authentication.IsAuthenticated)
            {
                RedirectOrExcpetion();
            }
        }

        /// <summary>
        /// 直接跳转到登陆页面或者提示无权限信息
        /// </summary>
        /// <param name="message">无权限信息</param>
        public static void RedirectOrExcpetion(string message)
        {
            // Visitors who are not signed in are sent to the login URL; signed-in users get the
            // message page titled with the localized "Prompt" text.
            if (!Authentication.IsAuthenticated)
            {
                MContext.Redirect( Urls.GetUrl("login"));
            }
            else
            {
                PageHelper.RedirectMessagePage(ResourceLoader.GetString("Prompt"), message);
            }
        }

        /// <summary>
        /// 直接跳转到登陆页面或者提示无权限信息
        /// </summary>
        /// <param name="message">无权限信息</param>
        /// <param name="loginpage">登陆页面</param>
        public static void RedirectOrExcpetion(string message, string loginpage)
        {
            if (!Authentication.IsAuthenticated)
            {
                MContext.Redirect(loginpage);
            }
            else
            {
                PageHelper.RedirectMessagePage(ResourceLoader.GetString("Prompt"), message);
            }
        }

        /// <summary>
        /// 直接跳转到登陆页面或者提示无权限信息
        /// </summary>
        public static void RedirectOrExcpetion()
        {
            // The default message is the localized text for missing permission.
            RedirectOrExcpetion(ResourceLoader.GetString("You do not have permission to operate"));
        }
    }
    #endregion

    #region UserCapital
    /// <summary>
    /// One account movement as returned by CapitalDetail, with the amount, the application id, the
    /// time and the balance recorded with it.
    /// </summary>
    [Serializable]
    public class UserCapital
    {
        private int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private int userId;
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        private decimal amount;
        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        private int businesType;
        public int BusinesType
        {
            get { return businesType; }
            set { businesType = value; }
        }

        private int appId;
        public int AppId
        {
            get { return appId; }
            set { appId = value; }
        }

        private DateTime bsTime;
        public DateTime BsTime
        {
            get { return bsTime; }
            set { bsTime = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private decimal balance;
        public decimal Balance
        {
            get { return balance; }
            set { balance = value; }
        }
    }
    #endregion

    #region Permission
    /// <summary>
    /// Links a permission id to a role; AllowString is what PermissionSet.Merge combines across a
    /// user's roles.
    /// </summary>
    public class Permission
    {
        private int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private int roleid;
        public int RoleId
        {
            get { return roleid; }
            set { roleid = value; }
        }

        private string allowstring;
        public string AllowString
        {
            get { return allowstring; }
            set { allowstring = value; }
        }
    }
    #endregion
}
namespace Meta.Passport
{
    #region Meta.Passport.Role
    /// <summary>
    /// Role record; the PropertyAttribute markers are read by code outside this class.
    /// </summary>
    [Serializable]
    public class Role : BaseObject
    {
        public Role()
        {
        }

        [PropertyAttribute(true, true, "ID")]
        public int RoleId
        {
            get { return roleId; }
            set { roleId = value; }
        }

        [PropertyAttribute("$Name", false, "", 100)]
        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }

        [PropertyAttribute("$Description", false, "", 0)]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Delegates to Permissions.Validate for the current user with the fixed ids 9004 and 2, so
        /// the result depends on who is signed in, not on this role's data.
        /// </summary>
        public override bool Valiadate()
        {
            return Permissions.Validate(9004, 2);
        }

        /// <summary>
        /// The role cache is cleared before the base update so the next GetRoles reloads from the
        /// provider.
        /// </summary>
        public override bool Update()
        {
            MCache.RemoveByPattern("MCACHE_ROLES");
            return base.Update();
        }

        private int roleId;
        private string roleName;
        private string description;
    }
    #endregion
}
namespace Meta.Passport
{
    public class UserpassportConfig
    {
        public UserpassportConfig()
        {
        }
    }
}
namespace Meta.Passport
{
    #region PasswordVerify
    /// <summary>
    /// Record for a password verification token with its owner, creation time and a request
    /// counter.
    /// </summary>
    public class PasswordVerify
    {
        private string verifyStr;
        public string VerifyStr
        {
            get { return verifyStr; }
            set { verifyStr = value; }
        }

        private int userId;
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        private DateTime createDate;
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        private int request;
        public int Request
        {
            get { return request; }
            set { request = value; }
        }

        /// <summary>
        /// A new GUID string becomes the token, the counter starts at 0, and the record is saved
        /// through the provider before it is returned.
        /// </summary>
        public static PasswordVerify CreateVerify(int userId)
        {
            PasswordVerify pv = new PasswordVerify();
            Guid id = Guid.NewGuid();
            pv.VerifyStr = id.ToString();
            pv.UserId = userId;
            pv.CreateDate = DateTime.Now;
            pv.Request = 0;
            BasePassportDataProvider.Instance.CreatePasswordVerify(pv);
            return pv;
        }

        /// <summary>
        /// Pass-through to the provider; the updateRequest flag is handed on unchanged.
        /// </summary>
        public static PasswordVerify GetPasswordVerify(string verify, bool updateRequest)
        {
            return BasePassportDataProvider.Instance.GetPasswordVerify(verify, updateRequest);
        }
    }
    #endregion
}
namespace Meta.Passport
{
    #region DataProviders
    /// <summary>
    /// Abstract contract for all passport storage; the concrete type is chosen by
    /// DataHelper.GetProvider from the "PassportDataProvider" name.
    /// </summary>
    public abstract class BasePassportDataProvider
    {
        private static BasePassportDataProvider _instance;

        public static BasePassportDataProvider Instance
        {
            get
            {
                // Created on first use and then shared by every caller. If GetProvider returns an
                // object of another type, the as cast leaves the field null and the next access
                // tries again.
                if (_instance == null)
                {
                    CreateInstance();
                }
                return _instance;
            }
        }

        private static void CreateInstance()
        {
            _instance = DataHelper.GetProvider("PassportDataProvider") as BasePassportDataProvider;
        }

        /// <summary>
        /// Implementations set status and return the stored user; Users.CreateUser counts a
        /// registration only when status is Success.
        /// </summary>
        public abstract User CreateUser(User u, out UserCreateStatus status);

        #region Query
        public abstract ObjectSet GetUsers(int groupId, int state, string username, int pageSize, int pageIndex);

        public abstract bool ChangePassword(string username, string newPassword);

        public abstract bool ValidateUser(string username, string password);

        public abstract string GetUserNameByJoinTable(string userinfo, string table, string field);

        public abstract User GetUserByEmail(string email);

        public abstract User GetUser(int userId, string userName);
        #endregion

        #region Action
        public abstract void DeleteUser(int userId);

        /// <summary>
        /// 属性修改
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public abstract void ChangeProperty(string userName, string propertyName, params object[] value);


        #region pass
        public abstract PasswordVerify GetPasswordVerify(string verify, bool updateRequest);
        public abstract void CreatePasswordVerify(PasswordVerify pv);
        #endregion

        /// <summary>
        /// 注册用户数(Register)
        /// 在线人数(Online)
        /// 发帖数(Topic)
        /// 帖子被回复数(Reply)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        public abstract void UpdateCounts(StatisticsKey key, int count, string value);
        #endregion

        #region Role
        public abstract void AddUsersToRoles(int[] userIds, int[] roleIds);
        public abstract void RemoveUsersFromRoles(int[] userIds, int[] roleIds);
        public abstract void RoleAction(Role role, ActionType atype);

        public abstract List<Role> GetRoles();
        public abstract List<Role> GetRolesForUser(int userId);
        public abstract ObjectSet GetUsersInRole(int roleId, int pageSize, int pageIndex);
        #endregion

        #region Permission
        public abstract List<Permission> GetPermissions(int id);
        public abstract void UpdatePermission(Permission p);
        #endregion

        #region 基本资金操作
        public abstract void Prepaid(int userId, decimal money, int appId, string des);
        public abstract bool Spending(int userId, decimal money, int appId, string des);
        public abstract decimal Balance(int userId);
        public abstract List<UserCapital> CapitalDetail(int userId, DateTime start, DateTime end);
        #endregion
    }

    #endregion
}
namespace Meta.Passport
{
    #region Meta.Passport.EmptyPermission
    /// <summary>
    /// IPermissionType backed by a plain list of operations.
    /// </summary>
    public class EmptyPermission : IPermissionType
    {
        List<Operate> list = new List<Operate>();

        public EmptyPermission() { }
        public EmptyPermission(List<Operate> ops)
        {
            // A null list keeps the fresh empty one. A non-null list is used by reference, not
            // copied, so later Add calls also change the caller's list.
            if (ops != null)
            {
                list = ops;
            }
        }

        #region IPermissionType 成员

        public void Add(Operate op)
        {
            list.Add(op);
        }

        public bool HasOperate
        {
            // True as soon as at least one operation has been added.
            get { return list.Count > 0; }
        }

        public List<Operate> GetOperates()
        {
            // Returns the internal list itself, so changes made by the caller show up in this
            // object.
            return list;
        }
        #endregion
    }
    #endregion
}
