namespace Meta.Generating
{
    /// <summary>
    /// 对象提供者
    /// </summary>
    public interface IObjectProvider
    {
        /// <summary>
        /// 返回要获取的对象
        /// </summary>
        /// <returns></returns>
        object GetObject();
    }
}
