/*
 * Manages user profiles through UsersDataProvider, with a per-request Context cache under
 * "Profile-{userId}". GetProfile checks the cache and then the provider. If both come back empty
 * and the user exists, it creates and saves an empty Profile. AccessOperate clears the cache entry
 * before the provider call and passes only UserId on delete. Search caches result pages in MCache.
 */
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class ProfileAccess : Access
    {
        public static int AccessOperate(Profile profile, ObjectAction action)
        {
            // Clearing first means that any GetProfile after this call, including the one that may
            // run after a create, reads from the provider.
            Context["Profile-" + profile.UserId] = null;
            object obj = profile;
            if (action == ObjectAction.Delete)
            {
                obj = profile.UserId;
            }
            return UsersDataProvider.Instance().ProfileAccessOperate(obj, action);
        }

        public static Profile GetProfile(int id)
        {
            string key = string.Format("Profile-{0}", id);
            Profile profile = Context[key] as Profile;

            if (profile == null)
            {
                profile = UsersDataProvider.Instance().GetProfile(id);
                Context[key] = profile;
            }

            // Profiles are created lazily on first read. For example, GetProfile(42) for an
            // existing user 42 with no stored profile saves a new Profile with UserId 42 and
            // returns it. For an unknown user it returns null.
            if (profile == null)
            {
                User user = Users.GetUser(id);
                if (user != null)
                {
                    profile = new Profile();
                    profile.UserId = id;
                    AccessOperate(profile, ObjectAction.Create);
                }
            }

            return profile;
        }

        public static int PropertyOperate(int userId, string property, object value)
        {
            return UsersDataProvider.Instance().PropertyOperate(userId, property, value);
        }

        public static void DelUser(int userId)
        {
            UsersDataProvider.Instance().DelUser(userId);
        }

        /// <summary>
        /// 搜索用户
        /// </summary>
        /// <param name="param">SearchParams参数集</param>
        /// <param name="pageSize">分页大小</param>
        /// <param name="pageIndex">页码</param>
        /// <returns>搜索结果</returns>
        public static ObjectSet Search(SearchParams param, int pageSize, int pageIndex)
        {
            // SearchParams.ToString yields the pipe-joined field values, so two searches with
            // equal criteria and paging share one cache entry.
            string key = string.Format("user-search-{0}-{1}-{2}", param.ToString(), pageSize, pageIndex);
            ObjectSet searchresult = MCache.Get(key) as ObjectSet;
            if (searchresult == null)
            {
                searchresult = UsersDataProvider.Instance().Search(param, pageSize, pageIndex);
                MCache.Insert(key, searchresult);
            }
            return searchresult;
        }
    }
}
