/*
 * Entry point for product data. A static constructor resolves one IProductDataProvider, and the
 * static query methods wrap its calls in MCache lookups keyed by all their arguments. Create,
 * Update and Delete go through Contents.Access rather than the provider. As an ISidedataProvider
 * instance, the class also returns the brand list and saves brands, calling the provider directly
 * without the Brands cache.
 */
using System.Collections;
using System.Collections.Generic;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration; 
using Meta.Portal;
using FendeVo;
using Meta.Portal.Channels;




namespace FendeVo.Products
{
    /// <summary>
    /// 商品管理器
    /// </summary>
    public class ProductManager: ISidedataProvider
    {
        /// <summary>
        /// Name under which the provider is looked up, both in MCache and in ProviderManager.
        /// </summary>
        public static readonly string DataProviderName = "ContentDataProvider";
        private static IProductDataProvider _defaultInstance = null;

        /// <summary>
        /// Runs once, before the class is first used, so every static member sees the provider
        /// resolved here.
        /// </summary>
        static ProductManager()
        {
            CreateDefaultProvider();
        }

        public static IProductDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            // A provider already cached under DataProviderName is reused. Otherwise
            // ProviderManager creates one and it is stored with MCache.Max.
            _defaultInstance = MCache.Get(DataProviderName) as IProductDataProvider;

            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance(ProductManager.DataProviderName) as IProductDataProvider;

                MCache.Max(DataProviderName, _defaultInstance);
            }
        }

        #region ISidedataProvider Members

        /// <summary>
        /// Copies the brands with parent -1, read straight from the provider, into an ArrayList.
        /// </summary>
        public ArrayList GetSidedata()
        {
            List<Brand> brands = _defaultInstance.GetBrands(-1);
            ArrayList brandsources = new ArrayList();
            foreach (Brand brand in brands)
            {
                brandsources.Add(brand);
            }

            return brandsources;
        }

        /// <summary>
        /// The content must be a Brand, or the cast throws InvalidCastException. It is saved as an
        /// update every time.
        /// </summary>
        public void Save(IContent content)
        {
            _defaultInstance.BrandAccess((Brand)content, ObjectAction.Update);
        }

        #endregion

        #region Core
        /// <summary>
        /// Returns the result that Contents.Access gives for the create action.
        /// </summary>
        public static int Create(Product product)
        {
            return Contents.Access(product, ObjectAction.Create);
        }

        public static void Update(Product product)
        {
            Contents.Access(product, ObjectAction.Update);
        }

        public static void Delete(Product product)
        {
            Contents.Access(product, ObjectAction.Delete);
        }

        #endregion

        #region Promotion Core
        public static ObjectSet GetPromotionProducts(int brandId, int sortId, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            // sortOrder enters the key through its ToString text, like the other arguments.
            string cacheKey = string.Format("Products-Promotion-{0}-{1}-{2}-{3}-{4}", brandId, sortId, pageIndex, pageSize, sortOrder);

            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;

            if (os == null)
            {
                os = ProductManager.Instance().GetPromotionProducts(brandId, sortId, pageIndex, pageSize, sortOrder);

                MCache.Insert(cacheKey, os);
            }

            return os;
        }
        #endregion

        #region Product Core
        public static ObjectSet GetProducts(int channelID, int brandId, int sortId, int recommendation, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            // For example, channel -1, brand 7, sort -1, recommendation -1, page 1 and size 10
            // give "contents-Products--1-7--1--1-1-10-" followed by the sort-order text.
            string cacheKey = string.Format("contents-Products-{0}-{1}-{2}-{3}-{4}-{5}-{6}", channelID, brandId, sortId, recommendation, pageIndex, pageSize, sortOrder.ToString());

            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;

            if (os == null)
            {
                os = ProductManager.Instance().GetProducts(channelID, brandId, sortId, recommendation, pageIndex, pageSize, sortOrder);

                MCache.Insert(cacheKey, os);
            }

            return os;
        }

        public static ObjectSet GetProducts(int sortId, string priceInterval, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            // Price-interval queries share the "contents-Products-" prefix but have five parts:
            // sort, interval text, page, size and sort order.
            string cacheKey = string.Format("contents-Products-{0}-{1}-{2}-{3}-{4}", sortId, priceInterval, pageIndex, pageSize, sortOrder.ToString());

            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;

            if (os == null)
            {
                os = ProductManager.Instance().GetProducts(sortId, priceInterval, pageIndex, pageSize, sortOrder);

                MCache.Insert(cacheKey, os);
            }

            return os;    
        }

        public static ObjectSet Search(int channelID, int brandId, string keyWord, decimal minPrice, decimal maxPrice, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            // The "search" segment keeps search results apart from plain product lists. The
            // keyword and both price bounds are part of the key.
            string cacheKey = string.Format("contents-Products-search-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", channelID, brandId, keyWord, minPrice, maxPrice, pageIndex, pageSize, sortOrder.ToString());

            ObjectSet os = MCache.Get(cacheKey) as ObjectSet;

            if (os == null)
            {
                os = ProductManager.Instance().Search(channelID, brandId, keyWord, minPrice, maxPrice, pageIndex, pageSize, sortOrder);

                MCache.Insert(cacheKey, os);
            }

            return os;
        }

        public static List<Product> GetProducts(string suitName)
        {
            // Suit lists are keyed by suit name alone, as "contents-Products-suit-" followed by
            // the name.
            string cacheKey = string.Format("contents-Products-suit-{0}",suitName);

            List<Product> os = MCache.Get(cacheKey) as List<Product>;

            if (os == null)
            {
                os = ProductManager.Instance().GetProducts(suitName);

                MCache.Insert(cacheKey, os);   
            }

            return os;
        }


        #endregion
    }
}
