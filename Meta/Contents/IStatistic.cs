/*
 * Contract for statistic plugins that supply an HTML fragment and a title.
 */
namespace Meta.Contents
{
    /// <summary>
    /// 统计混合插件接口
    /// </summary>
    public interface IStatistic
    {
        string HtmlText();
        string Title();
    }

}
