/*
 * Describes one column: its name, owning table, SQL type, size, key and identity flags, a sort
 * position, and an optional function text that FieldCollection.ToSqlText places in front of the
 * qualified column name. Only code in the same assembly can create a Field or change its schema
 * properties, while SortOrder and Function stay writable by any caller.
 */
using System.Data;
using System.Data.SqlClient;

namespace Meta.Data
{
	public class Field
	{
		private string _name;
		private string _tableName;
		private SqlDbType _dbType;
		private bool _isIdentity;
		private bool _isPk;
		private int _size;
		private int _sortOrder;
        private string _function;

		public string Name
		{
			get{return _name;}
			internal set{_name=value;}
		}

		public string TableName
		{
			get{return _tableName;}
			internal set{_tableName=value;}
		}

		public 	SqlDbType DbType
		{
			get{return _dbType;}
			internal set{_dbType = value;}
		}

		public bool IsIdentity
		{
			get{return _isIdentity;}
			internal set{_isIdentity = value;}
		}

		public bool IsPk
		{
			get{return _isPk;}
			internal set{_isPk = value;}
		}

		/// <summary>
		/// IsPK and PRECISION are read-only aliases over the same fields as IsPk and Size, so each
		/// pair always returns the same value.
		/// </summary>
		public bool IsPK { get { return _isPk; } }

		public int PRECISION { get { return _size; } }

		public int Size
		{
			get{return _size;}
			internal set{_size = value;}
		}

		public int SortOrder
		{
			get{return _sortOrder;}
			set{_sortOrder = value;}
		}

        /// <summary>
        /// 通常放置组合函数的结果，该结果不保存。
        /// </summary>
        public string Function
        {
            get { return _function; }
            set { _function = value; }
        }

		/// <summary>
		/// Leaves SortOrder at zero; the second overload takes it as an argument.
		/// </summary>
		internal Field(string name, bool isPk, bool isIdentity, SqlDbType type, int size,string tname)
		{
			_name = name;
			_dbType = type;
			_isIdentity = isIdentity;
			_isPk = isPk;
			_size = size;
			_sortOrder = 0;
			_tableName=tname;
		}

		internal Field(string name, bool isPk, bool isIdentity, SqlDbType type, int size,string tname, int sortOrder)
		{
			_name = name;
			_dbType = type;
			_isIdentity = isIdentity;
			_isPk = isPk;
			_size = size;
			_sortOrder = sortOrder;
			_tableName=tname;
		}
	}
}
