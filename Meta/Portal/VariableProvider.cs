/*
 * Exposes one process-wide VariableProvider, resolved once by the static constructor. It is taken
 * from Meta.MCache under the name VariableProvider, or else from the configured ProviderManager,
 * and is then stored back in the cache. Subclasses supply variable values and the current template
 * theme.
 */
using System.Collections.Specialized;

namespace Meta.Portal
{
    /// <summary>
    /// 变量Provider
    /// </summary>
    public abstract class VariableProvider
    {
        public static readonly string ProviderName = "VariableProvider";
        private static VariableProvider _defaultInstance = null;
        public abstract string GetVariableValue(string definition, NameValueCollection param);
        public abstract string CurrentTemplateTheme(string def);
        static VariableProvider()
        {
            CreateDefaultProvider();
        }

        public static VariableProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultProvider()
        {
            _defaultInstance = Meta.MCache.Get(ProviderName) as VariableProvider;
            // If neither the cache nor ProviderManager yields a VariableProvider, Instance returns
            // null.
            if (_defaultInstance == null)
            {
                _defaultInstance = Meta.Web.Configuration.ProviderManager.Instance(ProviderName) as VariableProvider;
                Meta.MCache.Max(ProviderName, _defaultInstance);
            }
        }
    }
}
