namespace Meta.Data
{
    /// <summary>
    /// 插件数据操作类(SQL Server)
    /// </summary>
    public class PluginDataProvider : Meta.Plugin.PluginDataProvider
    {
    }
}
