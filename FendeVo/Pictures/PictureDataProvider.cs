/*
 * Holds one process-wide IPictureDataProvider under the "ContentDataProvider" name, which is
 * resolved once in the static constructor.
 */
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace FendeVo.Pictures
{
    public abstract class PictureDataProvider
    {
        public static readonly string DataProviderName = "ContentDataProvider";

        static PictureDataProvider()
        {
            CreateDefaultProvider();
        }

        private static IPictureDataProvider _defaultInstance = null;

        public static IPictureDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            // A cached instance is reused first; only on a miss is the provider manager asked, and
            // its result is cached, even if the cast gave null.
            _defaultInstance = MCache.Get(DataProviderName) as IPictureDataProvider;
            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance(DataProviderName) as IPictureDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }
    }
}
