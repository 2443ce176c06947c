/*
 * DataProvider wraps a Providers object for one table and forwards every query, join, update,
 * delete and insert to it. The constructors build Providers from the table name and, optionally, a
 * column list. Before forwarding, the params overloads join string arrays into an " and "
 * condition or a comma-separated order list. The table name is also kept here because
 * CreateEmptyData and GetSpecialValue build on it directly. The static helpers Execute,
 * GetDataReader and GetArray skip the table entirely and run raw SQL through a new DataBase on
 * each call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Meta.Data.Access;

namespace Meta.Data
{
	/// <summary>
	/// 这个类封装了所有对数据的操作，单表Select查询操做.
	/// 注意所有的方法都包括System.Data.SqlClient
	/// 命名空间的类，所以系统不能使用除SQLSERVER2000
	/// 以上的数据库
	/// </summary>
	public class DataProvider
	{
		/// <summary>
		/// 表名
		/// </summary>
		private string tableName;

		/// <summary>
		/// 数据提供者
		/// </summary>
		private Providers provider;

		/// <summary>
		/// 返回表的字段集合
		/// </summary>
		public FieldCollection Fields
		{
			get 
			{
				// Column metadata is read from the provider on each access and is not cached here.
				return provider.Columns;
			}

		}

		#region 构造函数
		/// <summary>
		/// 默认创建表
		/// </summary>
		/// <param name="tbName">表名</param>
		public  DataProvider(string tbName)
		{
			tableName=tbName;
			provider=new Providers(tbName);
		}
		
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">表名</param>
		/// <param name="fields">字段名</param>
		public DataProvider(string name,params string[] fields)
		{
			
			provider=new Providers(name,fields);
			tableName=name;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">表名</param>
		/// <param name="fields">字段对象</param>
		public DataProvider(string name,params Field[] fields)
		{
			
			provider=new Providers(name,fields);
			tableName=name;
		}
		#endregion

		/// <summary>
		/// 创建空表
		/// </summary>
		/// <returns></returns>
		public Member.CommonData CreateEmptyData()
		{
			// CommonData loads the full schema of tableName through Access.Fields, so the empty
			// table has every column of the table, not just the columns chosen in the constructor.
			return new Member.CommonData(tableName);
		}

		#region TableJoin
		/// <summary>
		/// join另外表，参数是另外一个表名条件和选择字段.
		/// </summary>
		/// <param name="tbname">表名</param>
		/// <param name="conditions">条件</param>
		/// <param name="fields">选择字段</param>
		public void JoinTable(string tbname,string[] conditions,params Field[] fields)
		{
			try
			{
				provider.Join(tbname,conditions,fields);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 表版本。
		/// </summary>
		/// <param name="tbname"></param>
		/// <param name="conditions"></param>
		/// <param name="fields"></param>
		public void JoinTable(string tbname,string[] conditions,params String[] fields)		
		{
			try
			{
				// Fields is disposable, and using releases it once the joined table's column
				// metadata has been read.
				using(Fields flds = new Fields())
				{
					FieldCollection fc = flds.GetFields( tbname );
					Field[] fds = new Field[fields.Length];
				
					// Each requested name is looked up by name in the joined table's columns,
					// keeping the caller's order; for example, ("Id","Name") gives fds =
					// [fc["Id"], fc["Name"]].
					for( int i=0; i<fields.Length; i++ )
						fds[i] = fc[fields[i]];

					provider.Join( tbname, conditions, fds );
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}





		#endregion

		#region 获取数据
		/// <summary>
		/// 获取公用数据结构.
		/// </summary>
		/// <returns>返回CommonData</returns>
		public Member.CommonData GetData()
		{

			return provider.GetData();
		}
		

		/// <summary>
		/// 获得数据结构中的某些数据 注意在进行表连接的时候最好使用此方法.
		/// </summary>
		/// <param name="top">top参数为0的时候无限制，否则返回TOP(几)</param>
		/// <returns>返回结构数据</returns>
		public Member.CommonData GetData(int top)
		{

			return provider.GetData(top);
		}

		/// <summary>
		/// 获取所有的记录.
		/// 将返回所有满足条件的记录
		/// </summary>
		/// <param name="top">top参数为0的时候无限制，否则返回TOP(几)</param>   
		/// <param name="condition">对记录进行特殊的限制</param>  
		/// <returns></returns>
		public Member.CommonData GetData(string condition,int top)
		{
			try
			{
				// An empty order string is passed, so results are not sorted here.
				return provider.GetData(condition,"",top);
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		


		/// <summary>
		/// 得到所有满足条件的记录.
		/// 返回特定条件记录
		/// </summary>
		/// <param name="conditions">多个条件，把条件都写出来就可以了，否则编译通不过.</param>
		/// <remarks>condition like value and value </remarks>
		/// <returns></returns>
		public Member.CommonData GetData(params string[] conditions)
		{
			try
			{
				// For ("a=1","b=2") the condition becomes "a=1 and b=2". With no arguments it is
				// "", and top 0 means no row limit.
				string condition=String.Join(" and ",conditions);
				return provider.GetData(condition,"",0);
			}
			catch(Exception e)
			{
				throw e;
			}
		}


		/// <summary>
		/// 分页查询
		/// </summary>
		/// <param name="pageSize">每页记录数 默认10</param>
		/// <param name="pageIndex">当前页索引，从1开始</param>
		/// <param name="condition">查询条件字段 默认为""</param>
		/// <param name="order">排序</param>
		/// <returns>成功返回DataSource(多行)</returns>
		public Member.CommonData GetData(int pageSize, int pageIndex, string condition,params string[] order)
		{
			// For order {"Name","Id desc"} this gives "Name,Id desc". An empty array gives "", the
			// same value the overload without order passes.
			string ord =string.Join(",",order) ;
			return provider.GetData(pageSize,pageIndex,condition,ord) ; 
		}
		
		/// <summary>
		/// 分页查询
		/// </summary>
		/// <param name="pageSize">每页记录数 默认10</param>
		/// <param name="pageIndex">当前页索引，从1开始</param>
		/// <param name="condition">查询条件字段 默认为""</param>
		/// <returns>成功返回DataSource(多行)</returns>
		public Member.CommonData GetData(int pageSize, int pageIndex, string condition)
		{
			return provider.GetData(pageSize,pageIndex,condition,string.Empty) ; 
		}

		
		/// <summary>
		/// 指定顺序获得记录.
		/// 指定顺序获得记录.
		/// </summary>
		/// <param name="condition">条件</param>
		/// <param name="order">顺序</param>
		/// <returns></returns>
		public Member.CommonData GetOrderData(string condition,string order)
		{
			try
			{
				// A top of 0 means no row limit, so every matching row is returned in the given
				// order.
				return provider.GetData(condition,order,0);
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		

		/// <summary>
		/// 获取并且排序的所有记录.
		/// 获取并且排序的所有记录.
		/// </summary>
		/// <param name="order">可以指定任意多的顺序字段,应该注意comma就可以了</param>
		/// <returns></returns>
		public Member.CommonData GetOrderData(params string[] order)
		{
			string o=String.Join(",",order);
			// No condition is applied, so every row is returned, sorted by the joined order
			// fields.
			return provider.GetData("",o,0);
		}

		
		/// <summary>
		/// 获取并且排序前Top记录.
		/// top 参数为0的时候无限制 
		/// </summary>
		/// <param name="top">top参数为0的时候无限制，否则返回TOP(几)</param>
		/// <param name="order">可以指定任意多的顺序字段,应该注意comma就可以了</param>
		/// <returns></returns>
		public Member.CommonData GetOrderData(int top,params string[] order)
		{
			string o=String.Join(",",order);
			return provider.GetData("",o,top);
		}

		#endregion
	

		#region 更新,删除,执行SQL

		/// <summary>
		/// 更新表
		/// </summary>
		/// <param name="data"></param>
		public void Update(Member.CommonData data)
		{
			try
			{
				provider.Update(data);
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// 删除指定记录.
		/// 删除满足条件的记录paramval,格式应该是"Fieldname=value"
		/// </summary>
		/// <param name="paramval">可以指定任意多的条件</param>
		/// <returns>代表受影响的行</returns>
		public int Delete(params string[] paramval)
		{
			try
			{
				string sql="";
				// The loop puts " and " only between conditions, so ("a=1","b=2") becomes "a=1 and
				// b=2", and no arguments give an empty condition. A call with a single string
				// resolves to Delete(string) instead, because C# prefers the non-params overload.
				for(int i=0;i<paramval.Length;i++)
				{
					if(sql.Length>0)
						sql+=" and ";			
					sql+=paramval[i];
				}
				return provider.Delete(sql);  	
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 通过sql语句删除相应的记录
		/// </summary>
		/// <param name="condition">一般来说condition形式就是 [字段名]+[关系字符]+[字符]</param>
		/// <returns></returns>
		public int Delete(string condition)
		{
			try
			{
				return provider.Delete(condition);
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		#endregion
		
		#region 总和，平均，MIN,MAX



		/// <summary>
		/// 对某个字段进行了处理.
		/// </summary>
		/// <param name="sty">处理类型</param>
		/// <param name="index">字段索引</param>
		/// <param name="val">参数值,多个参数合取and</param>
		/// <returns></returns>
		public object GetSpecialValue(Special sty,int index,params string[] val)
		{
			// The field name is qualified with the table name: with tableName "Orders" and column
			// 2 named "Amount", the field becomes "Orders.Amount".
			return GetSpecialValue(sty, tableName+"."+this.Fields[index].Name,val);
		}

		/// <summary>
		/// 进行总和，平均，MIN,MAX运算
		/// 对某个字段进行了处理.
		/// </summary>
		/// <param name="sty">处理类型</param>
		/// <param name="field">字段名</param>
		/// <param name="val">参数值,多个参数合取and</param>
		/// <returns></returns>
		public object GetSpecialValue(Special sty,string field,params string[] val)
		{

			// The where clause is added before String.Format fills in the placeholders. For
			// example, Sum, "Price" and {"a=1","b=2"} on table "T" give "select Sum(Price) from T…
			// where a=1 and b=2", where … is the provider's table SQL text.
			string sql="select {0}({1}) from {2}";
			string condition="";
			foreach(string condit in val)
			{
				if(condition.Length>0)
					condition+=" and ";
				condition+=condit;
			}
			if(condition.Length>0)
				sql+=" where "+condition;
			// sty.ToString() writes the enum member's name (Sum, AVG, Min, Max or Count) straight
			// into the SQL as the aggregate function. The provider's Tables text is added right
			// after the table name.
			sql=String.Format(sql,sty.ToString(),field  , tableName +this.provider.Tables.ToSqlText());

			// Execute returns the first column of the first row, which here is the single
			// aggregate value.
			return Execute(sql);
		}
		#endregion

		#region 插入

		/// <summary>
		/// 插入一行，参数和表定义中的完全一致，自增字段不需要传入.
		/// 返回新插入记录的自增主键,没有自增主键时返回-1
		/// 注意数据类型的转换
		/// </summary>
		/// <param name="val">参数值</param>
		/// <returns>代表新插入记录的主键</returns>
		public int Insert(params object[] val)
		{
			try
			{
				return provider.Insert(val);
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
		/// <param name="condition">条件</param>
		/// <returns>代表受影响的行</returns>
		public int Update(string sets,string condition)
		{
			try
			{
				// sets is placed into the update unchanged, for example "state=1 , state2=0",
				// together with the condition.
				return provider.Update(sets,condition);
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		#endregion

		/// <summary>
		/// 可执行SQL语言。一般是一些SELECT max(生日) FROM 个人 WHERE ID = 112233之类的.以及插入，删除，修改等等
		/// 返回一个表中数值第一行第一列.
		/// </summary>
		/// <param name="sql">传入的sql语句</param>
		/// <returns></returns>
		public static object Execute(string sql)
		{
			try
			{
				// A new DataBase is created on every call, and no state is shared between calls.
				DataBase db=new DataBase();
				return db.ExecuteScalar(sql);
			}
			catch(Exception err)
			{
				throw err;
			}
		}
		
		/// <summary>
		/// 可执行SQL语言。返回结构流
		/// 注意外部需要自己调用SqlDataReader.Close()
		/// </summary>
		/// <param name="sql">transfer sql</param>
		/// <returns></returns>
		public static SqlDataReader GetDataReader(string sql)
		{
			try
			{
				DataBase db=new DataBase();
				// The DataBase object is dropped here while the returned reader stays in use after
				// this method returns.
				return db.GetDataReader(sql);
			}
			catch(Exception err)
			{
				throw err;
			}
		}

		/// <summary>
		/// GetArray runs the SQL through DataBase.ExecuteArray and returns the strings it produces,
		/// using a new DataBase on each call.
		/// </summary>
		public static string[] GetArray(string sql)
		{
			try
			{
				DataBase db = new DataBase();
				return db.ExecuteArray( sql );
			}
			catch(Exception err)
			{
				throw err;
			}
		}
	}
#region 特殊情况枚举

	/// <summary>
	/// 在sql语句中使用求和等功能的枚举，Sum(总和),AVG(平均),MIN,MAX等
	/// </summary>
	public enum Special
	{
		/// <summary>
		/// 总计
		/// </summary>
		Sum,

		/// <summary>
		/// 平均
		/// </summary>
		AVG,

		/// <summary>
		/// 最小
		/// </summary>
		Min,

		/// <summary>
		/// 最大
		/// </summary>
		Max,

		/// <summary>
		/// 统计
		/// </summary>
		Count

	};

#endregion

}
