/*
 * Cached access to brands. Each lookup builds a key from its arguments and returns the MCache
 * entry when there is one. On a miss it asks the product data provider and stores the result under
 * that key. Writes go through Access, which first drops cached brand entries so that later reads
 * reload. The shorter GetBrands overloads fill unspecified filters with -1 and delegate to the
 * five-argument form, so they share its cache entries.
 */
using System.Collections.Generic;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using FendeVo;

namespace FendeVo.Products
{
    public class Brands
    {
        /// <summary>
        /// Removes entries matching the pattern "brands.", plus the single-brand key in the same
        /// "brand-{id}" format that GetBrand uses, before the provider write. Returns the
        /// provider's result unchanged.
        /// </summary>
        public static int Access(Brand brand, ObjectAction action)
        {
            MCache.RemoveByPattern("brands.");
            MCache.Remove(string.Format("brand-{0}", brand.BrandId));

            return ProductManager.Instance().BrandAccess(brand, action);
        }

        public static Brand GetBrand(int brandId)
        {
            string cacheKey = string.Format("brand-{0}", brandId);

            Brand brand = MCache.Get(cacheKey) as Brand;
            if (brand == null)
            {
                brand = ProductManager.Instance().GetBrand(brandId);

                MCache.Insert(cacheKey, brand);
            }

            return brand;
        }

        public static List<Brand> GetBrandsForSort(int sortId)
        {
            // The "sort:" and "sortf:" prefixes keep GetBrandsForSort and GetBrandsForSortF
            // results apart for the same id.
            string cacheKey = string.Format("brands-sort:{0}", sortId);

            List<Brand> brands = MCache.Get(cacheKey) as List<Brand>;
            if (brands == null)
            {
                brands = ProductManager.Instance().GetBrandsForSort(sortId);

                MCache.Insert(cacheKey, brands);
            }

            return brands;
        }

        public static List<Brand> GetBrandsForSortF(int sortId)
        {
            string cacheKey = string.Format("brands-sortf:{0}", sortId);

            List<Brand> brands = MCache.Get(cacheKey) as List<Brand>;
            if (brands == null)
            {
                brands = ProductManager.Instance().GetBrandsForSortF(sortId);

                MCache.Insert(cacheKey, brands);
            }

            return brands;
        }

        public static List<Brand> GetBrands(int parentId)
        {
            // For example, a parentId of 4 gives the key "brands-4".
            string cacheKey = string.Format("brands-{0}", parentId);

            List<Brand> brands = MCache.Get(cacheKey) as List<Brand>;
            if (brands == null)
            {
                brands = ProductManager.Instance().GetBrands(parentId);

                MCache.Insert(cacheKey, brands);
            }

            return brands;
        }

        public static ObjectSet GetBrands(string word, int pageIndex, int pageSize)
        {
            // Word-search results are keyed by word, page and size, for example "Brands-red-1-10".
            string cacheKey = string.Format("Brands-{0}-{1}-{2}", word, pageIndex, pageSize);

            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;

            if (os == null)
            {
                os = ProductManager.Instance().GetBrands(word, pageIndex, pageSize);
               
                MCache.Insert(cacheKey, os);
            }

            return os;
        }

        /// <summary>
        /// For example, GetBrands(1, 10) reads the key "Brands--1--1--1-1-10".
        /// </summary>
        public static ObjectSet GetBrands(int pageIndex, int pageSize)
        {
            return GetBrands(-1, -1, -1, pageIndex, pageSize);
        }

        public static ObjectSet GetBrands(int sortId, int pageIndex, int pageSize)
        {
            return GetBrands(sortId, -1, -1, pageIndex, pageSize);
        }

        public static ObjectSet GetBrands(int sortId, int groupId, int pageIndex, int pageSize)
        {
            return GetBrands(sortId, groupId, -1, pageIndex, pageSize);
        }

        public static ObjectSet GetBrands(int sortId, int groupId, int recommendation, int pageIndex, int pageSize)
        {
            // For example, sortId 2, groupId -1, recommendation 1, page 1 and size 20 give
            // "Brands-2--1-1-1-20".
            string cacheKey = string.Format("Brands-{0}-{1}-{2}-{3}-{4}", sortId, groupId, recommendation, pageIndex, pageSize);

            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;

            if (os == null)
            {
                os = ProductManager.Instance().GetBrands(sortId, groupId, recommendation, pageIndex, pageSize);

                MCache.Insert(cacheKey, os);
            }

            return os;
        }

    }
}
