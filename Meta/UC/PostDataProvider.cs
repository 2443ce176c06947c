/*
 * Supplies one shared IPost data provider. The static constructor runs CreateDefaultProvider once
 * per AppDomain. That method first tries MCache under "PostDataProvider" and otherwise gets the
 * provider from ProviderManager and stores it with MCache.Max. Instance then returns that same
 * object on every call.
 */
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.UC
{
    /// <summary>
    /// 社区数据提供器
    /// </summary>
    public class PostDataProvider
    {
        public static readonly string DataProviderName = "PostDataProvider";
        private static IPost _defaultInstance = null;

        static PostDataProvider()
        {
            CreateDefaultProvider();
        }

        public static IPost Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            _defaultInstance = MCache.Get(DataProviderName) as IPost;
            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance(DataProviderName) as IPost;
                MCache.Max(DataProviderName , _defaultInstance);
            }
        }
    }
}
