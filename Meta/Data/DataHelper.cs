/*
 * Static front over a data provider chosen at runtime. The data section of MetaConfig names the
 * database type, and GetProvider either takes an instance registered in Assemblies or loads the
 * class Meta.Data.<name> from the assembly Meta.Data.<dbtype> by reflection. The provider named
 * CommonDataProvider is created on first use and kept in a static field, and every query, write
 * and raw SQL call is forwarded to it. Import is the one instance method; it reads an Excel sheet
 * through OLE DB on its own.
 */
using System.Collections;
using System.Data;
using System;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Meta.Data
{
	/// <summary>
	/// 数据库访问类
	/// </summary>
	public class DataHelper
	{

		#region Config

		/// <summary>
		/// The default provider. It is set on the first read of DataProvider and reused afterwards.
		/// </summary>
		private static IDataProvider provider;
		/// <summary>
		/// Maps each provider name to its instance and is created lazily on the first GetProvider
		/// call.
		/// </summary>
		private static Hashtable providers;    // 程序集Hashtable

		/// <summary>
		/// 数据库的数据存储方式
		/// 
		/// sql,oracle,access,mysql
		/// </summary>
		public static string GetDBType
		{
			get
			{
				// Read from configuration on every access. GetProvider uses it to build the
				// assembly part of the type name.
				return MetaConfig.GetSection("data").Get("dbtype");
			}
		}
		/// <summary>
		/// 默认的数据访问接口
		/// </summary>
		public static IDataProvider DataProvider
		{
			get
			{
                if (provider == null)
                {
                    // The as-cast leaves provider null when nothing loads or the loaded object
                    // does not implement IDataProvider. The next access then tries again, and
                    // calls made through the null provider throw.
                    provider = DataHelper.GetProvider("CommonDataProvider") as IDataProvider;
                }
				return provider;
			}
		}

        /// <summary>
        /// 从配置文件动态加载对应的数据提供对象程序集，达到动态加载对应数据库访问程序集的目的。
        /// </summary>
        public static object GetProvider(string name)
        {
            if (providers == null)
            {
                // 实例化程序集容器
                providers = new Hashtable();
            }


            object provider = providers[name];
            if (provider == null)  // 判断程序集是否存在程序集容器内
            {
                // A provider registered in Assemblies takes precedence over loading by type name.
                if (Assemblies.HasKey(name))
                    provider = Assemblies.GetAssemblie(name);
                if (provider == null)
                {
                    // For example, the name CommonDataProvider with dbtype sql gives
                    // "Meta.Data.CommonDataProvider, Meta.Data.sql". Type.GetType returns null
                    // when the type cannot be found, and then no instance is created.
                    Type objType = Type.GetType(string.Format("Meta.Data.{0}, Meta.Data.{1}", name, DataHelper.GetDBType));

                    if (objType != null)
                    {
                        // The loaded class needs a public parameterless constructor.
                        provider = Activator.CreateInstance(objType); // 动态加载类
                    }


                }
                // The result is stored even when it is null. A later call reads null back, treats
                // the name as absent and tries to load it again.
                providers[name] = provider;
            }
            return provider;
        }


		/// <summary>
		/// 数据表前缀
		/// </summary>
		public static string Tableprefix
		{
			get
			{
				return MetaConfig.GetSection("data").Get("tableprefix");
			}
		}

		#endregion

		#region Data Action

        /// <summary>
        /// 数据操作
        /// </summary>
        /// <param name="o"></param>
        /// <param name="action"></param>
		public static void Execute(object o, ActionType action)
		{
			DataProvider.Execute(o, action);
		}
        /// <summary>
        /// 查询
        /// </summary>
        /// <memo>
        /// 此 Query 的数据函数，用于单对象模式的操作
        /// </memo>
        /// <param name="q"></param>
        /// <returns></returns>
		public static ObjectSet GetList(Query q)
		{
			return DataProvider.GetList(q);
		}


        /// <summary>
        /// 创建、更新和删除操作
        /// </summary>
        /// <memo>
        /// 此函数用于专门优化数据库访问
        /// </memo>
        /// <param name="o"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static int Access(object o, ActionType action)
        {
            // Null data throws MException before the provider is reached.
            if (o == null) 
                throw new MException("数据不存在！");

            return DataProvider.Access(o, action);
        }

        /// <summary>
        /// 新建操作, 返回新记录的ID
        /// </summary>
        public static int Access(object o)
        {
            // Shorthand for a create. The value returned is whatever the provider's Access gives
            // for ActionType.Create.
            return Access(o, ActionType.Create);
        }

        /// <summary>
        /// 创建、更新和删除操作
        /// </summary>
        /// <memo>
        /// 此函数用于专门优化数据库访问
        /// </memo>
        /// <param name="code"></param>
        /// <param name="o"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static int Access(string code, object o, ActionType action)
        {
            // An empty code returns -1 without contacting the provider. This check runs before the
            // null check, so a null object with an empty code also yields -1.
            if (string.IsNullOrEmpty(code))
                return -1;

            if (o == null)
                throw new MException("数据不存在！");
            return DataProvider.Access(code, o, action);
        }

        /// <summary>
        /// 数据操作
        /// </summary>
        /// <memo>
        /// 此函数不会检测数据的特性。没有数据结果返回。专门用来进行新增
        /// 修改 删除等操作 不要用来进项插入操作
        /// 此函数用于专门优化数据库访问
        /// </memo>
        /// <param name="code"></param>
        /// <param name="o"></param>
        /// <param name="action"></param>
		public static void Execute(string code, object o, ActionType action)
		{
			DataProvider.Execute(code, o, action);
		}

        /// <summary>
        /// 得到一个对象
        /// </summary>
        /// <param name="t"></param>
        /// <param name="id"></param>
        /// <returns></returns>
       public static object Get(System.Type t,int id)
        {
            return DataProvider.Get(t,id);
        }

        /// <summary>
        /// 得到一个对象
        /// </summary>
        /// <param name="code"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static object Get(string code, int id)
        {

            return DataProvider.Get(code, id);
        }

		/// <summary>
		/// 执行Sql语句返回操作结果(-1 表示失败)
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public static object ExecuteSql(string sql)
		{
            return DataProvider.ExecuteSql(sql);
		}
		/// <summary>
		/// 执行Sql语句返回表格
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public static IDataReader ExecuteReader(string sql)
		{
            return DataProvider.ExecuteReader(sql);
		}

		/// <summary>
		/// 返回excle表
		/// </summary>
		/// <param name="filePath">文件路径</param>
		/// <param name="sheet">Sheet1</param>
		/// <returns></returns>
		public DataTable Import(string filePath, string sheet)
		{
			// An empty sheet name defaults to sheet1. A null sheet throws on this line, which is
			// outside the try, so that exception reaches the caller.
			if (sheet.Equals(""))
				sheet = "sheet1";

			DataTable dt = new DataTable();
			try
			{
				// Uses the Jet OLE DB 4.0 provider with Excel 8.0 extended properties, which opens
				// .xls workbooks.
				string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data source=" + filePath + ";" + "Extended Properties=Excel 8.0";

				OleDbConnection dbconn = new OleDbConnection(connectionString);
				// Closing brackets in the sheet name are doubled so the name stays inside the
				// bracketed identifier, and the $ suffix addresses the worksheet. For example,
				// sheet1 gives select * from [sheet1$].
				string commandText = " select * from [" + sheet.Replace("]", "]]") + "$]";
				OleDbDataAdapter mycommand = new OleDbDataAdapter(commandText, dbconn);

				dbconn.Open();
				try
				{
					mycommand.Fill(dt);
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					// The connection is closed whether or not Fill succeeds.
					if (dbconn.State == ConnectionState.Open)
					{
						dbconn.Close();
					}
				}
				return dt;
			}
			catch
			{
				// Any failure inside the try, including opening the file, returns the table as it
				// stands, empty or partly filled, instead of throwing.
				return dt;
			}
		}

		#endregion
	}
}
