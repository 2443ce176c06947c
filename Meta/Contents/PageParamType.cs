using System;

namespace Meta.Contents {
	/// <summary>
	/// 参数类型
	/// 字符
	/// 枚举，自定义字符标识，定义在配置中
	/// XML列表，定义特定的XML格式
	/// </summary>
	public enum PageParamType {		
        /// <summary>
        /// 未指定
        /// </summary>
        None,
		/// <summary>
		/// 数值型列表
		/// </summary>
		ValueList,
		/// <summary>
		/// 枚举类型列表，第一个字母标识索引，后面的是参数值，如E=1|2|3|4|5
		/// </summary>
		EnumList,
		/// <summary>
		/// 类型，后跟操作码，操作码默认为EQ
		/// </summary>
        Type
	}
}
