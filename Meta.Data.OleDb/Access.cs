/*
 * Runs table-level reads and writes against one Access table through the inherited OleDb
 * connection. The constructors load the table's column list and register the table, and every SQL
 * statement is then built from that column list. Readers are opened with
 * CommandBehavior.CloseConnection, so closing the reader closes the shared connection; the write
 * methods open and close it themselves. Join adds tables and columns to the same metadata, and the
 * select, paged-select, insert, update and delete builders all use it. Filters arrive as a
 * SqlQuery: its SqlString is appended as a where or order-by clause and its parameters are
 * attached to each command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

namespace Meta.Data 
{
    /// <summary>
    /// Provides simple APIs to access an OLE DB (MS Access) database.
    /// </summary>
    internal class Access : Base
    {
        #region Private Variable

        /// <summary>
        /// The table every insert, update and delete targets, and the name mapped for the data
        /// adapter.
        /// </summary>
        private string _tableName;                      //db table name
        /// <summary>
        /// Column metadata in a fixed order. Positional values in Insert, Update and Delete(pks)
        /// are matched to columns in this order.
        /// </summary>
        private SqlColumnCollection _sqlcolumns;       //表的结构
        /// <summary>
        /// Tables with their join text. It starts with this table and empty text, and Join appends
        /// entries.
        /// </summary>
        private SqlTables _sqltables;                   //表名集合

        #endregion

        #region  Public Property

        public SqlColumnCollection Fields
        {
            get { return _sqlcolumns; }
        }

        public SqlTables Tables
        {
            get { return _sqltables; }
        }

        #endregion

        #region Constructs
        /// <summary>
        /// 用数据连接和表名初始化一个DataAccess实例
        /// </summary>
        /// <param name="conn">数据连接</param>
        /// <param name="tableName">数据表名</param>
        public Access(OleDbConnection conn, string tableName)
            : base(conn)
        {
            try
            {
                _tableName = tableName;
                // Results the adapter names "Table" are mapped to this table's name.
                _dataAdapter.TableMappings.Add("Table", _tableName);

                _sqltables = new SqlTables();
                _sqltables.Add(_tableName, "");

                // Columns are read through a separate connection built from the same string, so
                // the passed connection is neither opened nor disposed here.
                using (OleDbConnection newConn = new OleDbConnection(conn.ConnectionString))
                {
                    using (SqlColumns c = new SqlColumns(newConn))
                    {
                        _sqlcolumns = c.GetColumns(_tableName);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public Access(string tableName)
        {
            try
            {
                _tableName = tableName;
                _dataAdapter.TableMappings.Add("Table", _tableName);

                _sqltables = new SqlTables();
                _sqltables.Add(_tableName, "");

                using (SqlColumns s = new SqlColumns())
                {
                    _sqlcolumns = s.GetColumns(_tableName);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The added columns join the same collection the insert, update and delete builders walk,
        /// not only the select lists.
        /// </summary>
        public void Join(string tbname, string sqlText, params SqlColumnInfo[] fields)
        {
            _sqltables.Add(tbname, sqlText);
            foreach (SqlColumnInfo field in fields)
            {
                _sqlcolumns.Insert(field);
            }
        }

        #endregion

        #region CommandText and OleDbCommand

        private string GetInsertSql()
        {
            string flesText = string.Empty;
            string vlesText = string.Empty;
            string outPut = string.Empty;

            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                if (!field.IsIdentity)
                {
                    if (flesText.Length > 0)
                    {
                        flesText += ",";
                        vlesText += ",";
                    }

                    flesText += "[" + field.Name + "]";
                    vlesText += "@" + field.Name;
                }
            }
            string sqltext = "insert into {0} ({1}) values( {2}) {3}";
            return string.Format(sqltext, _tableName, flesText, vlesText, outPut);
        }

        /// <summary>
        /// Like GetInsertSql, but stops after len non-identity columns. With Title and Body, len 1
        /// yields only [Title]. Because i is incremented before the test, len 0 never matches and
        /// every column is used.
        /// </summary>
        private string GetInsertSql(int len)
        {
            string flesText = string.Empty;
            string vlesText = string.Empty;
            string outPut = string.Empty;
            int i = 0;
            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                if (!field.IsIdentity)
                {
                    if (flesText.Length > 0)
                    {
                        flesText += ",";
                        vlesText += ",";
                    }

                    flesText += "[" + field.Name + "]";
                    vlesText += "@" + field.Name;
                    i++;

                    if (i == len)
                        break;
                }
            }
            string sqltext = "insert into {0} ({1}) values( {2}) {3}";
            return string.Format(sqltext, _tableName, flesText, vlesText, outPut);
        }
        
        private OleDbCommand GetInsertCommand()
        {
            OleDbCommand comm = new OleDbCommand(GetInsertSql(), _dataConnection);
            OleDbParameterCollection paramCollection = comm.Parameters;

            OleDbParameter param;
            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                // Every column gets a parameter, identity ones included. A column that is both key
                // and identity is marked Output.
                param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                if (field.IsKey && field.IsIdentity)
                {
                    param.Direction = ParameterDirection.Output;
                }
                paramCollection.Add(param);
            }
            return comm;
        }

        private string GetUpdateSql()
        {
            string setText = "";
            string searchText = "";

            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                if (field.IsKey)
                {
                    if (searchText.Length > 0)
                    {
                        searchText += " and ";
                    }
                    searchText += field.Name + " =@" + field.Name;
                }
                else
                {
                    if (setText.Length > 0)
                    {
                        setText += ",";
                    }
                    setText += field.Name + " =@" + field.Name;
                }
            }
            if (searchText.Length > 0)
            {
                searchText = " where " + searchText;
            }
            string sqltext = "update {0} set {1} {2} ";
            return string.Format(sqltext, _tableName, setText, searchText);
        }

        private OleDbCommand GetUpdateCommand()
        {
            OleDbCommand comm = new OleDbCommand(GetUpdateSql(), _dataConnection);
            OleDbParameterCollection paramCollection = comm.Parameters;

            OleDbParameter param;
            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                paramCollection.Add(param);
            }
            return comm;
        }

        private string GetDeleteSql()
        {
            // "delete *" is the Access form. The where text is built from key columns only.
            string sqltext = " delete * from {0} where {1}";
            string searchText = "";
            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                if (field.IsKey)
                {
                    if (searchText.Length > 0)
                    {
                        searchText += " and ";
                    }
                    searchText += field.Name + " =@" + field.Name;
                }
            }
            return string.Format(sqltext, _tableName, searchText);
        }

        private OleDbCommand GetDeleteCommand()
        {
            OleDbCommand comm = new OleDbCommand(GetDeleteSql(), _dataConnection);
            OleDbParameterCollection paramCollection = comm.Parameters;

            OleDbParameter param;
            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                if (field.IsKey)
                {
                    param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                    paramCollection.Add(param);
                }
            }
            return comm;
        }

        private string GetSelectSql()
        {
            // Field and table text, including any joined tables, come from the collections' own
            // ToSqlText.
            string fleldText = _sqlcolumns.ToSqlText();
            string sqltext = "select " + fleldText + " from ";
            sqltext += _sqltables.ToSqlText();
            return sqltext;
        }

        private string GetSelectSql(string[] fields)
        {
            SqlColumnCollection columns = new SqlColumnCollection();
            SqlColumnInfo column;
            foreach (string field in fields)
            {
                // Columns are picked by name in the order requested.
                column = _sqlcolumns[field];
                columns.Insert(column);
            }
            string flds = columns.ToSqlText();
            string sqltext = "select " + flds + " from ";
            sqltext += _sqltables.ToSqlText();
            return sqltext;
        }
        
        /// <summary>
        /// Pages by subtraction. Sql takes the top e = pageSize*pageIndex rows and Sql2 the top s =
        /// pageSize*(pageIndex-1). Left-joining them on the key columns and keeping the rows with
        /// no match in b leaves just the page. For example size 10, page 3 gives e=30 and s=20, so
        /// rows 21 to 30 remain.
        /// </summary>
        private OleDbCommand GetPageCommand(int pageSize, int pageIndex, SqlQuery query,out OleDbParameter outSp)
        {
            string searchText = "";
            string isOrderSql = "^order\\s+by";
            Regex regex = new Regex(isOrderSql);

            if (!string.IsNullOrEmpty(query.SqlString))
            {
                // This pattern is case-sensitive and anchored at the start. A SqlString beginning
                // with "order by" is appended as is; anything else gets " where " in front.
                if (!regex.IsMatch(query.SqlString.Trim()))
                {
                    searchText += " where " + query.SqlString;
                }
                else
                {
                    searchText += " " + query.SqlString;
                }
            }

            string lowerText = searchText.ToLower();
            int index = -1;
            if ((index = lowerText.IndexOf("order by")) > 0)
            {
                lowerText = lowerText.Substring(0, index);
            }

            string joinText = "";
            string joinText2 = "";
            foreach (SqlColumnInfo field in _sqlcolumns)
            {
                if (field.IsKey)
                {
                    if (joinText.Length > 0)
                    {
                        joinText += " and ";
                        joinText2 += " and ";
                    }
                    joinText += "a." + field.Name + "=b." + field.Name;
                    // iif on b's key gives '1' when the joined value is null, which keeps only
                    // a-rows absent from the first s rows.
                    joinText2 += " iif(b." + field.Name + ",'0','1')='1'";
                }
            }

            string fldsText = _sqlcolumns.ToSqlText();
            int s = pageSize * (pageIndex - 1);
            int e = pageSize * pageIndex;

            SqlTables ts = new SqlTables();
            // The table is aliased a1 and the joined tables are added. The plain table entry is
            // then removed so only the aliased one is queried.
            ts.Add(_tableName + " a1", "");
            ts.Add(_sqltables);
            ts.Remove(_tableName);
            // The table name is swapped for the alias in the field list, table list and where
            // text, e.g. "T.Title" becomes "a1.Title"; in the where text the swap ignores case.
            string Sql = "select top " + e + " " + fldsText.Replace(_tableName, "a1") + " from " + ts.ToSqlText().Replace(_tableName + ".", "a1.")+ Regex.Replace(searchText, Regex.Escape(_tableName + "."), "a1.", RegexOptions.IgnoreCase);

            ts = new SqlTables();
            ts.Add(_tableName + " a2", "");
            ts.Add(_sqltables);
            ts.Remove(_tableName);
            string Sql2 = "select top " + s + " " + fldsText.Replace(_tableName, "a2") + " from " + ts.ToSqlText().Replace(_tableName + ".", "a2.")+ Regex.Replace(searchText, Regex.Escape(_tableName + "."), "a2.", RegexOptions.IgnoreCase);

            string cmd;
            // On page 1, s is 0 and nothing needs excluding, so the top-e query alone is used.
            if (pageIndex != 1)
            {
                cmd = "select " + fldsText.Replace(_tableName, "a") + " from ( " + Sql + ") a left join (" + Sql2 + ") b on " + joinText + " where " + joinText2.Replace(_tableName, "a");
            }
            else
            {
                cmd = Sql;
            }
            OleDbCommand cmand = new OleDbCommand(cmd, _dataConnection);
            // The query's parameters are attached once to the finished command.
            query.AddToOleDbCommand(cmand);

            // outSp is always null, so callers take the total from GetCount.
            outSp = null;
            return cmand;
        }

        private int GetCount(SqlQuery query)
        {
            string searchText = query.SqlString;
            int index = -1;
            // An "order by" tail is cut off because count(*) cannot carry it. The match is
            // case-sensitive and needs the phrase to sit past position 0.
            if ((index = searchText.IndexOf("order by")) > 0)
            {
                searchText = searchText.Substring(0, index).Trim();
            }

            // Counts on a new connection from Settings.ConnectionString, so the shared connection,
            // which an open reader may own, is not touched.
            using (OleDbConnection conn = new OleDbConnection(Settings.ConnectionString))
            {
                string cmd;
                string tb = _sqltables.ToSqlText();

                if (!string.IsNullOrEmpty(searchText))
                {
                    cmd = tb + " where " + searchText;
                }
                else
                {
                    cmd = tb;
                }
                string sql = cmd;

                using (OleDbCommand cmand = new OleDbCommand("select count(*) from " + sql, conn))
                {
                    query.AddToOleDbCommand(cmand);
                    conn.Open();
                    int cnt = int.Parse(cmand.ExecuteScalar().ToString());
                    conn.Close();
                    return cnt;
                }
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 分页查询数据
        /// </summary>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageIndex">第几页</param>
        /// <param name="query">查询条件</param>
        /// <param name="count">返回查询的总记录数</param>
        /// <param name="orderSort">排序Table.Filed</param>
        /// <returns>查询结果</returns>
        /// <remarks>
        /// <para>QueryField类型字段格式：[{tb_name.}]field1 operator exprression [begin|middle|end] [and|or] [{tb_name.}]field2 operator exprression [begin|middle|end]</para>
        /// <para>operator : '=' | '!=' | '<>' | '>' | '<' | '>=' | '<='|'%' （默认为:'='）<para/>
        /// <para>prefix| middle |suffix （默认为：middle）<para/>
        /// <para>operator </para>
        /// </remarks>
        public OleDbDataReader GetDataReader(int pageSize, int pageIndex,SqlQuery query,out int count, params string[] orderSort)
        {
            SqlQuery q = query;
            // The ordering is appended only for building the paged command. The original SqlString
            // is put back afterwards, so GetCount receives the filter without it.
            string sqlString = query.SqlString;
            if (orderSort != null && orderSort.Length > 0)
            {
                q.SqlString += " order by " + String.Join(",", orderSort);
            }

            OleDbParameter PageCount;
            using (OleDbCommand oleDbCmd = GetPageCommand(pageSize, pageIndex, q,out PageCount))
            {
                q.SqlString = sqlString;

                if (_dataConnection.State == ConnectionState.Closed)
                {
                    _dataConnection.Open();
                }
                
                // The reader now owns the connection. Closing it closes _dataConnection, so the
                // caller must close the reader.
                OleDbDataReader oleDbReader = oleDbCmd.ExecuteReader(CommandBehavior.CloseConnection);
                // PageCount is always null here, so the count always comes from a separate count
                // query.
                if (PageCount == null || PageCount.Value == null)
                    count = GetCount(query);
                else
                    count = (int)PageCount.Value;
                return oleDbReader;
            }
        }

        /// <summary>
        /// 获取所有字段
        /// </summary>
        public OleDbDataReader GetDataReader()
        {
            // Built outside the try so the error message can quote the command text.
            string oleDbCmdText = GetSelectSql();
            try
            {
                using (OleDbCommand oleDbCmd = new OleDbCommand(oleDbCmdText, _dataConnection))
                {
                    if (_dataConnection.State == ConnectionState.Closed)
                    {
                        _dataConnection.Open();
                    }
                    OleDbDataReader oleDbReader = oleDbCmd.ExecuteReader(CommandBehavior.CloseConnection);
                    return oleDbReader;
                }
            }
            catch (System.Exception e)
            {
                // When no reader was created, nothing else will close the connection, so it is
                // closed here.
                if (_dataConnection.State == ConnectionState.Open)
                    _dataConnection.Close();
                throw new Exception(e.Message + "\r\nCommandText:" + oleDbCmdText);
            }
        }

        /// <summary>
        /// 获得指定字段数据
        /// </summary>
        /// <param name="fields">返回的字段名</param>
        public OleDbDataReader GetDataReader(string[] fields)
        {
            try
            {
                using (OleDbCommand oleDbCmd = new OleDbCommand(GetSelectSql(fields), _dataConnection))
                {
                    if (_dataConnection.State == ConnectionState.Closed)
                    {
                        _dataConnection.Open();
                    }
                    OleDbDataReader oleDbReader = oleDbCmd.ExecuteReader(CommandBehavior.CloseConnection);
                    return oleDbReader;
                }
            }
            catch (System.Exception e)
            {
                if (_dataConnection.State == ConnectionState.Open)
                    _dataConnection.Close();
                throw e;
            }
        }

        public OleDbDataReader GetDataReader(SqlQuery sqlText, params string[] orderSort)
        {
            // Null fields select every column.
            return GetDataReader(null, sqlText, orderSort);
        }

        /// <param name="fields">null 为查询全部</param>
        public OleDbDataReader GetDataReader(string[] fields,SqlQuery query, params string[] orderSort)
        {
            string oleDbCmdText;
            if (fields == null)
            {
                oleDbCmdText = GetSelectSql();
            }
            else
            {
                oleDbCmdText = GetSelectSql(fields);
            }

            if (!string.IsNullOrEmpty(query.SqlString))
            {
                // The trimmed text is written back into the caller's query.
                query.SqlString = query.SqlString.Trim();
                string isOrderSql = "^order\\s+by";
                // Unlike the paged builder, this check ignores case. "order by Id" is appended as
                // is, and "Title=@t" becomes " where Title=@t".
                Regex regex = new Regex(isOrderSql, RegexOptions.IgnoreCase);

                if (regex.IsMatch(query.SqlString.Trim()))
                {
                    oleDbCmdText += " " + query.SqlString;
                }
                else
                {
                    oleDbCmdText += " where " + query.SqlString;
                }
            }

            if (orderSort != null && orderSort.Length > 0)
            {
                // For example {"Id desc","Title"} gives " order by Id desc,Title". An all-empty
                // array adds nothing.
                string orderText = string.Join(",", orderSort);
                if (!string.IsNullOrEmpty(orderText))
                {
                    oleDbCmdText += " order by " + orderText;
                }
            }

            try
            {
                using (OleDbCommand oleDbCmd = new OleDbCommand(oleDbCmdText, _dataConnection))
                {
                    query.AddToOleDbCommand(oleDbCmd);

                    if (_dataConnection.State == ConnectionState.Closed)
                    {
                        _dataConnection.Open();
                    }
                    OleDbDataReader oleDbReader = oleDbCmd.ExecuteReader(CommandBehavior.CloseConnection);
                    return oleDbReader;
                }
            }
            catch (System.Exception e)
            {
                if (_dataConnection.State == ConnectionState.Open)
                    _dataConnection.Close();
                throw new Exception(e.Message + "\r\nCommandText:" + oleDbCmdText, e);
            }
        }

        /// <summary>
        /// 按条件从数据中删除数据
        /// </summary>
        /// <param name="query">查询字符串(不含 Where ,如: CourseID=@CourseID)</param>
        /// <returns>在数据库中被影响的行数</returns>
        public int Delete(SqlQuery query)
        {
            string sqlText = "delete from " + _tableName;
            // With an empty SqlString there is no where clause, so every row of the table is
            // deleted.
            if (!string.IsNullOrEmpty(query.SqlString))
            {
                sqlText += " where " + query.SqlString;
            }

            using (OleDbCommand oleDbCmd = new OleDbCommand(sqlText, _dataConnection))
            {
                query.AddToOleDbCommand(oleDbCmd);
                // Opened without a state check; finally closes it whether or not the delete
                // succeeds.
                _dataConnection.Open();

                try
                {
                    return oleDbCmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    throw new Exception(e.Message + "\r\nOleDbCommandText:" + sqlText);
                }
                finally
                {
                    if (_dataConnection.State == ConnectionState.Open)
                    {
                        _dataConnection.Close();
                    }

                }
            }
        }

        /// <summary>
        /// 按主关健值从表中删除数据
        /// </summary>
        /// <param name="pks">主关健值</param>
        /// <returns>在数据库中被影响的行数</returns>      
        public int Delete(params object[] pks)
        {
            string sqlText = GetDeleteSql();
            int ret;
            using (OleDbCommand oleDbCmd = new OleDbCommand(sqlText, _dataConnection))
            {
                OleDbParameterCollection paramCollection = oleDbCmd.Parameters;

                int i = 0;
                OleDbParameter param;
                foreach (SqlColumnInfo field in _sqlcolumns)
                {
                    if (field.IsKey)
                    {
                        param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                        paramCollection.Add(param);

                        // Key values are taken in column order. With keys A and B and pks {5}, A
                        // gets 5 and B gets no value, and extra values are ignored.
                        if (i < pks.Length)
                        {
                            param.Value = pks[i];
                            i++;
                        }
                    }
                }
                _dataConnection.Open();
                try
                {
                    ret = oleDbCmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + "\r\nOleDbCommandText:" + sqlText);
                }
                finally
                {
                    if (_dataConnection.State == ConnectionState.Open)
                    {
                        _dataConnection.Close();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Insert data to table
        /// </summary>
        /// <param name="paramval" >Value par :  Exclude Output type</param>
        public int Insert(object[] paramval)
        {
            // Values match the non-identity columns in order, and the SQL lists only as many
            // columns as values were given.
            string sqlText = GetInsertSql(paramval.Length);
            SqlColumnInfo pkField = null;

            try
            {
                using (OleDbCommand oleDbCmd = new OleDbCommand(sqlText, _dataConnection))
                {
                    OleDbParameterCollection paramCollection = oleDbCmd.Parameters;
                    int i = 0;
                    foreach (SqlColumnInfo field in _sqlcolumns)
                    {
                        OleDbParameter param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                        if (field.IsIdentity)
                        {
                            pkField = field;
                        }
                        else
                        {
                            if (i < paramval.Length)
                            {
                                paramCollection.Add(param);
                                object val = paramval[i];
                                // Null is replaced by a default for the column type: 0 for numeric
                                // and boolean types, DBNull for date types, and an empty string
                                // for anything else. For example null on an Integer column inserts
                                // 0.
                                if (val == null)
                                {
                                    if (field.DataType == OleDbType.BigInt
                                  || field.DataType == OleDbType.Boolean
                                  || field.DataType == OleDbType.Decimal
                                  || field.DataType == OleDbType.Double
                                  || field.DataType == OleDbType.Integer
                                  || field.DataType == OleDbType.Decimal
                                  || field.DataType == OleDbType.Numeric
                                  || field.DataType == OleDbType.TinyInt)
                                        val = 0;
                                    else if (field.DataType == OleDbType.Date
                                  || field.DataType == OleDbType.DBDate
                                  || field.DataType == OleDbType.DBTimeStamp)
                                        val = DBNull.Value;
                                    else

                                        val = string.Empty;
                                }
                                param.Value = val;
                                i++;
                            }
                            else
                            {
                                param.Value = null;
                            }
                        }
                    }

                    _dataConnection.Open();
                    try
                    {
                        int t = oleDbCmd.ExecuteNonQuery();
                        // When the table has an identity column, the result is no longer the
                        // affected-row count but max() of that column read straight after the
                        // insert. If ids 1 to 41 existed, the new row returns 42. The cast needs
                        // an int column.
                        if (pkField != null)
                        {
                            sqlText = "select max(" + pkField.Name + ") from " + _tableName;
                            oleDbCmd.CommandText = sqlText;
                            t = (int)oleDbCmd.ExecuteScalar();
                        }
                        return t;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        if (_dataConnection.State == ConnectionState.Open)
                        {
                            _dataConnection.Close();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new Exception(e.Message + "\r\nOleDbCommandText:" + sqlText);
            }
        }

        /// <summary>
        /// 更新记录
        /// </summary>
        /// <param name="fieldValues">Value par : Include pk</param>
        public int Update(params object[] fieldValues)
        {
            // Values match every column positionally, keys included. A null or missing value
            // leaves that column out. String values become parameters; every other type is written
            // into the SQL text as a literal.
            using (OleDbCommand oleDbCmd = new OleDbCommand())
            {
                oleDbCmd.Connection = _dataConnection;

                OleDbParameterCollection paramCollection = oleDbCmd.Parameters;
                string setText = "";
                string searchText = "";
                int i = 0;
                // Key parameters are held back and added after the set parameters. OleDb binds by
                // position, and the where clause follows the set list in the text.
                List<OleDbParameter> keyParams = new List<OleDbParameter>();
                foreach (SqlColumnInfo field in _sqlcolumns)
                {
                    if (fieldValues.Length > i && fieldValues[i] != null)
                    {
                        object val = fieldValues[i];
                        #region Value Type
                        if (val.GetType() == typeof(string))
                        {
                            OleDbParameter param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                            param.Value = fieldValues[i];
                            if (field.IsKey || field.IsIdentity)
                                keyParams.Add(param);
                            else
                                paramCollection.Add(param);
                        }
                        #endregion
                        #region PK
                        if (field.IsKey || field.IsIdentity)
                        {
                            if (searchText.Length > 0)
                            {
                                searchText += " and ";
                            }

                            if (val.GetType() == typeof(string))
                            {
                                searchText += field.Name + " =@" + field.Name;
                            }
                            #region Value Type
                            else
                            {
                                // A non-string key value is written inline, e.g. 7 gives "Id = 7".
                                searchText += field.Name + " = " + val;
                            }
                            #endregion
                        }
                        else
                        {
                            if (setText.Length > 0)
                            {
                                setText += ",";
                            }

                            if (val.GetType() == typeof(string))
                            {
                                setText += field.Name + " =@" + field.Name;
                            }
                            #region Value Type
                            else if (val.GetType() == typeof(bool))
                            {
                                // Booleans are written as 1 or 0.
                                setText += field.Name + " =" + ((bool)val ? "1" : "0");
                            }
                            else if (val.GetType() == typeof(DateTime))
                            {
                                // # delimits an Access date literal, with the value's default text
                                // between the marks.
                                setText += field.Name + " = #" + val + "#";
                            }
                            else if (val.GetType() == typeof(Guid))
                            {
                                // Braces delimit a Guid literal.
                                setText += field.Name + " = {" + val + "}";
                            }
                            else if (val.GetType().BaseType.Equals(typeof(System.Enum)))
                            {
                                // The enum is converted to the type Util.GetType gives for the
                                // column's OleDbType, e.g. a member with value 3 on an Integer
                                // column gives "= 3".
                                setText += field.Name + " = " + Convert.ChangeType(val, Util.GetType(field.DataType));
                            }
                            else
                            {
                                setText += field.Name + " = " + val;
                            }
                            #endregion
                        }
                        #endregion
                    }
                    i++;
                }
                foreach (OleDbParameter keyParam in keyParams)
                {
                    paramCollection.Add(keyParam);
                }
                if (searchText.Length == 0)
                {
                    // Thrown before any SQL runs when no key or identity value was supplied.
                    throw new System.Exception("not find pk ");
                }

                searchText = " where " + searchText;

                string sqlText = "update {0} set {1} {2} ";
                oleDbCmd.CommandText = string.Format(sqlText, _tableName, setText, searchText);

                _dataConnection.Open();

                try
                {
                    return oleDbCmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + "\r\nOleDbCommandText:" + oleDbCmd.CommandText);
                }
                finally
                {
                    if (_dataConnection.State == ConnectionState.Open)
                    {
                        _dataConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Sets only the listed columns, matched by position to fieldValues, and filters by sqlQ. A
        /// name not found in the columns throws.
        /// </summary>
        public int Update(SqlQuery sqlQ, string setFields, object[] fieldValues)
        {
            if (string.IsNullOrEmpty(setFields))
            {
                throw (new Exception("The fields must not be empty"));
            }

            #region Bluider String
            string[] fields = setFields.Split(',');
            using (OleDbCommand oleDbCmd = new OleDbCommand())
            {
                oleDbCmd.Connection = _dataConnection;

                OleDbParameterCollection paramCollection = oleDbCmd.Parameters;
                string setText = "";
                int BeginFrom = 0;
                foreach (string f in fields)
                {
                    SqlColumnInfo field = _sqlcolumns[f];
                    if (field != null)
                    {
                        object val = fieldValues[BeginFrom];

                        #region Value Type
                        // Only string values need a parameter, and these are added before sqlQ's
                        // so positional binding follows the text order.
                        if (val != null && val.GetType() == typeof(string))
                        {
                            OleDbParameter param = new OleDbParameter("@" + field.Name, field.DataType, field.Precision, field.Name);
                            param.Value = fieldValues[BeginFrom];
                            paramCollection.Add(param);
                        }
                        #endregion

                        if (setText.Length > 0)
                        {
                            setText += ",";
                        }

                        if (val == null)
                        {
                            // Null is written as a literal null rather than as a parameter.
                            setText += field.Name + " = null";
                        }
                        else if (val.GetType() == typeof(string))
                        {
                            setText += field.Name + " =@" + field.Name;
                        }
                        #region Value Type
                        else if (val.GetType() == typeof(bool))
                        {
                            setText += field.Name + " =" + ((bool)val ? "1" : "0");
                        }
                        else if (val.GetType() == typeof(DateTime))
                        {
                            setText += field.Name + " = #" + val + "#";
                        }
                        else if (val.GetType() == typeof(Guid))
                        {
                            setText += field.Name + " = {" + val + "}";
                        }
                        else if (val.GetType().BaseType.Equals(typeof(System.Enum)))
                        {
                            setText += field.Name + " = " + Convert.ChangeType(val, Util.GetType(field.DataType));
                        }
                        else
                        {
                            setText += field.Name + " = " + val;
                        }
                        #endregion
                        BeginFrom++;
                        // Stops when the values run out, e.g. "A,B,C" with two values sets only A
                        // and B. Values beyond the field count are ignored.
                        if (BeginFrom == fieldValues.Length)
                            break;
                        continue;
                    }
                    throw new Exception(" don't found field: " + f);
                }

                string searchText = sqlQ.SqlString;
                if (!string.IsNullOrEmpty(searchText))
                {
                    searchText = searchText.Trim();
                    // "Id=@id" becomes "where Id=@id"; text already starting with "where", in any
                    // case, is kept as is. An empty filter updates every row.
                    if (searchText.IndexOf("where", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        searchText = "where " + searchText;
                    }
                }
                #endregion

                string sqlText = "update {0} set {1} {2} ";
                oleDbCmd.CommandText = string.Format(sqlText, _tableName, setText, searchText);
                sqlQ.AddToOleDbCommand(oleDbCmd);
                _dataConnection.Open();
                try
                {
                    return oleDbCmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + "\r\nOleDbCommandText:" + oleDbCmd.CommandText);
                }
                finally
                {
                    if (_dataConnection.State == ConnectionState.Open)
                    {
                        _dataConnection.Close();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds nothing here; disposal is left to Base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
