namespace FendeVo
{
    /// <summary>
    /// 统计接口处理对象
    /// </summary>
    public interface IStatistic
    {
        /// <summary>
        /// 生成内容
        /// </summary>
        string HtmlText();

        /// <summary>
        /// 标题
        /// </summary>
        string Title();
    }
}
