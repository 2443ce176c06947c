/*
 * Resolves one ILinkDataProvider in the static constructor, and Instance() hands out that same
 * reference. It first looks in MCache under "ModuleDataProvider", then asks ProviderManager and
 * stores the result with MCache.Max. If neither source yields an ILinkDataProvider, the as casts
 * leave the field null and Instance returns null.
 */
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Common;

namespace Meta.Web.Links
{
    /// <summary>
    /// Provider基类
    /// </summary>
    public abstract class LinkDataProvider
    {
        public static readonly string DataProviderName = "ModuleDataProvider";

        private static ILinkDataProvider _defaultInstance = null;

        static LinkDataProvider()
        {
            CreateDefaultProvider();
        }

        /// <summary>
        /// 获取默认实现
        /// </summary>
        public static ILinkDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// 创建默认实现
        /// </summary>
        private static void CreateDefaultProvider()
        {
            _defaultInstance = MCache.Get(DataProviderName) as ILinkDataProvider;

            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance(DataProviderName) as ILinkDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }
    }
}
