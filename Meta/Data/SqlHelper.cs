/*
 * Static helpers map entity codes and content type IDs to prefixed table names and types, build
 * order-by and keyword conditions, and move object property values to and from table rows.
 * Instance methods run parameterized SqlQuery selects on the helper's connection. Object access
 * creates a SqlHelper for the table, walks its Fields and builds a value array by matching column
 * names to properties, so the array order follows the table's columns. Readers are opened with
 * CommandBehavior.CloseConnection, so closing a reader closes dataConnection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Meta.Data
{
    /// <summary>
    /// 表名与类型的查找, 对象与表记录之间的存取, 以及带参数的查询
    /// </summary>
    public partial class SqlHelper
    {
        /// <summary>
        /// 加上表前缀的表名
        /// </summary>
        public static string GetTableName(string name)
        {
            return DataHelper.Tableprefix + name;
        }

        /// <summary>
        /// 实体配置(entity.config)中代码对应的表名
        /// </summary>
        public static string GetTableNameByCode(string code)
        {
            Entity entity = EntityConfig.GetConfig().FindNode(code);
            // An unknown code is used as the table name itself, so the result is still prefixed.
            return GetTableName(entity == null ? code : entity.Table);
        }

        /// <summary>
        /// 内容类型(contents.config 中的 ID)对应的表名
        /// </summary>
        public static string GetTableNameByCode(int typeId)
        {
            return GetTableNameByCode(Meta.Contents.ContentConfig.GetCode(typeId));
        }

        /// <summary>
        /// 实体配置中代码对应的数据类型
        /// </summary>
        public static Type GetType(string code)
        {
            Entity entity = EntityConfig.GetConfig().FindNode(code);
            // Entity.Assembly must be a type name that Type.GetType can resolve; otherwise the
            // result is null, just as for an unknown code.
            return entity == null ? null : Type.GetType(entity.Assembly);
        }

        /// <summary>
        /// 排序语句(" order by ..."), 没有排序设置时按发布时间倒序
        /// </summary>
        public static string GetSqlOrder(SortOrder sortOrder)
        {
            // Each set flag adds one term in a fixed order, whatever order the flags were combined
            // in, and the extra Fields follow. Example: SortOrder|TotalViewDesc with no fields
            // gives " order by sortorder desc,totalview desc".
            SortOrderFlags flags = sortOrder.HasFlags ? sortOrder.OrderSortFlags : SortOrderFlags.CreatedDateDesc;
            List<string> order = new List<string>();
            if ((flags & SortOrderFlags.SortOrder) != 0) order.Add("sortorder desc");
            if ((flags & SortOrderFlags.CreatedDate) != 0) order.Add("dateline");
            if ((flags & SortOrderFlags.CreatedDateDesc) != 0) order.Add("dateline desc");
            if ((flags & SortOrderFlags.TotalView) != 0) order.Add("totalview");
            if ((flags & SortOrderFlags.TotalViewDesc) != 0) order.Add("totalview desc");
            order.AddRange(sortOrder.Fields);
            return order.Count == 0 ? "" : " order by " + string.Join(",", order.ToArray());
        }

        /// <summary>
        /// 关键词(空格或逗号分开)的条件: 每个关键词都要出现在某一个字段中
        /// </summary>
        public static string WordToSql(string words, params string[] fields)
        {
            List<string> all = new List<string>();
            // Empty or blank words give "1=1", so the result can always follow where or and.
            // Example: "a b" with fields t and c gives "((t like '%a%' or c like '%a%') and (t
            // like '%b%' or c like '%b%'))".
            foreach (string word in words.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                List<string> any = new List<string>();
                foreach (string field in fields)
                {
                    any.Add(field + " like '%" + word.Replace("'", "''") + "%'");
                }
                all.Add("(" + string.Join(" or ", any.ToArray()) + ")");
            }
            return all.Count == 0 ? "1=1" : "(" + string.Join(" and ", all.ToArray()) + ")";
        }

        /// <summary>
        /// 按操作类型新建、更新或删除对象对应的记录, 新建时返回自增主键
        /// </summary>
        public static int ObjectAccess(object o, string tableName, ActionType action)
        {
            switch (action)
            {
                // Any action other than Create or Delete is treated as an update.
                case ActionType.Create:
                    return DataInsert(o, tableName);
                case ActionType.Delete:
                    return DataDelete(o, tableName);
                default:
                    return DataUpdate(o, tableName);
            }
        }

        /// <summary>
        /// 以对象的同名属性插入一条记录, 返回自增主键(没有自增列时返回影响行数)
        /// </summary>
        public static int DataInsert(object o, string tableName)
        {
            using (SqlHelper helper = new SqlHelper(tableName))
            {
                List<object> values = new List<object>();
                foreach (Field f in helper.Fields)
                {
                    // Identity columns are skipped, so the values line up with the non-identity
                    // columns in Fields order.
                    if (!f.IsIdentity) values.Add(GetValue(o, f.Name));
                }
                return helper.Insert(values.ToArray());
            }
        }

        /// <summary>
        /// 以对象的主键属性更新其余同名属性, 值为 null 的属性不更新
        /// </summary>
        public static int DataUpdate(object o, string tableName)
        {
            using (SqlHelper helper = new SqlHelper(tableName))
            {
                List<object> values = new List<object>();
                foreach (Field f in helper.Fields)
                {
                    // Every column gets a slot so that positions match Fields. A non-key identity
                    // column is given null so that it is not written, while the key keeps its
                    // value to find the row.
                    values.Add(f.IsIdentity && !f.IsPk ? null : GetValue(o, f.Name));
                }
                return helper.Update(values.ToArray());
            }
        }

        /// <summary>
        /// 删除记录, o 为对象(取其主键属性)或主键值
        /// </summary>
        public static int DataDelete(object o, string tableName)
        {
            // A string, Guid or primitive is taken as the key value itself and used for every key
            // column; anything else is read by property name for each key column.
            bool key = o is string || o is Guid || o.GetType().IsPrimitive;
            using (SqlHelper helper = new SqlHelper(tableName))
            {
                List<object> pks = new List<object>();
                foreach (Field f in helper.Fields)
                {
                    if (f.IsPk) pks.Add(key ? o : GetValue(o, f.Name));
                }
                return helper.Delete(pks.ToArray());
            }
        }

        /// <summary>
        /// 对象的同名属性值(忽略大小写), 枚举取其数值; 没有时为 null. The table's columns decide what is
        /// stored: BaseObject.Fields ([Property(false,false,false)], kept out of editors and lists) is stored
        /// where the table has a Fields column (messages, collects).
        /// </summary>
        internal static object GetValue(object o, string name)
        {
            PropertyInfo pi = ODConvert.GetProperty(o.GetType(), name);
            if (pi == null || !pi.CanRead) return null;
            object value = pi.GetValue(o, null);
            // Enums are passed as their underlying integer; for example, an int-based enum value 2
            // becomes the int 2.
            return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
        }

        /// <summary>
        /// 将表与当前表做左连接
        /// </summary>
        public void JoinTable(string tbname, string sqlText, params Field[] fields)
        {
            Join(tbname, sqlText, fields);
        }

        /// <summary>
        /// 根据带参数的查询条件返回数据
        /// </summary>
        public SqlDataReader GetDataReader(SqlQuery query, params string[] orderSort)
        {
            return GetDataReader(null, query, orderSort);
        }

        /// <summary>
        /// 根据带参数的查询条件返回指定字段(fields 为 null 时全部字段)的数据
        /// </summary>
        public SqlDataReader GetDataReader(string[] fields, SqlQuery query, params string[] orderSort)
        {
            string sqlCommand = fields == null ? GetSelectSql() : GetSelectSql(fields);
            string sqlText = (query.SqlString ?? "").Trim();
            if (sqlText.Length > 0)
            {
                // A condition that begins with order by is appended after a space instead of after
                // where, so SqlString can carry only a sort.
                sqlCommand += (Regex.IsMatch(sqlText, @"^order\s+by", RegexOptions.IgnoreCase) ? " " : " where ") + sqlText;
            }
            // The joined text is checked so that an array of empty strings adds no order by.
            if (orderSort != null && string.Join("", orderSort).Length > 0)
            {
                sqlCommand += " order by " + string.Join(",", orderSort);
            }
            try
            {
                using (SqlCommand cmd = new SqlCommand(sqlCommand, dataConnection))
                {
                    // Parameters are cloned into the command because a SqlParameter can belong to
                    // only one parameter collection, which lets the same SqlQuery be reused, as
                    // GetCount does.
                    query.AddTo(cmd);
                    if (dataConnection.State == ConnectionState.Closed)
                        dataConnection.Open();
                    // The command is disposed when the using ends, but the reader stays usable and
                    // closes the connection when it is closed.
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
            }
            catch (Exception err)
            {
                // On failure no reader owns the connection, so it is closed here, and the error is
                // thrown again with the SQL text appended.
                if (dataConnection.State == ConnectionState.Open)
                    dataConnection.Close();
                throw new Exception(err.Message + "\r\nCommandText:" + sqlCommand, err);
            }
        }

        /// <summary>
        /// 根据带参数的查询条件返回一页数据(页码从1开始)及记录总数
        /// </summary>
        public SqlDataReader GetDataReader(int pageSize, int pageIndex, SqlQuery query, out int count, params string[] orderSort)
        {
            // Here the order by goes on the condition text, and the whole text goes to
            // GetPageCommand, which returns the paged command and the output parameter for the
            // total.
            string newtext = query.SqlString ?? "";
            if (orderSort != null && string.Join("", orderSort).Length > 0)
            {
                newtext += " order by " + string.Join(",", orderSort);
            }
            SqlParameter outsp;
            using (SqlCommand cmd = GetPageCommand(pageSize, pageIndex, newtext, out outsp))
            {
                query.AddTo(cmd);
                if (dataConnection.State == ConnectionState.Closed)
                    dataConnection.Open();
                SqlDataReader rd = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // outsp.Value is read while the reader is still open, and output parameters are
                // normally set only after a reader is closed. When it is still null, the total
                // comes from GetCount instead.
                count = outsp.Value == null ? GetCount(query) : (int)outsp.Value;
                return rd;
            }
        }

        private int GetCount(SqlQuery query)
        {
            // A trailing order by is cut off because count(*) cannot take one; for example,
            // "state=1 order by id" becomes "state=1", and a condition that was only an order by
            // leaves no where.
            string where = Regex.Replace(query.SqlString ?? "", @"\border\s+by\b[\s\S]*$", "", RegexOptions.IgnoreCase).Trim();
            string sql = "select count(*) from " + _tableName + _tables.ToSqlText() + (where.Length > 0 ? " where " + where : "");
            // A separate connection is used because dataConnection is still held by the open paged
            // reader.
            using (SqlConnection conn = new SqlConnection(Settings.ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    query.AddTo(cmd);
                    conn.Open();
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }
    }
}
