/*
 * Backs up or restores the database named by the configured connection string. It runs the command
 * on that connection after switching it to master, passing the database name and the server-side
 * file path as parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Meta.Data
{
    /// <summary>
    /// 数据库(连接字符串 metasql 的数据库)的备份与还原
    /// </summary>
    public class SqlServer : IDisposable
    {
        private SqlConnection conn = new SqlConnection(Settings.ConnectionString);

        /// <summary>
        /// 备份到服务器上的文件
        /// </summary>
        public void Backup(string path)
        {
            Execute("backup database @db to disk = @path", path);
        }

        /// <summary>
        /// 从服务器上的备份文件还原, 数据库的其他连接先被关闭
        /// </summary>
        public void Restore(string path)
        {
            // Pooled connections are cleared first so that idle connections to the database do not
            // hold it during the restore.
            SqlConnection.ClearAllPools();
            Execute("restore database @db from disk = @path with replace", path);
        }

        private void Execute(string sql, string path)
        {
            // The name is read before ChangeDatabase so that it names the target database rather
            // than master.
            string db = conn.Database;
            if (conn.State != ConnectionState.Open)
                conn.Open();
            conn.ChangeDatabase("master");
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("@db", db);
                cmd.Parameters.AddWithValue("@path", path);
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            conn.Dispose();
        }
    }
}
