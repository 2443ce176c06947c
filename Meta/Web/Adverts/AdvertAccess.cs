/*
 * Cache-aside access to adverts: each getter builds a key from its arguments and returns the
 * cached object if one is present. Otherwise it asks the data provider and caches the result. Keys
 * are "advert-{id}", "advert-N:{name}", "adverts-{group}-{page}-{size}" and
 * "adverts-{page}-{size}". Writes go through Access, which evicts the affected entries before
 * handing the change to the provider.
 */
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Adverts
{
    public class AdvertAccess
    {
        public static int Access(Advert advert, ObjectAction action)
        {
            // Delete calls from AdvertList pass an Advert holding only AdvertId, so the name
            // needed for the name key is fetched first. This lookup runs before the removals, so
            // anything it re-caches is dropped right after.
            string name = advert.Name;
            if (string.IsNullOrEmpty(name))
            {
                Advert stored = GetAdvert(advert.AdvertId);
                if (stored != null) name = stored.Name;
            }
            MCache.Remove(string.Format("advert-{0}", advert.AdvertId));
            MCache.Remove("advert-N:" + name);
            // List entries are removed through a pattern built on the "adverts" prefix that every
            // list key shares, since any list may contain the changed advert.
            MCache.RemoveByPattern("adverts.");

            return AdvertDataProvider.Instance().Access(advert, action);
        }

        /// <summary>
        /// 根据ID得到广告详细信息
        /// </summary>
        /// <param name="advertId">广告ID</param>
        /// <returns>广告详细信息</returns>
        public static Advert GetAdvert(int advertId)
        {
            string key = string.Format("advert-{0}" , advertId);
            Advert ad =  MCache.Get(key) as Advert;
            if (ad == null)
            {
                ad = AdvertDataProvider.Instance().GetAdvert(advertId);
                MCache.Insert(key,ad);
            }
            return ad;
        }

        /// <summary>
        /// 根据名称得到广告详细信息
        /// </summary>
        /// <param name="name">广告名称</param>
        /// <returns>广告详细信息</returns>
        public static Advert GetAdvert(string name)
        {
            string key = string.Format("advert-N:{0}", name);
            Advert ad = MCache.Get(key) as Advert;
            if (ad == null)
            {
                ad = AdvertDataProvider.Instance().GetAdvert(name);
                MCache.Insert(key, ad);
            }
            return ad;
        }

        /// <summary>
        /// 根据广告组得到广告
        /// </summary>
        /// <param name="groupID">广告组ID</param>
        /// <returns>当前应该显示的广告记录</returns>
        public static Advert GetCurrentAdvert(int groupID)
        {
            // Only the first 1000 adverts of the group are scanned, and the first approved one in
            // the order the provider returns wins. For [Pending, Allow A, Allow B] it returns A.
            // The method returns null when no advert is approved.
            ObjectSet adSet = GetAdverts(groupID, 1, 1000);
            foreach (Advert ad in adSet.List)
            {
                if (ad.State == ApproveState.Allow) return ad;
            }
            return null;
        }

        /// <summary>
        /// 分页获得广告组的广告列表
        /// </summary>
        /// <param name="groupID">广告组ID</param>
        /// <param name="pageIndex">索引页</param>
        /// <param name="pageSize">每页纪录</param>
        /// <returns></returns>
        public static ObjectSet GetAdverts(int groupID, int pageIndex, int pageSize)
        {
            // Page size is part of the key, so the same page requested with a different size is
            // cached separately.
            string key = string.Format("adverts-{0}-{1}-{2}", groupID, pageIndex, pageSize);
            ObjectSet adSet = MCache.Get(key) as ObjectSet;
            if (adSet == null)
            {
                adSet = AdvertDataProvider.Instance().GetAdverts(groupID, pageIndex, pageSize);
                MCache.Insert(key, adSet);
            }
            return adSet;
        }

        public static ObjectSet GetAdverts(int pageIndex , int pageSize)
        {
            string key = string.Format("adverts-{0}-{1}" , pageIndex, pageSize);
            ObjectSet adSet = MCache.Get(key) as ObjectSet;
            if (adSet == null)
            {
                adSet = AdvertDataProvider.Instance().GetAdverts(pageIndex,pageSize);
                MCache.Insert(key,adSet);
            }
            return adSet;
        }
    }
}
