/*
 * Resolves the single IAdvertDataProvider once, when the type is first used, and hands it out
 * through Instance. The provider named "ModuleDataProvider" is taken from the cache if it is
 * there; otherwise ProviderManager creates it and it is stored with MCache.Max.
 */
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta;

namespace Meta.Web.Adverts
{
    /// <summary>
    ///后台数据库访问类，用于对广告的数据操作 
    /// </summary>
    public abstract class AdvertDataProvider
    {
        public static readonly string DataProviderName;

        static AdvertDataProvider()
        {
            DataProviderName = "ModuleDataProvider";
            _defaultInstance = null;
            CreateDefaultProvider();
        }

        public static IAdvertDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            _defaultInstance = MCache.Get(AdvertDataProvider.DataProviderName) as IAdvertDataProvider;
            if(_defaultInstance==null)
            {
                _defaultInstance = ProviderManager.Instance(AdvertDataProvider.DataProviderName) as IAdvertDataProvider;
                MCache.Max(AdvertDataProvider.DataProviderName, _defaultInstance);
            }
        }

        /// <summary>
        /// Static field initializers run before the static constructor body, so this null is set
        /// first and then replaced by CreateDefaultProvider.
        /// </summary>
        private static IAdvertDataProvider _defaultInstance = null;
    }

}
