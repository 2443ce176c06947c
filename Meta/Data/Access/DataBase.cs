/*
 * Runs SQL text against one SQL Server connection through one reusable command object, opening the
 * connection for each call and closing it when the call ends. The query methods set the command
 * text on that shared command. The schema checks also set its parameters, so calls on one instance
 * must not overlap. ExistField calls ExistTable and then GetID, each opening and closing the
 * connection on its own, before it opens the connection again for the column lookup. GetDataReader
 * returns with the connection still open, so the caller must close it, for example through
 * Dispose.
 */
namespace Meta.Data.Access
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;


    /// <summary>
    /// 基本数据访问类。
    /// </summary>
    internal class DataBase : IDisposable
    {
        private SqlConnection dataConnection;
        private SqlCommand dataCommand;

        /// <summary>
        /// Builds its own connection from the configured connection string. The connection is not
        /// opened until a query method runs.
        /// </summary>
        public DataBase()
        {
            dataConnection = new SqlConnection(Meta.Data.Settings.ConnectionString);
            dataCommand = new SqlCommand();
            dataCommand.Connection = dataConnection;
        }

        /// <summary>
        /// Uses a connection the caller supplies, and Dispose disposes it as well. Each query
        /// method opens the connection itself, so it must be passed in closed.
        /// </summary>
        public DataBase(SqlConnection conn)
        {
            dataConnection = conn;
            dataCommand = new SqlCommand();
            dataCommand.Connection = dataConnection;
        }

        public int ExecuteNonQuery(string sql)
        {
            dataCommand.CommandText = sql;
            // Open sits outside the try, so if it throws, the finally block is not run.
            dataConnection.Open();
            try
            {
                return dataCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataConnection.Close();
            }
        }

        public object ExecuteScalar(string sql)
        {
            dataCommand.CommandText = sql;
            dataConnection.Open();
            try
            {
                return dataCommand.ExecuteScalar();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataConnection.Close();
            }
        }

        public SqlDataReader GetDataReader(string sql)
        {
            dataCommand.CommandText = sql;
            dataConnection.Open();
            try
            {
                // On success the connection stays open for as long as the reader is used. Only a
                // failure here closes it.
                return dataCommand.ExecuteReader();
            }
            catch (Exception e)
            {
                dataConnection.Close();
                throw e;
            }
        }

        /// <summary>
        /// Each value from the first column becomes one entry, even when it contains a comma. No
        /// rows gives an empty array.
        /// </summary>
        public string[] ExecuteArray(string sql)
        {
            dataCommand.CommandText = sql;
            dataConnection.Open();
            try
            {
                SqlDataReader dr = dataCommand.ExecuteReader();
                List<string> result = new List<string>();
                while (dr.Read())
                {
                    // GetValue(0).ToString() turns a DBNull into an empty string, so a null value
                    // still adds an entry instead of dropping the row.
                    result.Add(dr.GetValue(0).ToString());
                }
                return result.ToArray();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataConnection.Close();
            }
        }

        public bool ExistTable(string tableName)
        {
            // Type 'u' limits the lookup to user tables in the current database's catalog.
            string strSql = "select name from SYSOBJECTS where TYPE = 'u' and NAME = @tableName";
            try
            {
                dataConnection.Open();
                dataCommand.CommandText = strSql;
                dataCommand.Parameters.Clear();
                dataCommand.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                object retValue = dataCommand.ExecuteScalar();
                // The lowercase comparison makes the result true when the catalog name matches the
                // argument ignoring case. A null tableName is sent as DBNull, matches no row and
                // returns false before ToLower is reached.
                if (retValue != null)
                    return retValue.ToString().ToLower().Equals(tableName.ToLower());

                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Parameters are cleared here as well, so the shared command holds none when a
                // plain text call reuses it.
                dataCommand.Parameters.Clear();
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
            }
        }

        public bool ExistField(string tableName, string fieldName)
        {
            string strSql = "SELECT NAME FROM SYSCOLUMNS WHERE NAME = @fieldName AND ID = @tableId";
            bool tableExist = this.ExistTable(tableName);

            // A missing table throws ApplicationException rather than returning false.
            if (!tableExist)
                throw new System.ApplicationException("表不存在");

            // GetID is a separate round trip, so the table is looked up twice before the column
            // query runs.
            string tableId = GetID(tableName);
            try
            {
                dataConnection.Open();
                dataCommand.CommandText = strSql;
                dataCommand.Parameters.Clear();
                dataCommand.Parameters.AddWithValue("@fieldName", (object)fieldName ?? DBNull.Value);
                // The table id is sent as a string parameter, and SQL Server converts it for the
                // comparison with the numeric ID column.
                dataCommand.Parameters.AddWithValue("@tableId", tableId);
                return dataCommand.ExecuteScalar() == null ? false : true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataCommand.Parameters.Clear();
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
            }
        }

        private string GetID(string tableName)
        {
            string sql = "SELECT ID FROM SYSOBJECTS WHERE TYPE ='u' AND NAME = @tableName";
            try
            {
                dataConnection.Open();
                dataCommand.CommandText = sql;
                dataCommand.Parameters.Clear();
                dataCommand.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                // Requires the table to exist. With no matching row, ExecuteScalar gives null and
                // ToString throws NullReferenceException, which is why ExistField checks the table
                // first.
                return dataCommand.ExecuteScalar().ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataCommand.Parameters.Clear();
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(true);
        }

        /// <summary>
        /// With disposing false nothing is released; both fields are freed only on the explicit
        /// Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            if (dataCommand != null)
                dataCommand.Dispose();
            if (dataConnection != null)
                dataConnection.Dispose();

        }
    }
}
