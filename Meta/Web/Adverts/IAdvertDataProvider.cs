/*
 * Storage operations behind AdvertAccess: one write entry point taking an ObjectAction, lookups by
 * id or name, and paged lists with or without a group.
 */
using Meta.Web.Common;

namespace Meta.Web.Adverts
{
    /// <summary>
    ///所有对广告的数据访问操作，都必须通过该接口实现。
    /// </summary>
    public interface IAdvertDataProvider
    {
        int Access(Advert advert, ObjectAction action);
        Advert GetAdvert(int advertId);
        Advert GetAdvert(string name);
        ObjectSet GetAdverts(int pageIndex, int pageSize);
        ObjectSet GetAdverts(int groupID, int pageIndex, int pageSize);
    }

}
