/*
 * Holds the single plugin data provider. The static constructor resolves the provider registered
 * under "PluginDataProvider" once, before any static member is first used. Instance returns that
 * object, or null if what DataHelper returned is not a PluginDataProvider.
 */
using System;
using Meta.Data;
namespace Meta.Plugin
{
    	/// <summary>
    	/// PluginDataProvider 的摘要说明
    	/// </summary>
    	public abstract class PluginDataProvider
        {

            public static readonly String DataProviderName = "PluginDataProvider";

            private static PluginDataProvider _defaultInstance = null;
            static PluginDataProvider()
            {
                CreateDefaultProvider();
            }
            public static PluginDataProvider Instance()
            {
                return _defaultInstance;
            }
            private static void CreateDefaultProvider()
            {
                // The as cast turns a missing or mismatched provider into null, not an exception.
                _defaultInstance = DataHelper.GetProvider(DataProviderName) as PluginDataProvider;
            }
            protected PluginDataProvider()
            {

            }
    	}
}
