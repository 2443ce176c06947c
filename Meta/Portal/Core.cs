using System;

namespace Meta.Portal
{
    /// <summary>
    /// Rule for naming content folders; None means the default date rule.
    /// </summary>
    public enum DirectoryRule
    {
        /// <summary>
        /// 默认时间规则
        /// </summary>  
        None = 0,
        /// <summary>
        /// 年
        /// </summary>
        Year = 1,
        /// <summary>
        /// 月
        /// </summary>
        Month = 2,
        /// <summary>
        /// 天
        /// </summary>
        Day = 3,
        /// <summary>
        /// 作者
        /// </summary>
        Author = 4
    }


#if OLDER_COPY // IObjectProvider is built from Meta/Generating/IObjectProvider.cs
    /// <summary>
    /// Returns a plain object, so callers must cast it.
    /// </summary>
    public interface IObjectProvider
    {
        object GetObject();
    }
#endif

    /// <summary>
    /// 解析器接口
    /// </summary>
    public interface IInterpreter
    {
        /// <summary>
        /// 标签属性容器
        /// </summary>
        Template Template { get; set; }
        /// <summary>
        /// 添加标签属性
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        void AddAttribute(string name, string value);
        /// <summary>
        /// 输出解析结果
        /// </summary>
        /// <returns></returns>
        string Render();
        /// <summary>
        /// 获取解析器索引值
        /// </summary>
        int Index { get; }
        /// <summary>
        /// 获取或设置解析表达式
        /// </summary>
        string Expression { get; set; }
    }
    /// <summary>
    /// 解析器工厂接口
    /// </summary>
    public interface IInterpretCreater
    {
        /// <summary>
        /// 创建解析器
        /// </summary>
        /// <param name="paremsText"></param>
        /// <returns></returns>
        IInterpreter CreateInterpreter(string paremsText);
        /// <summary>
        /// 创建解析器
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="paremsText"></param>
        /// <returns></returns>
        IInterpreter CreateInterpreter(string attributes, string paremsText);
    }

    /// <summary>
    /// Values are fixed explicitly at 0 and 1.
    /// </summary>
    public enum DisplayType
    {
        None = 0,
        Channel = 1
    }

    /// <summary>
    /// Values are implicit: Create 0, Delete 1, Update 2. Inserting a member renumbers the members
    /// after it. ChannelOperate assigns a new SortOrder only on Create.
    /// </summary>
    public enum Operate
    {
        /// <summary>
        /// 创建栏目
        /// </summary>
        Create,
        /// <summary>
        /// 删除栏目
        /// </summary>
        Delete,
        /// <summary>
        /// 更新栏目
        /// </summary>
        Update

    }
}
