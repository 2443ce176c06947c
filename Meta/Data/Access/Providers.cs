/*
 * Generates and runs SQL for one table described by a FieldCollection, optionally joined to
 * others. Only the constructor that takes just a table name reads all fields and leaves writes
 * allowed; the field-name and Field constructors and Join make the provider read-only, so Delete,
 * Insert and both Update overloads throw. Every GetData builds a select, sets it as the inherited
 * adapter's SelectCommand and fills a new CommonData. Writes either run text SQL on
 * dataConnection, opening and closing it per call, or, in Update(CommonData), hand the adapter
 * cached commands built from the same fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Meta.Data.Member;

namespace Meta.Data.Access
{
	/// <summary>
	/// 数据提供者类，所有的对数据的修改，添加，读取，删除等在这里完成.
	/// </summary>
	internal class Providers :Base
	{
		/// <summary>
		/// 表名
		/// </summary>
		private string _tableName;

		/// <summary>
		/// 字段集合
		/// </summary>
		private FieldCollection _fields;

		/// <summary>
		/// 表集合
		/// </summary>
		private TableCollection _tables;

		/// <summary>
		/// Checked first by every write method.
		/// </summary>
		private bool _isReadOnly;

		/// <summary>
		/// 字段集合
		/// </summary>
		public FieldCollection Columns
		{
			get 
			{
				return _fields;
			}

		}

		/// <summary>
		/// 获取表结构
		/// </summary>
		public TableCollection Tables
		{
			get 
			{
				return _tables;
			}
		}

		public bool IsReadOnly
		{
			get 
			{
				return _isReadOnly;
			}
		}

		#region 命令
		/// <summary>
		/// Each of these three commands is built on first use by its Get...Command method and
		/// reused by every later Update(CommonData).
		/// </summary>
		private SqlCommand insertCmd;

		private SqlCommand updateCmd;

		private SqlCommand deleteCmd;
		#endregion


		#region 构造函数
		/// <summary>
		/// 默认创建表
		/// </summary>
		/// <param name="tbName">表名</param>
		public Providers(string tbName)
		{
			try
			{
				_isReadOnly=false;
				_tableName=tbName;
				// Mapping the adapter's default source table name Table to the table name makes
				// Fill store rows under that name, which Update(CommonData) passes back.
				dataAdapter.TableMappings.Add("Table",_tableName);
				_tables=new TableCollection();
				// The Fields object is disposed as soon as the column list has been read.
				using(Fields fields=new Fields())
				{
					_fields=fields.GetFields(_tableName);
				}
		
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tbname">表名</param>
		/// <param name="names">只想用到的字段名</param>
		public Providers(string tbname,params string[] names)
		{
			// Any chosen subset of columns makes the provider read-only.
			_isReadOnly=true;
			_tableName=tbname;
			dataAdapter.TableMappings.Add("Table",tbname);
			_fields=new FieldCollection();
			_tables=new TableCollection();

			Fields fields=new Fields();

			try
			{
				FieldCollection allfields=fields.GetFields(_tableName);
				foreach(string name in names)
				{
					Field f=allfields[name];
					_fields.Insert(f);
				}
			}
			finally
			{
                // Disposed in finally, so the Fields object is released even when a lookup throws.
                if(fields!=null) ((IDisposable)fields).Dispose();
			}
		}
		
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="tbname">表名</param>
		/// <param name="fields">字段集合</param>
		public Providers(string tbname,params Field[] fields)
		{
			_isReadOnly=true;
			_tableName=tbname;
			dataAdapter.TableMappings.Add("Table",tbname);
			_fields=new FieldCollection();
			_tables=new TableCollection();

			foreach(Field field in fields)
			{
				_fields.Insert(field);
			}
		}
		#endregion

		#region 表连接
		/// <summary>
		/// 连接另外一个表,连接后数据为只读
		/// </summary>
		/// <param name="tbname">表名</param>
		/// <param name="conditions">连接条件</param>
		/// <param name="fields">选择字段</param>
		public void Join(string tbname,string[] conditions,params Field[] fields)
		{
			// Joined data is read-only; the join condition goes to _tables, whose ToSqlText
			// GetSelectSql appends after the from table, and the chosen fields join the select
			// list.
			_isReadOnly=true;
			_tables.Add(tbname,conditions);
			foreach(Field field in fields)
			{
				_fields.Insert(field);
			}
		}
		#endregion

		#region 内置构造SQL
		//***************************SQL构造函数

		/// <summary>
		/// 负责拼凑出数据申明SQL语句
		/// </summary>
		/// <returns></returns>
		private string GetInsertSql()
		{
			string sql=string.Empty;
			string fieldnames=string.Empty;
			string returnid=string.Empty;

			// The identity key is left out of the column list and instead returns SCOPE_IDENTITY()
			// through its parameter; for example, fields Id (identity key), Name and Age give
			// insert into T (Name,Age) values( @Name,@Age)  SET @Id = SCOPE_IDENTITY().
			foreach(Field field in _fields)
			{
				if(field.IsPk && field.IsIdentity)
				{
					returnid=" SET @"+field.Name+" = SCOPE_IDENTITY()";
				}
				else
				{
					if(sql.Length>0)
					{
						sql+=",";
						fieldnames+=",";
					}
					sql+=field.Name;
					fieldnames+="@"+field.Name;
				}
			}

			string cmdText="insert into {0} ({1}) values( {2}) {3}";
			return String.Format(cmdText,_tableName,sql,fieldnames,returnid);
		}
		
		/// <summary>
		/// 建立基本命令输入
		/// </summary>
		/// <returns></returns>
		private SqlCommand GetInsertCommand()
		{
			if(insertCmd==null)
			{
				insertCmd=new SqlCommand( GetInsertSql(),dataConnection);
				SqlParameterCollection sqlparameters=insertCmd.Parameters;
				SqlParameter param=null;
				foreach(Field field in _fields)
				{
					// Each parameter takes its value from the row column of the same name; the
					// identity key's Output direction lets the adapter write the new key back into
					// the inserted row.
					param=new SqlParameter("@"+field.Name,field.DbType,field.Size,field.Name);
					if(field.IsPk && field.IsIdentity)
					{
						param.Direction=ParameterDirection.Output;
					}
					sqlparameters.Add(param);
				}				
			}
			return insertCmd;
		}

		/// <summary>
		/// 建立UPATE操作
		/// </summary>
		/// <returns>返回UPDATE语句</returns>
		private string GetUpdateSql()
		{
			string sql="";
			string pkCondition="";
			// Key fields form the where clause, joined by and, and the others form the set list;
			// for example, Id as key with Name and Age gives update T set Name =@Name,Age =@Age
			// where Id =@Id. With no key field, no where clause is added.
			foreach(Field field in _fields)
			{
				if(field.IsPk)
				{
					if(pkCondition.Length>0)
						pkCondition+=" and ";
					pkCondition+=field.Name+" =@"+field.Name;
				}
				else
				{					
					if(sql.Length>0)
						sql+=",";
					sql+=field.Name+" =@"+field.Name;
				}
			}

			if(pkCondition.Length>0)
				pkCondition=" where "+pkCondition;
			string cmdText="update {0} set {1} {2} ";
			return String.Format(cmdText,this._tableName,sql,pkCondition);
		}


		/// <summary>
		/// 建立UPDATE操作
		/// </summary>
		/// <returns></returns>
		private SqlCommand GetUpdateCommand()
		{
			if(updateCmd==null)
			{
				updateCmd=new SqlCommand(GetUpdateSql(),dataConnection);
				SqlParameterCollection sqlparameters=updateCmd.Parameters;
				SqlParameter param; 
				foreach(Field field in _fields)
				{						
					// Every field gets a parameter, key fields included, because the where clause
					// uses them.
					param=new SqlParameter("@"+field.Name,field.DbType,field.Size,field.Name);
					sqlparameters.Add(param);
				}
			}
			return updateCmd;
		}

		/// <summary>
		/// 构造删除语
		/// </summary>
		/// <returns></returns>
		private string GetDeleteSql()
		{
			string cmdText=" delete from {0} where {1}";
			string condition="";
			// For example, keys A and B give delete from T where A =@A and B =@B.
			foreach(Field field in _fields)
			{
				if(field.IsPk)
				{
					if(condition.Length>0)
						condition+=" and ";
					condition+=field.Name+" =@"+field.Name;
				}
				
			}
			return String.Format(cmdText,this._tableName,condition);
		}

		/// <summary>
		/// 构造删除命令
		/// </summary>
		/// <returns></returns>
		private SqlCommand GetDeleteCommand()
		{
			if(deleteCmd==null)
			{
				deleteCmd = new SqlCommand( GetDeleteSql(),dataConnection);
				SqlParameterCollection sqlparameters=deleteCmd.Parameters;
				SqlParameter param;
				foreach(Field field in _fields)
				{
					
					if(field.IsPk)
					{
						param=new SqlParameter("@"+field.Name,field.DbType,field.Size,field.Name);
						sqlparameters.Add(param);
					}
				}
			}
			return deleteCmd;
		}
		#endregion

		#region 构造select sql
		/// <summary>
		/// 构造select查询语句
		/// </summary>
		private string GetSelectSql()
		{
			// The result ends after the join clauses, so callers can append where, order by or
			// another join.
			string f=_fields.ToSqlText();
			f="select "+f+" from "+_tableName;
			f+=_tables.ToSqlText();
			return f;
		}
		
		/// <summary>
		/// 构造带top限制的select查询语句
		/// </summary>
		private string GetSelectSql(int top)
		{
			string condition=_fields.ToSqlText();
			// A top of zero or less gives no top clause; for example, top 5 gives select top 5
			// <columns> from T followed by the joins.
			if(top>0)
				condition="select top "+top.ToString()+" "+condition+" from "+_tableName;
			else
				condition="select "+condition+" from "+_tableName;
			condition+=_tables.ToSqlText();
			return condition;
		}
		#endregion

		#region 获取数据

		#region get1
		/// <summary>
		///  分页查询
		/// </summary>
		/// <param name="pageSize">每页记录数,默认10</param>
		/// <param name="pageIndex">当前页索引,从1开始</param>
		/// <param name="condition">查询条件，默认""</param>
		/// <param name="order">排序</param>
		/// <returns>返回 ds.Tables[0] or ds.Tables['你定义的表名'],Rows.Count==0 则查询失败 </returns>
		public CommonData GetData(int pageSize, int pageIndex, string condition,string order)
		{
			string f="";
			string fin="";
			string orcol="";
			string ks="";
			string sql ;
			string cmdText;
			string pageSql;

			// Each key field adds a column definition for #PageIndex (f), its bare name for the
			// insert list (fin), its table-qualified name for the select (orcol) and an equality
			// for joining back (ks).
			foreach(Field field in _fields)
			{
				if(field.IsPk)
				{
					if(f.Length>0)
					{
						f+=",";
						fin+=",";
						orcol+=",";
						ks+=" and ";
					}
					f+=field.Name+" "+field.DbType.ToString();
					// Only character types get a length; for example, an NVarChar key of size 20
					// becomes Code NVarChar(20), while an Int key is just Id Int.
					if(field.DbType==SqlDbType.Char || field.DbType==SqlDbType.NChar || field.DbType==SqlDbType.VarChar || field.DbType==SqlDbType.NVarChar)
						f+="("+field.Size.ToString()+")";
					fin+=field.Name;
					orcol+=field.TableName+"."+field.Name;
					ks+=field.TableName+"."+field.Name+"= #PageIndex."+field.Name;
				}
			}

			// This is the source for filling #PageIndex: the table, its joins, then the optional
			// filter and order; the order decides which rows get the lowest IndexId.
			cmdText=this._tableName + this._tables.ToSqlText();

			if(condition!=null && condition!=string.Empty)
				cmdText+=" where "+condition;
			if(order!=null && order!=string.Empty)
                cmdText+=" order by "+order;
				
			// The returned rows are the normal select joined to #PageIndex on every key, so only
			// keys numbered inside the page come back.
			sql=GetSelectSql()+" inner join #PageIndex on "+ks;

			// With pageSize 10 and pageIndex 3, ROWCOUNT 30 stops numbering after 30 rows, and the
			// bounds 20 and 31 keep IndexId 21 to 30; pageIndex 0 sets ROWCOUNT 0, which removes
			// the limit, and the upper bound of 1 then returns no rows.
			pageSql=
			@"           
            BEGIN
            DECLARE @PageLowerBound int 
            DECLARE @PageUpperBound int 
             
            DECLARE @RowsToReturn int
            SET @RowsToReturn = @PageSize * @PageIndex
            SET ROWCOUNT @RowsToReturn
          
            SET @PageLowerBound = @PageSize * ( @PageIndex - 1)  
            SET @PageUpperBound = @PageLowerBound + @PageSize + 1
            
            CREATE TABLE #PageIndex 
            ( 
                  IndexId int IDENTITY (1, 1) NOT NULL,
                  {0}
             ) 
          
           INSERT INTO #PageIndex ({1}) select {2} from {3} 

           {4} where #PageIndex.IndexID > @PageLowerBound AND #PageIndex.IndexID < @PageUpperBound  order by IndexID 
           
           END ";

			// The placeholders are: {0} key column definitions, {1} their names, {2} qualified
			// keys, {3} the source built above, {4} the joined select.
			cmdText=String.Format(pageSql,f,fin,orcol,cmdText,sql);
			CommonData cd = null;
			// Every GetData makes the same choice: a read-only provider passes its field list to
			// CommonData, while a writable one passes only the table name.
			if(IsReadOnly)
				cd = new CommonData(this._tableName,this._fields);
			else
				cd = new CommonData(this._tableName);
			SqlCommand cmd=new SqlCommand(cmdText, dataConnection);
			cmd.Parameters.Add("@PageSize",SqlDbType.Int).Value = pageSize;
			cmd.Parameters.Add("@PageIndex",SqlDbType.Int).Value = pageIndex;
			dataAdapter.SelectCommand=cmd;
			dataAdapter.Fill(cd);
		 
			return cd ;
		}
		#endregion
		

		/// <summary>
		/// 获取公用数据结构.
		/// </summary>
		/// <returns>返回CommonData</returns>
		public CommonData GetData()
		{
			CommonData data= null;
			if(IsReadOnly)
				data= new CommonData(this._tableName,this._fields);
			else
				data = new CommonData(this._tableName);
			dataAdapter.SelectCommand = new SqlCommand(GetSelectSql(),dataConnection);
			dataAdapter.Fill(data);
			return data;
		}
		
		/// <summary>
		/// 获得数据结构中的某些数据 注意在进行表连接的时候最好使用此方法.
		/// </summary>
		/// <param name="top">top参数为0的时候无限制，否则返回TOP(几)</param>
		/// <returns>返回结构数据</returns>
		public CommonData GetData(int top)
		{
			CommonData data= null;
			if(IsReadOnly)
				data= new CommonData(this._tableName,this._fields);
			else
				data = new CommonData(this._tableName);
			dataAdapter.SelectCommand = new SqlCommand(GetSelectSql(top),dataConnection);
			dataAdapter.Fill(data);
			return data;
		}

		/// <summary>
		/// 获取所有的记录.
		/// 将返回所有满足条件的记录
		/// </summary>
		/// <param name="select">select后的条件</param>
		/// <param name="order">正序还是倒叙</param>
		/// <param name="top">top参数为0的时候无限制，否则返回TOP(几)</param>
		/// <returns></returns>
		public CommonData GetData(string select,string order,int top)
		{
			// For example, top 10 with select Age>3 and order Id desc gives select top 10
			// <columns> from T<joins> where Age>3 order by Id desc.
			string cmdtext=GetSelectSql(top);

			if(select!=null && select!=string.Empty)
			{
				cmdtext+=" where "+select;
			}
					
			if(order!=null && order!=string.Empty)
			{
				cmdtext+=" order by "+order;
			}
			CommonData data=null;
			if(IsReadOnly)
				data= new CommonData(this._tableName,this._fields);
			else
				data = new CommonData(this._tableName);
			dataAdapter.SelectCommand = new SqlCommand(cmdtext,this.dataConnection);
			dataAdapter.Fill(data); 
			return data;
		}
		#endregion

		#region 删除,更新,插入
		/// <summary>
		/// 删除指定行.
		/// </summary>
		/// <param name="select">select条件</param>
		/// <returns></returns>
		public int Delete(string select)
		{
			if(IsReadOnly)
				throw new Exception("data is readonly ");

			string cmdText="delete from "+_tableName;

			// A null or empty condition deletes every row.
			if(select!=null && select!=string.Empty)
				cmdText+=" where "+select;
			SqlCommand command = new SqlCommand(cmdText,this.dataConnection);
			// The connection is opened here and closed in finally, so it is closed again whether
			// the command succeeds or throws; the result is the number of rows affected.
			dataConnection.Open();
			try
			{
				return command.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				dataConnection.Close();
			}		
		}
		
		/// <summary>
		/// 插入一行记录,返回自增主键,没有自增主键时返回-1
		/// </summary>
		/// <param name="paramval">传入的参数列表</param>
		/// <returns></returns>
		public int Insert(object[] paramval)
		{
			if(IsReadOnly)
				throw new Exception("data is readonly ");
			try
			{			
				string sql=GetInsertSql();
				SqlCommand command=new SqlCommand(sql,dataConnection);
				SqlParameterCollection sqlparameters=command.Parameters;
				SqlParameter param=null;
				SqlParameter returnparam=null;
				int i=0;
				// Values match the non-identity fields by position in field order; for example,
				// fields Id (identity key), Name and Age with {"Ann", 30} set @Name and @Age and
				// leave @Id as output. Extra values are ignored, and fields past the end get none.
				foreach(Field field in _fields)
				{
					param=new SqlParameter("@"+field.Name,field.DbType,field.Size,field.Name);
					if(field.IsPk && field.IsIdentity)
					{
						param.Direction=ParameterDirection.Output;
						sqlparameters.Add(param);
						returnparam=param;
					}
					else
					{
						sqlparameters.Add(param);
						if(i<paramval.Length)
						{
							param.Value=paramval[i];
							i++;
						}
					}
				}
			
				dataConnection.Open();
				try
				{
					command.ExecuteNonQuery();
					if(returnparam!=null)
					{
						// The cast expects the identity column to yield an int.
						return (int)returnparam.Value;
					}
					return -1;
				}
				catch(Exception e)
				{
					throw e;
				}
				finally
				{
					dataConnection.Close();
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// 更某些行，其中sets可以是
		/// state=1 , state2=0
		/// param是更新参数
		/// 这个方法很危险。不建议暴露给客户端
		/// </summary>
		/// <param name="sets">sets可以是state=1 , state2=0</param>
		/// <param name="param">条件</param>
		/// <returns></returns>
		public int Update(string sets,string param)
		{
			if(IsReadOnly)
				throw new Exception("data is readonly ");
			// An empty sets string returns -1 without touching the database.
			if(sets==string.Empty)
				return -1;
			string sql=" update {0} set {1} {2}";		
			string where=string.Empty;
			if(param!=string.Empty)
				where=" where "+param;
			// For example, sets state=1 with param id=5 gives update T set state=1  where id=5; an
			// empty param updates every row.
			sql=String.Format(sql,_tableName,sets,where);
			SqlCommand command=new SqlCommand(sql,dataConnection);
			dataConnection.Open();
			try
			{
				return command.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				dataConnection.Close();
			}
		}
		
		/// <summary>
		/// 创建数据更新命令
		/// </summary>
		/// <param name="data"></param>
		public void Update(CommonData data)
		{
			if(IsReadOnly)
				throw new Exception("data is readonly ");
			// The adapter then sends each added, changed or deleted row of data's _tableName table
			// through these cached commands.
			dataAdapter.DeleteCommand = GetDeleteCommand();
			dataAdapter.UpdateCommand = GetUpdateCommand();
			dataAdapter.InsertCommand=GetInsertCommand();
			try
			{
				dataAdapter.Update(data,this._tableName);
				// Every row still in data is marked unchanged after the adapter has run.
				data.AcceptChanges();
			}
			catch(Exception e)
			{	
				throw e;
			}
		}
		#endregion

	}
}
