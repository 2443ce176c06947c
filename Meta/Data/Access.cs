/*
 * Builds and runs SQL for one table whose column list is read from the database when the helper is
 * constructed. Each builder walks _fields, turning key fields into where conditions and identity
 * fields into SCOPE_IDENTITY outputs, and names each parameter "@" plus the field name. _tables
 * supplies join text that follows the table name. Insert, Update and Delete open dataConnection
 * for one call and close it in finally; GetData leaves that to the adapter's Fill, and reader
 * methods pass CommandBehavior.CloseConnection so the caller must close the reader. Paging joins a
 * temporary #PageIndex table only while its command text is built.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Meta.Data.Access;
using Meta.Data.Member;
using Meta.Diagnostics;

namespace Meta.Data
{
    /// <summary>
    /// 与表相关的数据库存取类
    /// </summary>
    public partial class SqlHelper : Base
    {
        private string GetInsertSql()
        {
            string columns = string.Empty;
            string param = string.Empty;
            string outpar = string.Empty;
            foreach (Field valpar in _fields)
            {
                if (valpar.IsIdentity)
                {
                    outpar = " SET @" + valpar.Name + " = SCOPE_IDENTITY()";
                    continue;
                }
                if (columns.Length > 0)
                {
                    columns += ",";
                    param += ",";
                }
                columns += valpar.Name;
                param += "@" + valpar.Name;
            }
            string sqltext = "insert into {0} ({1}) values( {2}) {3}";

            return string.Format(sqltext, _tableName, columns, param, outpar);
        }

        /// <summary>
        /// Works like GetInsertSql but stops after len non-identity columns, matching Insert, which
        /// fills values by position; with Name, Age and City and len 2, only Name and Age are used.
        /// Identity fields do not count towards len, but one after the cut-off is never reached and
        /// gets no SET clause. A len of 0 never equals the counter, so all columns are used.
        /// </summary>
        private string GetInsertSql(int len)
        {
            string columns = string.Empty;
            string param = string.Empty;
            string outpar = string.Empty;
            int i = 0;
            foreach (Field valpar in _fields)
            {
                if (valpar.IsIdentity)
                {
                    outpar = " SET @" + valpar.Name + " = SCOPE_IDENTITY()";
                    continue;
                }
                if (columns.Length > 0)
                {
                    columns += ",";
                    param += ",";
                }

                columns += valpar.Name;
                param += "@" + valpar.Name;
                i++;
                if (i == len)
                    break;

            }
            string sqltext = "insert into {0} ({1}) values( {2}) {3}";

            return string.Format(sqltext, _tableName, columns, param, outpar);
        }

        private SqlCommand GetInsertCommand()
        {
            // Used by Update(CommonData). Each field gets a parameter whose source column is the
            // field name, so the data adapter fills it from each added row.
            SqlCommand cmd = new SqlCommand(GetInsertSql(), dataConnection);
            SqlParameterCollection pc = cmd.Parameters;
            SqlParameter param;
            foreach (Field valpar in _fields)
            {
                param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                // An identity key becomes an output parameter so the adapter can read the new
                // value back into the row. The statement's SET @... = SCOPE_IDENTITY() supplies
                // that value.
                if (valpar.IsPK && valpar.IsIdentity)
                {
                    param.Direction = ParameterDirection.Output;
                }
                pc.Add(param);
            }

            return cmd;
        }

        private string GetUpdateSql()
        {
            string setstring = "";
            string whestring = "";
            foreach (Field valpar in _fields)
            {
                if (valpar.IsPK)
                {
                    if (whestring.Length > 0)
                        whestring += " and ";
                    whestring += valpar.Name + " =@" + valpar.Name;
                }
                else
                {
                    if (setstring.Length > 0)
                        setstring += ",";
                    setstring += valpar.Name + " =@" + valpar.Name;
                }
            }
            if (whestring.Length > 0)
                whestring = " where " + whestring;
            string sqltext = "update {0} set {1} {2} ";

            return string.Format(sqltext, _tableName, setstring, whestring);
        }

        private SqlCommand GetUpdateCommand()
        {
            // Every field gets a parameter, keys included, because the statement uses the keys in
            // its where clause and the rest in its set list.
            SqlCommand cmd = new SqlCommand(GetUpdateSql(), dataConnection);
            SqlParameterCollection pc = cmd.Parameters;
            SqlParameter param;
            foreach (Field valpar in _fields)
            {
                param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                pc.Add(param);
            }

            return cmd;
        }

        private string GetDeleteSql()
        {
            string sqltext = " delete from {0} where {1}";
            string whestring = "";
            foreach (Field valpar in _fields)
            {
                if (valpar.IsPK)
                {
                    if (whestring.Length > 0)
                        whestring += " and ";
                    whestring += valpar.Name + " =@" + valpar.Name;
                }
            }
            return string.Format(sqltext, _tableName, whestring);
        }

        private SqlCommand GetDeleteCommand()
        {
            SqlCommand cmd = new SqlCommand(GetDeleteSql(), dataConnection);
            SqlParameterCollection pc = cmd.Parameters;
            SqlParameter param;
            // Only key fields become parameters, matching the condition built by GetDeleteSql.
            foreach (Field valpar in _fields)
            {
                if (valpar.IsPK)
                {
                    param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                    pc.Add(param);
                }
            }

            return cmd;
        }

        private string GetSelectSql()
        {
            // The column text comes from _fields, so fields added by Join are selected too, and
            // the join text from _tables follows the table name.
            string sqlText = _fields.ToSqlText();
            sqlText = "select " + sqlText + " from " + _tableName;
            sqlText += _tables.ToSqlText();
            return sqlText;
        }

        private string GetSelectSql(string[] fields)
        {

            // Builds a new collection holding only the named fields, in the order given, so the
            // select list follows the caller's order.
            FieldCollection selfs = new FieldCollection();
            foreach (string item in fields)
            {
                Field fd = _fields[item];
                selfs.Insert(fd);
            }
            string sqlText = selfs.ToSqlText();
            sqlText = "select " + sqlText + " from " + _tableName;
            sqlText += _tables.ToSqlText();
            return sqlText;
        }

        private SqlCommand GetPageCommand(int pageSize, int pageIndex, string sqlText, out SqlParameter outSp)
        {
            string tempPkString = "";
            string pkSqlString = "";
            string pkJoinString = "";
            string wherePK = "";
            foreach (Field valpar in _fields)  
            {
                if (valpar.IsPK)
                {
                    if (tempPkString.Length > 0)
                    {
                        tempPkString += ",";
                        pkSqlString += ",";
                        pkJoinString += ",";
                        wherePK += " and ";
                    }

                    // Temp table column definition from the enum name, e.g. "Id Int"; character
                    // keys also get their size, e.g. "Code NVarChar(20)".
                    tempPkString += valpar.Name + " " + valpar.DbType + "";
                    if (valpar.DbType == SqlDbType.Char || valpar.DbType == SqlDbType.NChar || valpar.DbType == SqlDbType.VarChar || valpar.DbType == SqlDbType.NVarChar)
                        tempPkString += "(" + valpar.Size + ")";
                    pkSqlString += valpar.Name;
                    // Key columns are qualified with their table name, e.g. "T.Id", so the key
                    // select still names one column when _tables adds joins.
                    pkJoinString += valpar.TableName + "." + valpar.Name;
                    // Join condition between the table and the temp table, e.g. "T.Id=
                    // #PageIndex.Id", used by the Join call below.
                    wherePK += valpar.TableName + "." + valpar.Name + "= #PageIndex." + valpar.Name;
                }
            }

            // fromSql is built before #PageIndex is joined, so the count and the key insert read
            // only the caller's tables.
            string fromSql = _tableName + _tables.ToSqlText();
            string sqlSearchKeyColumnAndDelTbl = @"^order\s+by";
            Regex reWhere = new Regex(sqlSearchKeyColumnAndDelTbl);
            // Text starting with "order by" is appended as it is; anything else becomes a where
            // condition. GetData and GetDataReader add their sort as " order by ...", so an empty
            // condition with a sort gives e.g. "T order by Name". This match is case-sensitive,
            // unlike the one in GetDataReader(fields, sqlText, orderSort).
            if (!string.IsNullOrEmpty(sqlText))
            {
                if (!reWhere.IsMatch(sqlText.Trim()))
                    fromSql += " where " + sqlText;
                else
                    fromSql += " " + sqlText;
            }

            //回收数据的数量
            string countFromSql = fromSql;
            int ndx = -1;
            // The count source drops everything from the first "order by", because count(*) cannot
            // be combined with ordering on an ungrouped column. A match at index 0 cannot occur
            // here, since fromSql starts with the table name.
            if ((ndx = countFromSql.IndexOf("order by", StringComparison.OrdinalIgnoreCase)) > 0)
            {
                countFromSql = countFromSql.Substring(0, ndx);
            }

            // The temp table is joined only for the GetSelectSql call in the string.Format below,
            // which yields the full select joined on the key columns. It is removed again before
            // returning so later queries on this helper do not reference it. No fields are passed,
            // so _fields stays unchanged.
            Join("#PageIndex", wherePK);

            var textEntry = @"           
            BEGIN
            DECLARE @PageLowerBound int 
            DECLARE @PageUpperBound int             
             
            DECLARE @RowsToReturn int
            SET @RowsToReturn = @PageSize * @PageIndex
            SET ROWCOUNT @RowsToReturn
          
            SET @PageLowerBound = @PageSize * ( @PageIndex - 1)  
            SET @PageUpperBound = @PageLowerBound + @PageSize + 1

            set @ReturnRecordCount = (select count(*) from {5}) 
            
            CREATE TABLE #PageIndex 
            ( 
                  IndexId int IDENTITY (1, 1) NOT NULL,
                  {0}
             ) 
          
           INSERT INTO #PageIndex ({1}) select {2} from {3}  

           {4} where #PageIndex.IndexID > @PageLowerBound AND #PageIndex.IndexID < @PageUpperBound  order by IndexID 
           
           END ";

            // Slots: {0} temp column definitions, {1} key names, {2} qualified key names, {3}
            // filtered source, {4} full select with the #PageIndex join, {5} count source.
            string protoString = string.Format(textEntry, tempPkString, pkSqlString, pkJoinString, fromSql, GetSelectSql(), countFromSql);

            SqlCommand prototypeCmd = new SqlCommand(protoString, dataConnection);
            prototypeCmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
            prototypeCmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;

            // The total row count comes back through this output parameter, which the caller
            // receives as outSp.
            SqlParameter outsp = prototypeCmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Int);
            outsp.Direction = ParameterDirection.Output;

            outSp = outsp;
            _tables.Remove("#PageIndex");

            return prototypeCmd;
        }

        /// <summary>
        /// 获得可分页的数据集
        /// </summary>
        /// <param name="pageSize">每页大小</param>
        /// <param name="pageIndex">当前页码（从1开始）</param>
        /// <param name="sqlText">where 条件（不要带where）</param>
        /// <param name="count">输出记录总数</param>
        /// <param name="orderSort">排序字符串，列名</param>
        /// <returns>CommonData 数据集</returns> 
        public CommonData GetData(int pageSize, int pageIndex, string sqlText, out int count, params string[] orderSort)
        {
            CommonData data = null;

            data = new CommonData(_tableName);
            SqlParameter outsp;
            string newtext = sqlText;
            // The sort is appended to the condition and passed to GetPageCommand. E.g. sqlText
            // "State=1" with orderSort "Name","Id" gives "State=1 order by Name,Id".
            if (orderSort != null && orderSort.Length > 0)
            {
                newtext = newtext + " order by " + string.Join(",", orderSort);
            }
            using (SqlCommand cmd = GetPageCommand(pageSize, pageIndex, newtext, out outsp))
            {
                dataAdapter.SelectCommand = cmd;
                // Fill opens and closes the connection itself when it is closed, and the output
                // count is set once the batch has finished.
                dataAdapter.Fill(data);
                // If no count came back, GetCount runs a separate count with the original
                // condition, without the sort.
                if (outsp.Value == null)
                    count = GetCount(sqlText);
                else
                    count = (int)outsp.Value;

                return data;
            }
        }

        /// <summary>
        /// 获得可分页的DataReader
        /// </summary>
        /// <param name="pageSize">每页大小</param>
        /// <param name="pageIndex">当前页码（从1开始）</param>
        /// <param name="sqlText">where 条件（不要带where）</param>
        /// <param name="count">输出记录总数</param>
        /// <param name="orderSort">排序字符串，列名</param>
        /// <returns>SqlDataReader 对象</returns> 
        public SqlDataReader GetDataReader(int pageSize, int pageIndex, string sqlText, out int count, params string[] orderSort)
        {

            string newtext = sqlText;
            if (orderSort != null && orderSort.Length > 0)
            {
                newtext = newtext + " order by " + string.Join(",", orderSort);
            }

            SqlParameter outsp;

            // Because of CommandBehavior.CloseConnection, the returned reader keeps dataConnection
            // open until the caller closes it.
            using (SqlCommand cmd = GetPageCommand(pageSize, pageIndex, newtext, out outsp))
            {
                if (dataConnection.State == ConnectionState.Closed)
                    dataConnection.Open();
                SqlDataReader rd = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Output parameters are set only after the reader is closed, so here the count
                // normally comes from GetCount on its own connection.
                if (outsp.Value == null)
                    count = GetCount(sqlText);
                else
                    count = (int)outsp.Value;
                return rd;
            }
        }

        private int GetCount(string sqlText)
        {
            // A new connection from Settings.ConnectionString lets the count run while
            // dataConnection is held by an open reader, as in the paged GetDataReader.
            using (SqlConnection conn = new SqlConnection(Settings.ConnectionString))
            {
                string countFromSql = _tableName + _tables.ToSqlText();
                if (!string.IsNullOrEmpty(sqlText))
                {
                    // Unlike GetPageCommand, the text is always added as a where condition;
                    // callers pass the condition without their sort.
                    countFromSql += " where " + sqlText;
                }
                int ndx = -1;
                // Everything from "order by" on is cut, e.g. "T where A=1 order by B" becomes "T
                // where A=1 ".
                if ((ndx = countFromSql.IndexOf("order by", StringComparison.OrdinalIgnoreCase)) > 0)
                {
                    countFromSql = countFromSql.Substring(0, ndx);
                }

                using (SqlCommand countCmd = new SqlCommand("select count(*) from " + countFromSql, conn))
                {
                    conn.Open();
                    // The scalar is turned into text and parsed, so the count ends up as an int
                    // whatever numeric type the server returns.
                    int rcdsCount = int.Parse((countCmd.ExecuteScalar()).ToString());
                    conn.Close();
                    return rcdsCount;
                }
            }


        }

        /// <summary>
        /// 查询并返回SqlDataReader对象
        /// </summary>
        /// <returns>DataReader</returns>
        public SqlDataReader GetDataReader()
        {
            // The SQL text is built before the try so it can be added to the error message.
            string sqlText = GetSelectSql();
            try
            {


                using (SqlCommand cmd = new SqlCommand(sqlText, dataConnection))
                {
                    if (dataConnection.State == ConnectionState.Closed)
                        dataConnection.Open();
                    // CommandBehavior.CloseConnection closes dataConnection when the caller closes
                    // the reader.
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
            }
            catch (Exception e)
            {
                // On failure no reader exists to close the connection, so it is closed here and
                // the error is rethrown with the command text.
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
                throw new Exception(e.Message + "\r\nCommandText:" + sqlText, e);
            }
        }

        /// <summary>
        /// 查询并返回SqlDataReader对象
        /// </summary>
        /// <param name="fields">字段列表数组</param>
        public SqlDataReader GetDataReader(string[] fields)
        {
            try
            {

                using (SqlCommand cmd = new SqlCommand(GetSelectSql(fields), dataConnection))
                {
                    if (dataConnection.State == ConnectionState.Closed)
                        dataConnection.Open();
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
            }
            catch (Exception err)
            {
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
                // This variant rethrows the caught exception without adding the command text.
                throw err;
            }
        }
        /// <summary>
        /// 根据查询条件返回相应的数据对象
        /// </summary>
        /// <param name="sqlText">Sql查询条件，不需要写'where'关键字</param>
        /// <param name="orderSort">查询排序字段列表，如：column asc,其中asc为排序方式</param>
        /// <returns>DataReader</returns>
        public SqlDataReader GetDataReader(string sqlText, params string[] orderSort)
        {
            return GetDataReader(null, sqlText, orderSort);
        }
        /// <summary>
        /// 查询并返回SqlDataReader对象
        /// </summary>
        /// <param name="fields">字段列表数组</param>
        /// <param name="sqlText">Sql查询条件，不需要写'where'关键字</param>
        /// <param name="orderSort">查询排序字段列表， 如：user asc,其中asc为排序方式</param>
        public SqlDataReader GetDataReader(string[] fields, string sqlText, params string[] orderSort)
        {
            // A null field list selects every field in _fields.
            string sqlCommand = fields == null ? GetSelectSql(): GetSelectSql(fields);

            if (!string.IsNullOrEmpty(sqlText))
            {
                sqlText = sqlText.Trim();
                string sqlSearchKeyColumnAndDelTbl = @"^order\s+by";
                // A condition starting with "order by", in any case, is appended as sort text
                // rather than after where. E.g. "order by Name desc" gives the select followed by
                // " order by Name desc".
                Regex reWhere = new Regex(sqlSearchKeyColumnAndDelTbl, RegexOptions.IgnoreCase);
                if (reWhere.IsMatch(sqlText.Trim()))
                {
                    sqlCommand += " " + sqlText;
                }
                else
                {
                    sqlCommand += " where " + sqlText;
                }
            }

            if (orderSort != null && orderSort.Length > 0)
            {
                // The orderSort entries are joined with commas, e.g. "Name asc" and "Id" become "
                // order by Name asc,Id".
                sqlCommand += " order by " + string.Join(",", orderSort);
            }

            try
            {

                using (SqlCommand cmd = new SqlCommand(sqlCommand, dataConnection))
                {
                    if (dataConnection.State == ConnectionState.Closed)
                        dataConnection.Open();
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
            }
            catch (Exception err)
            {
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
                throw new Exception(err.Message + "\r\nCommandText:" + sqlCommand, err);
            }
        }

        /// <summary>
        /// 查询并返回CommonData对象
        /// </summary>
        public CommonData GetData()
        {
            CommonData data = null;

            data = new CommonData(_tableName);

            using (SqlCommand cmd = new SqlCommand(GetSelectSql(), dataConnection))
            {
                dataAdapter.SelectCommand = cmd;
                // The adapter's "Table" mapping set in the constructor puts the rows into the
                // table named _tableName.
                dataAdapter.Fill(data);
                return data;
            }
        }
        /// <summary>
        /// 根据查询条件返回相应的数据对象
        /// </summary>
        /// <param name="sqlText">Sql查询条件，不需要写'where'关键字</param>
        /// <param name="orderSort">查询排序字段列表，如：column asc,其中asc为排序方式</param>
        public CommonData GetData(string sqlText, params string[] orderSort)
        {
            return GetData(null, sqlText, orderSort);
        }
        /// <summary>
        /// 查询并返回CommonData对象
        /// </summary>
        /// <param name="fields">字段列表数组</param>
        /// <param name="sqlText">Sql查询条件，不需要写'where'关键字</param>
        /// <param name="orderSort">查询排序字段列表， 如：user asc,其中asc为排序方式</param>
        public CommonData GetData(string[] fields, string sqlText, params string[] orderSort)
        {
            string sqlCommand = fields == null ? GetSelectSql() : GetSelectSql(fields);
            // Any non-empty condition goes after where. Unlike GetDataReader, a leading "order by"
            // is not recognised, so sorting must go through orderSort.
            if (sqlText != null && sqlText != string.Empty)
            {
                sqlCommand += " where " + sqlText;
            }

            if (orderSort != null && orderSort.Length > 0)
            {
                sqlCommand += " order by " + string.Join(",", orderSort);
            }
            CommonData data = null;

            data = new CommonData(_tableName);

            using (SqlCommand cmd = new SqlCommand(sqlCommand, dataConnection))
            {
                dataAdapter.SelectCommand = cmd;
                dataAdapter.Fill(data);
                return data;
            }
        }

        /// <summary>
        /// 根据查询条件删除相应的对象
        /// </summary>
        /// <param name="sqlText">Sql查询条件，不需要写'where'关键字</param>
        /// <returns>影响行数</returns>
        public int Delete(string sqlText)
        {
            // With a null or empty condition, the statement has no where clause and applies to
            // every row of the table.
            string sqlCommand = "delete from " + _tableName;

            if (!string.IsNullOrEmpty(sqlText))
            {
                sqlCommand += " where " + sqlText;
            }

            using (SqlCommand cmd = new SqlCommand(sqlCommand, dataConnection))
            {
                // The connection is opened for this call only and closed in finally; failures are
                // rethrown with the command text.
                dataConnection.Open();
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    throw new Exception("SqlCommandText:" + sqlCommand + "\n" + err.Message);
                }
                finally
                {
                    if (dataConnection.State == ConnectionState.Open)
                        dataConnection.Close();
                }
            }
        }

        /// <summary>
        /// 根据查询条件删除相应的对象
        /// </summary>
        /// <param name="pks">主键参数列表</param>
        /// <returns>影响行数</returns>
        public int Delete(params object[] pks)
        {
            // Key values are matched by position to the key fields in _fields order, e.g. keys A
            // and B with pks (7, 9) set @A=7 and @B=9. Extra values are ignored, and key
            // parameters beyond pks.Length are added without a value.
            string sqlCommand = GetDeleteSql();
            using (SqlCommand cmd = new SqlCommand(sqlCommand, dataConnection))
            {
                SqlParameterCollection pc = cmd.Parameters;
                SqlParameter param;
                int j = 0;
                foreach (Field valpar in _fields)
                {
                    if (valpar.IsPK)
                    {
                        param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                        pc.Add(param);
                        if (j < pks.Length)
                        {
                            param.Value = pks[j];
                            j++;
                        }
                    }
                }

                dataConnection.Open();
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    throw new Exception("SqlCommandText:" + sqlCommand + "\n" + err.Message);
                }
                finally
                {
                    if (dataConnection.State == ConnectionState.Open)
                        dataConnection.Close();
                }
            }
        }
        /// <summary>
        /// 插入相应的对象
        /// </summary>
        /// <param name="paramval">对象属性的列表数组</param>
        public int Insert(params object[] paramval)
        {
            // Values are matched by position to the non-identity fields in _fields order, and
            // GetInsertSql(paramval.Length) names exactly those columns. Returns the new identity
            // value when the table has an identity field, otherwise the number of affected rows.
            string sqlCommand = GetInsertSql(paramval.Length);
            try
            {
                using (SqlCommand cmd = new SqlCommand(sqlCommand, dataConnection))
                {
                    //add params
                    SqlParameterCollection pc = cmd.Parameters;
                    SqlParameter outsp = null;

                    int j = 0;
                    foreach (Field valpar in _fields)
                    {
                        SqlParameter param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                        // Each identity field gets an output parameter; the last one seen is the
                        // one whose value is returned.
                        if (valpar.IsIdentity)
                        {
                            param.Direction = ParameterDirection.Output;
                            pc.Add(param);
                            outsp = param;
                            continue;
                        }
                        if (j < paramval.Length)
                        {
                            pc.Add(param);
                            object value = paramval[j];
                            // DateTime.MinValue is written as NULL.
                            if (value is DateTime && (DateTime)value == DateTime.MinValue)
                                value = DBNull.Value;
                            // Null values get a type default: 0 for numeric and bit columns, NULL
                            // for date and uniqueidentifier columns, and an empty string for the
                            // rest. E.g. null for an Int column inserts 0.
                            if (value == null)
                            {
                                if (valpar.DbType == SqlDbType.BigInt || valpar.DbType == SqlDbType.Bit || valpar.DbType == SqlDbType.Decimal || valpar.DbType == SqlDbType.Float || valpar.DbType == SqlDbType.Int || valpar.DbType == SqlDbType.Money || valpar.DbType == SqlDbType.Real || valpar.DbType == SqlDbType.SmallInt || valpar.DbType == SqlDbType.SmallMoney || valpar.DbType == SqlDbType.TinyInt)
                                {
                                    value = 0;
                                }
                                else if (valpar.DbType == SqlDbType.DateTime || valpar.DbType == SqlDbType.SmallDateTime || valpar.DbType == SqlDbType.UniqueIdentifier)
                                {
                                    value = DBNull.Value;
                                }
                                else
                                {
                                    value = string.Empty;
                                }
                            }

                            param.Value = value;
                            j++;
                        }
                        else
                        {
                            // Fields past the supplied values stay out of the parameter
                            // collection, matching the columns left out of the statement.
                            param.Value = null;
                        }

                    }

                    dataConnection.Open();
                    try
                    {
                        int re = cmd.ExecuteNonQuery();
                        if (outsp != null)
                            return (int)outsp.Value;
                        return re;
                    }
                    catch (Exception err)
                    {
                        throw err;
                    }
                    finally
                    {
                        if (dataConnection.State == ConnectionState.Open)
                            dataConnection.Close();
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure, including opening the connection, is rethrown with the command text
                // in the message.
                throw new Exception("SqlCommandText:" + sqlCommand + "\n" + err.Message);
            }
        }
        /// <summary>
        /// 根据对象属性的列表数组更新对象
        /// </summary>
        /// <param name="fieldValues">指定对象属性的列表数组，顺序要与对应的“指定更新字段”的字段位置对应。提示，如果值为空，则认为是不需要数据库更新的字段，用来跳过字段。但PK的值不能为空</param>
        /// <returns>影响行数</returns>
        public int Update(params object[] fieldValues)
        {
            // Values are matched by position to all fields in _fields order, keys included. A null
            // value, or a position past the end of the values, skips that field. Non-null key
            // values build the where clause and the rest build the set list, e.g. Id (key), Name
            // and Age with (5, null, 30) give "update T set Age =@Age  where Id =@Id ". Without
            // any key value it throws before the connection is opened.
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = dataConnection;
                SqlParameterCollection pc = cmd.Parameters;
                string setstring = "";
                string whestring = "";
                int j = 0;
                foreach (Field valpar in _fields)
                {
                    if ((fieldValues.Length > j) && fieldValues[j] != null)
                    {
                        SqlParameter param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                        param.Value = fieldValues[j];
                        pc.Add(param);
                        if (valpar.IsPK)
                        {
                            if (whestring.Length > 0)
                                whestring += " and ";
                            whestring += valpar.Name + " =@" + valpar.Name;
                        }
                        else
                        {
                            if (setstring.Length > 0)
                                setstring += ",";
                            setstring += valpar.Name + " =@" + valpar.Name;
                        }
                    }
                    j++;
                }
                if (whestring.Length == 0)
                {
                    throw new Exception("not find pk ");
                }
                whestring = " where " + whestring;
                string sqltext = "update {0} set {1} {2} ";
                cmd.CommandText = string.Format(sqltext, _tableName, setstring, whestring);

                dataConnection.Open();
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    throw new Exception("SqlCommandText:" + cmd.CommandText + "\n" + err.Message);
                }
                finally
                {
                    if (dataConnection.State == ConnectionState.Open)
                        dataConnection.Close();
                }
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="whereString">where 条件</param>
        /// <param name="setFields">要更新的字段列表（逗号分开）</param>
        /// <param name="fieldValues">字段对应的值</param>
        /// <returns>影响行数</returns>
        public int Update(string whereString, string setFields, params object[] fieldValues)
        {
            // setFields lists the columns to set, separated by commas, and values are consumed in
            // the same order. The loop stops when values run out, so extra names are ignored. E.g.
            // ("Id=5", "Name,Age", "a", 3) gives "update T set Name =@Name,Age =@Age where Id=5 ".
            if (string.IsNullOrEmpty(setFields))
                throw new Exception("The fields must not be empty");
            using (SqlCommand cmd = new SqlCommand())
            {
                string[] arryFields = setFields.Split(',');

                cmd.Connection = dataConnection;
                SqlParameterCollection pc = cmd.Parameters;
                string setstring = "";
                int j = 0;
                foreach (string fieldName in arryFields)
                {
                    Field valpar = _fields[fieldName];
                    // An unknown field name throws before anything is sent.
                    if (valpar == null)
                    { 
                        throw new Exception(" don't found field: " + fieldName);
                    }
                    SqlParameter param = new SqlParameter("@" + valpar.Name, valpar.DbType, valpar.PRECISION, valpar.Name);
                    param.Value = fieldValues[j];
                    pc.Add(param);

                    if (setstring.Length > 0)
                        setstring += ",";
                    setstring += valpar.Name + " =@" + valpar.Name;
                    j++;
                    if (j == fieldValues.Length)
                        break;
                }

                var newWhere = whereString;
                // A condition already starting with "where", in any case, is used as it is;
                // otherwise "where " is put in front. An empty condition adds no where clause, so
                // every row is updated.
                if (!string.IsNullOrEmpty(newWhere))
                {
                    newWhere = newWhere.Trim();
                    if (newWhere.IndexOf("where", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        newWhere = "where " + newWhere;
                    }
                }
                string sqltext = "update {0} set {1} {2} ";
                cmd.CommandText = string.Format(sqltext, _tableName, setstring, newWhere);

                dataConnection.Open();
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    throw new Exception("SqlCommandText:" + cmd.CommandText + "\n" + err.Message);
                }
                finally
                {
                    if (dataConnection.State == ConnectionState.Open)
                        dataConnection.Close();
                }
            }
        }

        /// <summary>
        /// 更新CommonData对象
        /// </summary>
        public void Update(CommonData data)
        {
            // The adapter sends an insert, update or delete for each added, modified or deleted
            // row of the _tableName table, using commands built from _fields. AcceptChanges then
            // runs only if all of them succeeded.
            dataAdapter.DeleteCommand = GetDeleteCommand();
            dataAdapter.UpdateCommand = GetUpdateCommand();
            dataAdapter.InsertCommand = GetInsertCommand();

            try
            {
                dataAdapter.Update(data, _tableName);
                data.AcceptChanges();
            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="tableName">表名称</param>
        public SqlHelper(SqlConnection conn, string tableName)
            : base(conn)
        {
            try
            {
                Log.Write(thisIndex + "创建 -- " + tableName + " c=" + conn.Database);

                _tableName = tableName;
                // Maps the adapter's default "Table" result to _tableName, so Fill and
                // Update(CommonData) work on a table with that name.
                dataAdapter.TableMappings.Add("Table", _tableName);

                _tables = new TableCollection();

                // Field metadata is read through a new connection built from conn's connection
                // string, leaving conn itself untouched.
                SqlConnection tempConn = new SqlConnection(conn.ConnectionString);
                using (Fields fm = new Fields(tempConn))
                {
                    // _fields is read from the table's schema, so every builder follows its column
                    // order and its key and identity flags.
                    _fields = fm.GetFields(_tableName);
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tableName">表名称</param>
        public SqlHelper(string tableName)
        {
            try
            {
                // Same setup as the other constructor, but the metadata is read through Fields'
                // parameterless constructor.
                Log.Write(thisIndex + "创建 -- " + tableName + "!");
                _tableName = tableName;
                dataAdapter.TableMappings.Add("Table", _tableName);

                _tables = new TableCollection();

                using (Fields fm = new Fields())
                {
                    _fields = fm.GetFields(_tableName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 关闭连接，销毁对象
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Log.Write(thisIndex + "释放 -- " + _tableName + "!");
            base.Dispose(disposing);
        }

        /// <summary>
        /// 返回绑定的表里字段集
        /// </summary>
        public FieldCollection Fields
        {
            get
            {
                return _fields;
            }

        }

        /// <summary>
        /// 返回绑定的表
        /// </summary>
        public TableCollection Tables
        {
            get
            {
                return _tables;
            }
        }

        /// <summary>
        /// 将表与当前表做连接
        /// </summary>
        /// <param name="tbname">表名</param>
        /// <param name="sqlText">连接where条件sql文</param>
        /// <param name="fields">连接表要取出的字段</param>
        public void Join(string tbname, string sqlText, params Field[] fields)
        {
            // The table and its join condition go into _tables, and the given fields go into
            // _fields. Since every builder walks _fields, joined fields appear in everything built
            // afterwards, including insert and update statements.
            _tables.Add(tbname, sqlText);
            foreach (Field tempField in fields)
            {
                _fields.Insert(tempField);
            }
        }

        /// <summary>
        /// 存储可重构的字段集合
        /// </summary>
        private FieldCollection _fields;
        /// <summary>
        /// 存储可重用的表集合
        /// </summary>
        private TableCollection _tables;
        /// <summary>
        /// 存储表名
        /// </summary>
        private string _tableName;
    }

}
