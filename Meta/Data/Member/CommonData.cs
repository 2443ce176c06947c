/*
 * CommonData is a DataSet holding a single DataTable named after a database table. The table's
 * columns and primary key are built from Field metadata, which is either loaded through
 * Access.Fields or passed in by the caller. DefaultTable, Count, the indexer, NewRow, AddRow,
 * Delete and Insert all work on that one table through _Table. The deserialization constructor
 * points _Table at the first restored table so these members still work after serialization.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.Serialization;

namespace Meta.Data.Member {

	
	
	/// <summary>
	/// 这个类封装了对DataTable的访问操作
	/// </summary>
	[Serializable]
	public class CommonData : DataSet 
	{
		/// <summary>
		/// 设置或者获取数据库表的名字
		/// </summary>
		public readonly string TableName ;

		/// <summary>
		/// 设置或者获取数据库表所有字段信息
		/// </summary>
		private FieldCollection _fields;

		/// <summary>
		/// 表对象
		/// </summary>
		private DataTable _Table ;
		#region  构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tbName">数据库表名</param>
		public CommonData(string tbName)
		{
			TableName=tbName;
			// Get_Fields stores the loaded metadata in _fields as a side effect, so both
			// constructors leave _fields set.
			BuildDataTable(Get_Fields(tbName));
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tbName">数据库表名</param>
		/// <param name="fields">表字段集合</param>
		public CommonData(string tbName,FieldCollection fields)
		{
			TableName=tbName;
			BuildDataTable(fields);
			_fields=fields;
		}

		/// <summary>
		/// 反序列化构造函数
		/// </summary>
		/// <param name="info">序列化信息</param>
		/// <param name="context">流上下文</param>
		protected CommonData(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// If the restored DataSet has no tables, _Table stays null, and Count, the indexer and
			// the row methods then throw NullReferenceException.
			if(this.Tables.Count>0)
				_Table=this.Tables[0];
		}
		#endregion

		#region 内部方法

		/// <summary>
		/// 获取表名为tbName的字段集合
		/// </summary>
		/// <param name="tbName">数据库表名</param>
		/// <returns>数据库表字段集合</returns>
		private FieldCollection Get_Fields(string tbName)
		{
			Access.Fields fields=new Access.Fields();
			_fields=fields.GetFields(tbName);
			return _fields;
		}

		/// <summary>
		/// 创建表
		/// </summary>
		/// <param name="fields">数据库表字段集合</param>
		private void BuildDataTable(FieldCollection fields)
		{
			_Table=new DataTable(TableName);
			DataColumnCollection dcols= _Table.Columns;
			ArrayList primaryKeys=new ArrayList();
			foreach(Field fls in fields)
			{
				// Each column takes the field's name and the CLR type that Util.GetType maps from
				// its DbType.
				DataColumn dc=new DataColumn(fls.Name,Util.GetType(fls.DbType));	
				dcols.Add(dc);
				if(fls.IsPk)
					primaryKeys.Add(dc);
			}
			// Several key fields make a composite key, and no key fields make an empty key. Once a
			// key is set, adding a row with duplicate key values throws ConstraintException.
			_Table.PrimaryKey=(DataColumn[])primaryKeys.ToArray(typeof(DataColumn));
			this.Tables.Add(_Table);
		}
		#endregion

		#region 公用方法

		/// <summary>
		/// 获取当前DataSet的默认表对象,一般情况返回的都是第一个数据表
		/// </summary>
		public DataTable DefaultTable
		{
			get 
			{ 
				return _Table;
			}
		}

		/// <summary>
		/// 获取数据集（CommonData）中的记录数目
		/// </summary> 
		public int Count
		{
			get
			{
				return _Table.Rows.Count;
			}
		}

		/// <summary>
		/// 获取当前表中的一行
		/// </summary>
		/// <param name="index">行索引</param>
		public DataRow this[int index]
		{
			get 
			{ 
				return _Table.Rows[index];
			}
		}

		/// <summary>
		/// 新建一行数据
		/// </summary>
		/// <returns>返回新行</returns>
		public DataRow NewRow()
		{
			return _Table.NewRow();
		}

		/// <summary>
		/// 在DefaultTable添加一行
		/// </summary>
		/// <param name="row"></param>
		public void AddRow(DataRow row)
		{
			try
			{
				_Table.Rows.Add(row);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 删除指定索引行
		/// </summary>
		/// <param name="index"></param>
		public void Delete(int index)
		{
			try
			{
				// DataRow.Delete removes a newly added row at once. Other rows are only marked
				// Deleted until AcceptChanges, and Count still includes them until then.
				_Table.Rows[index].Delete();
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// 插入一行记录
		/// </summary>
		/// <param name="pval">插入值</param>
		public void Insert(params object[] pval)
		{
			DataRow row=NewRow();
			try
			{
				
				// Values fill columns by position, and values beyond the column count are ignored.
				// With 3 columns, Insert(1,"a") sets columns 0 and 1 and leaves column 2 as
				// DBNull.
				for(int i=0;i<pval.Length&& i<_Table.Columns.Count ;i++)
				{
					row[i]=pval[i];
				}
				AddRow(row);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		#endregion
	}
}
