namespace Meta.Controls
{
    /// <summary>
    /// 表单输入控件的统一取值接口: 编辑器按属性名找到控件后经 Value 读写值
    /// </summary>
    public interface IValue
    {
        /// <summary>
        /// 获取或设置值
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// 添加参数 (如扩展字段的输入参数 "typecode=x")
        /// </summary>
        void SetParam(object o);
    }
}
