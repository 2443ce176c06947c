/*
 * Both calls go through one DataBase instance created with this object and disposed by Dispose, so
 * a returned reader should be finished before the helper is disposed.
 */
using System;
using System.Data.SqlClient;

namespace Meta.Data
{
    /// <summary>
    /// 直接执行Sql语句; 连接在本对象释放时关闭
    /// </summary>
    public class SqlDatabaseHelper : IDisposable
    {
        private DataBase db = new DataBase();

        /// <summary>
        /// 执行Sql语句, 返回第一行第一列
        /// </summary>
        public object Execute(string sql)
        {
            return db.ExecuteScalar(sql);
        }

        /// <summary>
        /// 执行Sql语句返回数据读取器
        /// </summary>
        public SqlDataReader ExecuteReader(string sql)
        {
            return db.GetDataReader(sql);
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }
}
