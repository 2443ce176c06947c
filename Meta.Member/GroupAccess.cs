/*
 * Reads and writes Group entities through DataHelper, with a cache of each user's groups per group
 * type. GetGroups fills the cache under "groups-{type}-{userId}". Access removes that key before
 * writing, so the next GetGroups reloads from the data store.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Collections.Generic;

using Meta;
using Meta.Web.UI;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Member
{
    public class GroupAccess
    {
       
        public static int Access(Group group,ActionType action)
        {
            // Builds the same key as GetGroups, since both turn the enum into text the same way.
            // Without this removal, reads after a change would return the old list.
            MCache.Remove("groups-" + group.GroupType + "-" + group.UserId);
            return DataHelper.Access(Group.EntityCode, group, action);
        }

        public static Group GetGroup(int groupID)
        {
            return DataHelper.Get(Group.EntityCode, groupID) as Group;
        }

        /// <summary>
        /// Only a null from the cache triggers a query. An empty result list is cached too, so it
        /// is not re-queried.
        /// </summary>
        public static List<Group> GetGroups(int userId,GroupType type) {
            string cacheKey = string.Format("groups-{0}-{1}", type, userId);
            List<Group> itemlist = MCache.Get(cacheKey) as List<Group>;
            if (itemlist == null)
            {
                Query query = new Query(Group.EntityCode);
                query.AddParam("userid", userId);
                query.AddParam("grouptype", (int)type);
                ObjectSet objectSet = DataHelper.GetList(query);

                itemlist = new List<Group>();
                foreach (Group item in objectSet.List)
                {
                    itemlist.Add(item as Group);
                }
                MCache.Insert(cacheKey, itemlist);
            }
            return itemlist;
        }
    }

}
