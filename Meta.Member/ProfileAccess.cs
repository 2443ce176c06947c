/*
 * Loads, caches, searches and updates member profiles, and stores favorites. Each member's entity
 * comes from the user's type in MCConfig. GetMember caches one profile per user under
 * MCACHE_PROFILE-id, and creates and saves a new profile when none is stored. Access is the write
 * path: it drops that cache entry and the MCACHE_ENTERPRISE search results before running the
 * action, and AppedRecommends saves through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meta.Data;
using System.Collections.Specialized;
using System.Web.Caching;
using Meta.Passport;
using Meta.Tasking;
using Meta.Diagnostics;
using Meta.Contents;

namespace Meta.Member
{
    public class ProfileAccess
    {

        /// <summary>
        /// Cache entries are removed before the write, so the next GetMember or Search reloads. The
        /// entity is chosen from the stored user's type.
        /// </summary>
        public static void Access(Member up, ActionType a)
        {
            MCache.Remove(string.Format("MCACHE_PROFILE-{0}", up.UserId));
            MCache.RemoveByPattern("MCACHE_ENTERPRISE");
            User user = Users.GetUser(up.UserId);
            Entity entity = MCConfig.GetConfig().GetEntity(user.UserType);
            DataHelper.Execute(entity.Code, up, a);
        }

        /// <summary>
        /// 判断手机号是否绑定了用户
        /// </summary>
        public static bool MobIsBind(string m)
        {
            // Each user type's entity is queried for a matching mob value, and the first match
            // returns true.
            MCConfig conf = MCConfig.GetConfig();
            foreach (UserType ut in conf.UserTypes)
            {
                Entity entity = conf.GetEntity(ut.Id);
                Query q = new Query(entity.Code);
                q.AddParam("mob", m);
                // A failing query for one entity is ignored, and the loop moves on to the next
                // type.
                try
                {
                    if (DataHelper.GetList(q).HasData)
                    {
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        public static Member GetMember(int uid)
        {
            // Ids below 1 get a blank Member that is neither saved nor cached.
            if (uid < 1)
            {
                return new Member();
            }
            User user = Users.GetUser(uid);
            Entity entity = MCConfig.GetConfig().GetEntity(user.UserType);
            // A user type without an entity yields null.
            if (entity == null)
                return null;
            string cacheKey = string.Format("MCACHE_PROFILE-{0}", uid);
            // A cached profile is returned without a database read until Access removes it.
            Member member = MCache.Get(cacheKey) as Member;
            if (member == null)
            {
                member = DataHelper.Get(entity.Code, uid) as Member;
                // When no row is stored, a new profile is created and added at once. It starts as
                // waiting for approval when the user type requires review, and as approved
                // otherwise.
                if(member==null)
                {              
                    member = entity.CreateInstance() as Member;
                    member.UserId = uid;
                    UserType ut= MCConfig.GetConfig().Get(user.UserType);
                    if (ut.Review)
                    {
                        member.State = ApproveState.WaitingApprove;
                    }
                    else
                    {
                        member.State = ApproveState.Approved;
                    }
                    DataHelper.Execute(entity.Code, member, ActionType.Add);
                }
                // The loaded or newly created profile is cached under the same key that Access
                // clears.
                MCache.Insert(cacheKey, member);
            }
            return member;
        }

        public static ObjectSet GetMembers(int type,int minid,int maxId)
        {
            UserType ut = MCConfig.GetConfig().Get(type);
            Query q = new Query(ut.EntityCode);
            // Only rows with state 2 are returned.
            q.AddParam("state", 2);
            // Passing -1 leaves a bound out. Both bounds are inclusive, so minid 10 and maxId 20
            // select user ids 10 to 20.
            if (minid > -1)
            {
                q.AddParam("userid", minid.ToString(), ">=");
            }
            if(maxId>-1)
            {
                q.AddParam("userid", maxId.ToString(), "<=");
            }
            return DataHelper.GetList(q);
        }

        #region Search
        /// <summary>
        /// 搜索企业
        /// </summary>
        public static ObjectSet Search(string word, int type, NameValueCollection query, int region, int pageIndex, int pageSize)
        {
            // Uses state 2, no recommend filter and no sort order.
            return Search(word, 2, type, query, region, -1, pageIndex, pageSize);
        }


        public static ObjectSet Search(string word,int state, int type, NameValueCollection query, int region,int rem, int pageIndex, int pageSize, params string[] orders)
        {
            string request = "";
            // The extra filters are joined as key=value with no separator, and this text is used
            // only in the cache key.
            foreach (string key in query.Keys)
            {
                request += (key + "=" + query[key]);
            }
            // Every argument goes into the key, so each page and filter combination is cached on
            // its own. The MCACHE_ENTERPRISE prefix lets Access and AppedRecommends clear them.
            string cacheKey = string.Format("MCACHE_ENTERPRISE-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", word, state,type, request, region, rem,pageIndex, pageSize, string.Join("-", orders));
            
            ObjectSet os= MCache.Get(cacheKey) as ObjectSet;
            UserType ut= MCConfig.GetConfig().Get(type);
            if (os == null)
            {
                Query q = new Query(ut.EntityCode);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                if (!string.IsNullOrEmpty(word))
                {
                    // Quotes in the word are doubled, and the word is wrapped in % for a contains
                    // match. For example, O'Neil becomes '%O''Neil%'.
                    q.AddParam("Name", "'%" + word.Replace("'", "''") + "%'", "like");
                }
                // Passing -1 for state, region or rem skips that filter.
                if (state > -1)
                {
                    q.AddParam("state", state);
                }

                if (region > -1)
                {
                    // The region filter matches the region itself and its child ids, as built by
                    // GetIDStrForSearch.
                    q.AddParam("region", GetIDStrForSearch(region), "in");
                }
                // A fresh instance of the type's entity turns each extra query key into a query
                // item. Keys for which it returns null are dropped.
                Member profile = MCConfig.GetConfig().GetEntity(type).CreateInstance() as Member;
                foreach (string key in query.Keys)
                {
                    QueryItem qi = profile.GetQueryItem(key, query[key]);
                    if (qi != null)
                        q.AddParam(qi);
                }
                if (rem > -1)
                {
                    // Recommends are stored as |id|id|, so '%|5|%' matches id 5 but not 15 or 51.
                    q.AddParam("recommends", "'%|" + rem + "|%'", "like");
                }
                foreach (string order in orders)
                {
                    // An order ending in desc sorts descending on the text before its last four
                    // characters, so 'regdate desc' sorts on 'regdate '. Other orders sort
                    // ascending.
                    if (order.ToLower().EndsWith("desc", StringComparison.OrdinalIgnoreCase))
                    {
                        q.AddSort(order.Substring(0, order.Length - 4), true);
                    }
                    else
                    {
                        q.AddSort(order, false);
                    }
                }

                os = DataHelper.GetList(q);
                // Results are cached at low priority, with a duration argument of 20.
                MCache.Insert(cacheKey, os, 20, CacheItemPriority.Low);
            }
            return os;
        }

        public static string GetIDStrForSearch(int id)
        {
            int[] childIds = Dictionarys.GetChildIds(id);
            // For id 3 with child ids 7 and 9, the result is (3,7,9), ready for an in filter.
            string r = "(" + id;
            foreach (int i in childIds)
            {
                r += ("," + i);
            }
            r += ")";
            return r;
        }

        public static ObjectSet Search(string sql, int pageIndex, int pageSize)
        {
            // The cache key is built from the SQL text alone.
            string cacheKey = string.Format("MCACHE_ENTERPRISE-{0}", sql);
            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;
            if (os == null)
            {
                Query q = new Query(Enterprise.EntityCode);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                // The SQL text is appended to the Enterprise entity query as given.
                q.AppedQuery(sql);
                os = DataHelper.GetList(q);
                MCache.Insert(cacheKey, os, 20, CacheItemPriority.Low);
            }
            return os;
        }
        #endregion
       
        public static void AppedRecommends(int userId,string[] values)
        {
            if (values == null || values.Length == 0)
                return;
            // Search caches are dropped first, because the recommends change can alter their
            // results.
            MCache.RemoveByPattern("MCACHE_ENTERPRISE.*");
            Member member = GetMember(userId);       
            string recommends=member.Recommends;
            if(string.IsNullOrEmpty(recommends))
            {
                 // The stored form has a bar at each end, so values a and b give |a|b|.
                 recommends = "|" + string.Join("|", values) + "|";
            }
            else
            {
                // Splitting yields empty entries at the ends, which are skipped. New values
                // already present are not added again, so |1|3| plus 3 and 5 gives |1|3|5|.
                string[] rms = recommends.Split('|');
                List<string> nr = new List<string>();
                foreach (string r in rms)
                {
                    if (!string.IsNullOrEmpty(r))
                    {
                        nr.Add(r);
                    }
                }
                foreach (string r in values)
                {
                    if (!StringHelper.InArray(r, rms, true))
                    {
                        nr.Add(r);
                    }
                }
                recommends = "|" + string.Join("|", nr.ToArray()) + "|";
            }
            member.Recommends = recommends;
            // Saved through Access, which also clears this member's cached profile.
            Access(member, ActionType.Modify);
        }
        #region BuilPage
        public static void BuildPage(List<object> members)
        {
            try
            {
                // Page building is registered as a background task. Registration errors are
                // logged, not thrown.
                BuidTask task= new BuidTask(members);
                AsyncTaskRuntime.Instance().RegistTask(task, "会员");
            }
            catch(Exception ex)
            {
                Log.WriteErrorX(ex.ToString());
            }
        }
        #endregion

        public static ObjectSet GetFavorites(int userId,int contentType, int pageIndex, int pageSize)
        {
            Query q = new Query(Favorite.EntityCode);
            q.PageIndex = pageIndex;
            q.PageSize = pageSize;
            q.AddParam("userid", userId);
            q.AddParam("contenttype", contentType);
            // Sorting by id descending puts the newest favorites first.
            q.AddSort("id", true);
            return DataHelper.GetList(q);
        }

        public static void Addfav(int userId, Content ct)
        {
            Query q = new Query(Favorite.EntityCode);
            q.AddParam("userid", userId);
            q.AddParam("subject", ct.Subject, true);
            // A favorite is added only when this user has none with the same subject.
            ObjectSet os = DataHelper.GetList(q);
            if (!os.HasData)
            {
                Favorite fav = new Favorite();
                fav.UserId = userId;
                fav.Subject = ct.Subject;
                fav.ContentId = ct.ContentId;
                fav.Url = ct.PageUrlB;
                // The content type code is stored as its configured numeric ID.
                fav.ContentType = ContentConfig.GetConfig().Get(ct.ContentType).ID;
                fav.FavDate = DateTime.Now;
                DataHelper.Access(Favorite.EntityCode, fav, ActionType.Add);
            }
        }
    }
}
