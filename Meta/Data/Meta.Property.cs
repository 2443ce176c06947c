/*
 * Attribute that marks entity properties with mapping and display metadata. It records whether a
 * property maps to a column, is the primary key or an identity column, appears in lists or
 * queries, and its caption, dictionary type and width. Each constructor sets only the options it
 * takes and leaves the rest at their field defaults, so a property is mapped and shown unless
 * stated otherwise. GetAttInfo reads the attribute from a PropertyInfo and falls back to a default
 * instance when none is present.
 */
using System;
using System.Reflection;

namespace Meta.Data
{
    /// <summary>
    /// 字段属性类
    /// </summary>
    public class PropertyAttribute : Attribute
	{

		/// <summary>
		/// Defaults for any option a constructor leaves unset: not a key, not identity, not
		/// queried, mapped, shown, width 0, no dictionary type and an empty caption.
		/// </summary>
		private bool primaryKey;
		private bool identity;
        private bool query;
        private bool field = true;
        private string enumType = null;
        private string caption = "";
        private bool view = true;
        private int width;
        /// <summary>
        /// 构造函数
        /// </summary>
        public PropertyAttribute() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="f"></param>
        public PropertyAttribute(bool f) { field = f; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="v"></param>
        /// <param name="q"></param>
        /// <param name="f"></param>
        public PropertyAttribute(bool v, bool q, bool f) { view = v; query = q; field = f; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pk"></param>
        /// <param name="id"></param>
        public PropertyAttribute(bool pk, bool id)
        {
			// This form sets only key and identity; the caption stays empty.
			primaryKey = pk;
			identity = id;
		}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pk"></param>
        /// <param name="id"></param>
        /// <param name="cpt"></param>
        public PropertyAttribute(bool pk, bool id, string cpt)
        {
            // The caption goes through ResourceLoader.Replace once, at construction, and the
            // replaced text is what Caption returns.
            caption = ResourceLoader.Replace(cpt);
			primaryKey = pk;
			identity = id;
		}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pk"></param>
        /// <param name="id"></param>
        /// <param name="cpt"></param>
        public PropertyAttribute(bool pk, bool id, string cpt, bool v, bool q, string etype, int w)
        {
            // Sets every option except field, which stays true.
            caption = ResourceLoader.Replace(cpt);
			primaryKey = pk;
			identity = id;
            view = v;
            query = q;
            enumType = etype;
            width = w;
		}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cpt"></param>
        /// <param name="q"></param>
        /// <param name="etype"></param>
        /// <param name="w"></param>
        public PropertyAttribute(string cpt, bool q, string etype, int w)
        {
            // Sets caption, query, dictionary type and width. Key and identity stay false, and
            // view and field stay true.
            caption = ResourceLoader.Replace(cpt);
            query = q;
            enumType = etype;
            width = w;
        }


        /// <summary>
        /// 显示宽度
        /// </summary>
        public int Width { get { return width;} }
        /// <summary>
        /// 显示列表
        /// </summary>
        public bool View {get{return view;}}
		
        /// <summary>
        /// 查询字段
        /// </summary>
		public bool Query{get{return query;}}

        /// <summary>
        /// 字段名称
        /// </summary>
        public string Caption { get { return caption; } }

        /// <summary>
        /// 枚举类型CodeType
        /// </summary>
        public string EnumType { get { return enumType; } }
		
        /// <summary>
        /// 是否主键
        /// </summary>
		public bool PrimaryKey{get{return primaryKey;}}
		
        /// <summary>
        /// 是否关系映射字段
        /// </summary>
		public bool Field{get{return field;}}
		
        /// <summary>
        /// 是否自动增长列
        /// </summary>
		public bool Identity{get{return identity;}}


        /// <summary>
        /// 得到一个字段的属性
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static PropertyAttribute GetAttInfo(PropertyInfo info)
        {
            // Inherited attributes are not searched, because the second argument is false.
            Attribute[] attributes = Attribute.GetCustomAttributes(info, false);


            foreach (Attribute a in attributes)
            {
                // The exact type is compared, so an attribute derived from PropertyAttribute is
                // not matched. The first match found is returned.
                if (a.GetType() == typeof(PropertyAttribute))
                {
                    return a as PropertyAttribute;
                }
            }
            // A property without the attribute gets a fresh default instance, never null, so it
            // counts as mapped and shown.
            return new PropertyAttribute();
        }
	}
}
