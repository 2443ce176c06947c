namespace FendeVo
{
	/// <summary>
	/// input标签类型
	/// </summary>
	public enum InputType
	{
		/// <summary>
		/// 输入文本框
		/// </summary>
		TextBox,
		/// <summary>
		/// 列表
		/// </summary>
		List,
		/// <summary>
		/// CHECKBOX
		/// </summary>
		CheckBox,
		/// <summary>
		/// 选择列表
		/// </summary>
		CheckBoxList,
		/// <summary>
		/// 图片
		/// </summary>
		Image,
	}
}
