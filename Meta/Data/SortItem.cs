/*
 * Holds one sort column and its direction, and renders them as an SQL ORDER BY fragment.
 */
namespace Meta.Data
{
    public class SortItem
    {
        string fieldName;
        bool _desc;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }
		public bool Desc
		{
			get { return _desc; }
			set { _desc = value; }
		}

        

        public SortItem() { }
        public SortItem(string field) {
            fieldName = field;
        }

        public SortItem(string field,bool desc)
        {
            fieldName = field;
            _desc = desc;
        }

        /// <summary>
        /// 转换为sql表达式
        /// </summary>
        /// <returns></returns>
        public string ToExpression()
        { 
           // The field name is used as given. A descending item gets " desc" appended; otherwise
           // nothing is added, so ascending relies on the database default. For example, ("name",
           // true) gives "name desc".
           string s = fieldName;
            if (_desc) s+=" desc";
           return s;
        }

    }
}
