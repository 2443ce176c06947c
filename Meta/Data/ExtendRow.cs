/*
 * Holds one owner's extension field values as a dictionary keyed by column name, along with the
 * owner id, owner type and data type. The indexer falls back from a direct key lookup to the field
 * list, so a value can also be read by its display name. The typed getters turn any failure into a
 * fixed default.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Meta.Data
{
	/// <summary>
	/// 扩展数据行
	/// </summary>
	public class  ExtendRow:HybridDictionary
	{
        private int ownerId,datatype,ownerType;
        private List<ExtendField> fields;

        #region Params

        /// <summary>
        /// 拥有对象id
        /// </summary>
        public int OwnerId { get { return ownerId; } set { ownerId = value; } }

        /// <summary>
        /// 拥有对象类型
        /// </summary>
        public int OwnerType { get { return ownerType; } set { ownerType = value; } }
        /// <summary>
        /// 扩展数据主管类型
        /// </summary>
        public int DataType
        {
            get
            {
                return datatype;
            }
            set { datatype = value; }
        }
        /// <summary>
        /// 缓存扩展字段
        /// </summary>
        public List<ExtendField> Fields
        {
            get
            {
                // Loaded lazily from DataExtend for the current datatype, so DataType should be
                // set before the first read. Changing DataType afterwards does not reload the
                // list.
                if (fields == null)
                {
                    fields = DataExtend.GetFields(datatype);
                }
                return fields;
            }
            set { fields = value; }
        }
        #endregion


        #region methon

		/// <summary>
		/// 返回某个扩展字段的值
		/// </summary>
		public object this[string name]
		{
            get 
            {
                object o= base[name];
                // A miss is retried against each field's ExtendName or FieldName, ignoring case,
                // and the last matching field wins. For example, a field with FieldName f1 and
                // ExtendName Color makes this["color"] return the value stored under f1.
                if (o == null && Fields!=null) {//按照显示名称重新映射
                    foreach (ExtendField f in Fields) {
                        if (f.ExtendName.ToLower() == name.ToLower()||f.FieldName.ToLower()==name.ToLower())
                        {
                            o= base[f.FieldName];
                        }
                    }
                }
                return o;
            }
            set { base[name] = value; }
		}



		/// <summary>
		/// 返回整数值，失败返回-1
		/// </summary>
		public int GetInt(string name)
		{
			try
			{
				// A missing value, a null value or text that is not an integer all yield -1, so
				// that result looks the same as a stored -1.
				return int.Parse(this[name].ToString());
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 返回字符串值，失败返回空字符串
		/// </summary>
		public string GetString(string name)
		{
			try
			{
                return this[name].ToString();
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 返回日期值，失败返回当前时间
		/// </summary>
		public DateTime GetDateTime(string name)
		{
			try
			{
				return DateTime.Parse(this[name].ToString());
			}
			catch
			{
				// A missing or unparsable value yields the current time. Parsing uses the current
				// culture.
				return DateTime.Now;
			}
		}
		#endregion
	}
}
