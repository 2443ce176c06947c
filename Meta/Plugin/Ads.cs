/*
 * Looks up adverts of one ad group by running a Query against the Advert entity code through
 * DataHelper.GetList, keeping only rows with enable=1. GetAd reads a one-row page, and
 * GetAdsByGroupId reads a page of up to 100 rows.
 */
using Meta.Data;
using System.Collections.Generic;
using Meta.Passport;

namespace Meta.Plugin
{
    	/// <summary>
    	/// Ads 的摘要说明
    	/// </summary>
    	public class Ads
    	{
            /// <summary>
            /// 获取当前广告
            /// </summary>
            /// <param name="id">广告编号</param>
            /// <returns></returns>
            public static Advert GetAd(int id)
            {
                // The id argument is matched against groupId, so this returns the first enabled
                // advert of that group, not the advert whose own id equals it.
                Query q = new Query(Advert.EntityCode);
                q.AddParam("groupId", id);
                q.AddParam("enable", 1);
                q.PageIndex = 1;
                q.PageSize = 1;

                ObjectSet os = DataHelper.GetList(q);
                if (os.TotalCount > 0)
                    return os.List[0] as Advert;
                return null;
            }

            /// <summary>
            /// 获取广告组内广告
            /// </summary>
            /// <param name="id"></param>
            /// <returns></returns>
            public static List<object> GetAdsByGroupId(int id,bool desc)
            {
                Query q = new Query(Advert.EntityCode);
                q.AddParam("groupId", id);
                q.AddParam("enable", 1);
                q.AddSort("id", desc);
                q.PageIndex = 1;
                q.PageSize = 100;

                // Only the first 100 matches are ever returned, ordered by id in the direction
                // desc selects, and the list is passed back without casting its items to Advert.
                ObjectSet os = DataHelper.GetList(q);
                return os.List;
            }
    	}
}
