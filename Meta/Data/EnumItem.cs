/*
 * Data dictionary item keyed by Id, with a Code, the dictionary type it belongs to and a parent
 * link that builds a tree.
 */
namespace Meta.Data
{
	/// <summary>
	/// 数据字典的类
	/// </summary>
	public class EnumItem
	{
        /// <summary>
        /// Starts at -1, the value the parent-chain walk treats as having no parent.
        /// </summary>
        int parentid = -1;
		int id;
		string code;
        /// <summary>
        /// 唯一
        /// </summary>
		[PropertyAttribute(true,true,"")]
		public int Id{get{return id;} set{id=value;}}
        /// <summary>
        /// 编码
        /// </summary>
		public string Code{get{return code;} set{code=value;}}
        /// <summary>
        /// 父项目id
        /// </summary>
        public int ParentId { get { return parentid; } set { parentid = value; } }

        string enumType;
        /// <summary>
        /// 所属字典类型
        /// </summary>
        public string EnumType { get { return enumType; } set { enumType = value; } }
	}
}
