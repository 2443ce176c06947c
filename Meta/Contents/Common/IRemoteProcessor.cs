namespace Meta.Contents.Common
{
    /// <summary>
    /// 远程处理接口
    /// </summary>
    public interface IRemoteProcessor
    {
        /// <summary>
        /// 调用本地处理程序(处理注册的异常)
        /// </summary>
        /// <param name="typeKey">类型名称</param>
        /// <param name="method">方法名称</param>
        /// <param name="args">方法参数</param>
        object Invoke(string typeKey, string method, params object[] args);
    }
}
