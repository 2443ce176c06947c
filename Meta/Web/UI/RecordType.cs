#region
#endregion

namespace Meta.Web.UI
{
    /// <summary>
    /// 记录类型
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// 作者
        /// </summary>
        Author = 0,
        /// <summary>
        /// 来源
        /// </summary>
        Source,
        /// <summary>
        /// 关键词
        /// </summary>
        KeyWord,
        // 调用者使用的同义名称
        Text = KeyWord
    }
}
