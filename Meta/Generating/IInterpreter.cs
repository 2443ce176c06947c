namespace Meta.Generating
{
    /// <summary>
    /// 解释器接口，解释器是模板语言中 $标签name=value{ ........	}$ 元素的一个代理，它可以负责处理标签解析后如何转换，这样就可以实现解析化层，解释化层转换的目的
    /// </summary>
    public interface IInterpreter
    {
        /// <summary>
        /// 设置或获取父解释器，因为标签可能是嵌套的
        /// </summary>
        object Parent { get; set;}

        /// <summary>
        /// 为标签元素添加属性，供外部调用
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        void AddAttribute(string name, string value);

        /// <summary>
        /// 功能函数，调用方法生成页面
        /// </summary>
        /// <returns></returns>
        string Render();

        /// <summary>
        /// 索引，一般设置为 标签行数与行内标签数生成的一个值，只要确保标签的唯一性质就可以
        /// </summary>
        int Index { get; }

        /// <summary>
        /// (标签)解释器可以包含，标签是如何生成生成器的。可以这样理解。
        /// </summary>
        string Expression { get; set; } // 生成器表达式
    }
}
