/*
 * Runs raw SQL text and SQL Server catalog lookups over one SqlConnection held by the instance.
 * Most methods open that connection, run a single SqlCommand and close it again in a finally
 * block, so calls run one after another on the same connection. GetDataReader is the exception and
 * returns with the connection still open for the reader. ExistField chains ExistTable and GetID
 * before its own query, each opening and closing the connection in turn. CreateField builds an
 * ALTER TABLE statement through GetTypeString, and Dispose releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Meta.Data
{
    internal class DataBase
        : IDisposable
    {
        /// <summary>
        /// The single connection every method uses; Dispose disposes it, including one handed in
        /// through the second constructor.
        /// </summary>
        private SqlConnection dataConnection = null;

        public DataBase()
        {
            // The connection is only created here, not opened; each method opens it when it runs.
            dataConnection = new SqlConnection(Settings.ConnectionString);
        }

        public DataBase(SqlConnection conn)
        {
            // The passed connection becomes owned by this object, so Dispose disposes it even
            // though the caller created it.
            dataConnection = conn;
        }

        public int ExecuteNonQuery(string sql)
        {
            // Opens without checking state, so the connection must be closed on entry, for example
            // after a reader from GetDataReader has been closed; SqlConnection.Open throws on a
            // connection that is already open.
            dataConnection.Open();
            try
            {
                using (SqlCommand command = new SqlCommand(sql, dataConnection))
                {
                    // Returns the affected row count; the finally block still runs after the
                    // return and closes the connection.
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {

                throw ex;

            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                {
                    dataConnection.Close();
                }
            }
        }

        public object ExecuteScalar(string sql)
        {
            // Unlike ExecuteNonQuery, this opens only when needed, but the finally block below
            // closes the connection whether or not this call opened it.
            if (dataConnection.State != ConnectionState.Open)
            {
                dataConnection.Open();
            }

            try
            {
                using (SqlCommand command = new SqlCommand(sql, dataConnection))
                {
                    // Yields the first column of the first row, or null when the query returns no
                    // rows.
                    return command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {

                throw ex;

            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                {
                    dataConnection.Close();
                }
            }
        }

        public SqlDataReader GetDataReader(string sql)
        {
            if (dataConnection.State != ConnectionState.Open)
            {
                dataConnection.Open();
            }

            try
            {
                using (SqlCommand commond = new SqlCommand(sql, dataConnection))
                {
                    // The connection is left open after returning so the reader can be read, and
                    // the caller must close the reader or the connection. Disposing the command at
                    // the end of the using block does not close the reader.
                    return commond.ExecuteReader();
                }
            }
            catch (Exception err)
            {
                // Only on failure is the connection closed here, since no reader will need it.
                dataConnection.Close();
                throw err;
            }
        }

        /// <summary>
        ///     解析将Sql语句转化为数组
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string[] ExecuteArray(string sql)
        {
            // Opens unconditionally like ExecuteNonQuery, so the connection must be closed on
            // entry.
            dataConnection.Open();
            string[] retval;
            try
            {
                using (SqlCommand command = new SqlCommand(sql, dataConnection))
                {
                    SqlDataReader reader = command.ExecuteReader();
                    // Each row's value becomes one element. For example, rows "a" and "b"
                    // become {"a", "b"}, even when a value itself contains a comma. When there are
                    // no rows, the result is an empty array.
                    List<string> values = new List<string>();
                    while (reader.Read())
                    {
                        // Only column 0 is read; database NULLs become empty strings through
                        // DBNull's ToString.
                        values.Add(reader.GetValue(0).ToString());
                    }
                    retval = values.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                {
                    dataConnection.Close();
                }
            }

            return retval;
        }

        public bool ExistTable(string tableName)
        {
            // SYSOBJECTS rows with TYPE 'u' are user tables. The name is passed as a parameter,
            // with null sent as DBNull so the lookup finds no row and the method returns false.
            string sql = "select name from SYSOBJECTS where TYPE = 'u' and NAME = @name";

            try
            {
                dataConnection.Open();

                using (SqlCommand command = new SqlCommand(sql, dataConnection))
                {
                    command.Parameters.AddWithValue("@name", (object)tableName ?? DBNull.Value);
                    object foundName = command.ExecuteScalar();
                    if (foundName != null)
                    {
                        // The comparison ignores case whatever the catalog's collation, so a row
                        // 'Orders' found for the argument 'orders' gives true.
                        return foundName.ToString().ToLower() == tableName.ToLower();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
            }
        }

        public bool ExistField(string tableName, string fieldName)
        {
            // The table id is placed into {0} by string.Format, while the column name goes through
            // the @name parameter.
            string sql = "SELECT NAME FROM SYSCOLUMNS WHERE NAME = @name AND ID = {0}";
            //特定数据表检查
            if (!ExistTable(tableName))
            {
                throw new ApplicationException("表不存在");
            }

            // This call must come after the ExistTable check, because GetID calls ToString on the
            // lookup result and would throw a NullReferenceException for a missing table.
            string id = GetID(tableName);

            try
            {
                dataConnection.Open();

                using (SqlCommand command = new SqlCommand(string.Format(sql, id), dataConnection))
                {
                    command.Parameters.AddWithValue("@name", (object)fieldName ?? DBNull.Value);
                    // Any returned row means the column exists; no row gives null and so false.
                    return command.ExecuteScalar() != null;
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
            }
        }

        /// <summary>
        /// 取得表的ID
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        private string GetID(string tableName)
        {
            string sql = "SELECT ID FROM SYSOBJECTS WHERE TYPE ='u' AND NAME = @name";
            try
            {
                dataConnection.Open();
                using (SqlCommand command = new SqlCommand(sql, dataConnection))
                {
                    command.Parameters.AddWithValue("@name", (object)tableName ?? DBNull.Value);
                    // The numeric object id is returned as text so ExistField can format it into
                    // its query.
                    return command.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
            }
        }

        /// <summary>
        ///     转换字符串类型对应的sql类型
        /// </summary>
        /// <param name="type"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private string GetTypeString(SqlDbType type, int size)
        {
            switch (type)
            {
                case SqlDbType.NText:
                    return "NText";
                case SqlDbType.NVarChar:
                    // Sized types embed the length, so NVarChar with size 50 gives 'NVARCHAR
                    // (50)'; the other cases ignore size.
                    return "NVARCHAR (" + size.ToString() + ")";
                case SqlDbType.VarChar:
                    return "VARCHAR (" + size.ToString() + ")";
                case SqlDbType.Bit:
                    return "BIT";
                case SqlDbType.DateTime:
                    return "DATETIME";
                case SqlDbType.UniqueIdentifier:
                    return "UNIQUEIDENTIFIER";
                // Any type not listed above maps to its enum name, such as INT or DECIMAL.
                default:
                    return type.ToString().ToUpper();
            }
        }

        public void CreateField(string tableName, Field field)
        {
            string dataType = "decimal,numeric";
            string sql = "ALTER TABLE " + tableName + " ADD " + field.Name + " " + GetTypeString(field.DbType, field.Size);
            // The lowercased enum name is searched for as a substring of the list, so Decimal
            // matches and gets precision (18,2): a field Price of type Decimal on table T yields
            // 'ALTER TABLE T ADD Price DECIMAL(18,2)'.
            if (dataType.IndexOf(field.DbType.ToString().ToLower()) > -1)
            {
                sql += "(18,2)";
            }
            try
            {
                dataConnection.Open();
                using (SqlCommand command = new SqlCommand(sql, dataConnection))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Rethrows a plain Exception carrying only the message, so callers cannot catch
                // SqlException from this method.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (dataConnection.State == ConnectionState.Open)
                {
                    dataConnection.Close();
                }
            }
        }

        #region IDisposable 成员
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(true);
        }

        /// <summary>
        /// Only the disposing path releases anything; with false the connection is left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dataConnection != null)
                    dataConnection.Dispose();
            }
        }
        #endregion
    }
}
