namespace Meta.Controls
{
    /// <summary>
    /// LinkageList 的数据源. 值 "-1" 表示未选
    /// </summary>
    public interface ILinkageDataSource
    {
        /// <summary>
        /// 与 val 同级的各项 (val 为 "-1" 时为第一级)
        /// </summary>
        object GetList(string val);

        /// <summary>
        /// val 的下级各项
        /// </summary>
        object GetChildList(string val);
    }
}
