/*
 * Reads and writes favorites through UsersDataProvider, keeping single favorites in the
 * per-request Context under "favorite-{id}". AccessOperate passes the whole Favorite, or only its
 * Id on delete, and then clears that Context entry. GetFavorite fills the entry on a miss.
 * GetFavorites goes straight to the provider with no caching.
 */
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    public class FavoriteAccess : Access
    {
        public static int AccessOperate(Favorite favorite, ObjectAction action)
        {
            object objAction = favorite;
            if (action == ObjectAction.Delete) objAction = favorite.Id;
            int result = UsersDataProvider.Instance().FavoriteAccessOperate(objAction, action);
            // The entry is cleared after the provider call, so a later GetFavorite in the same
            // request reloads the changed data. Outside a web request, the clearing is skipped.
            if (HttpContext.Current != null) Context[string.Format("favorite-{0}", favorite.Id)] = null;
            return result;
        }

        public static Favorite GetFavorite(int favoriteId)
        {
            string key = string.Format("favorite-{0}", favoriteId);
            Favorite favorite = Context[key] as Favorite;

            if (favorite == null)
            {
                favorite = UsersDataProvider.Instance().GetFavorite(favoriteId);
                Context[key] = favorite;
            }
            return favorite;
        }

        /// <summary>
        /// 获得收藏数据集
        /// </summary>
        /// <param name="userId">用户编号</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>收藏数据集</returns>
        public static ObjectSet GetFavorites(int userId, int pageIndex, int pageSize)
        {
            return UsersDataProvider.Instance().GetFavorites(userId, pageIndex, pageSize);
        }
    }
}
