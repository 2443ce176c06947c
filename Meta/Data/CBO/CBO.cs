/*
 * Table access on connections opened from Settings.ConnectionString. MetaSqlHelper opens a fresh
 * connection for each command, binds values as @p0, @p1 and so on, records the connection so
 * Dispose closes it, and reads a table's columns from the system catalog to pick a key column.
 * DataProvider builds select, paged, insert, update and delete text for one table on top of it.
 * ObjectConverter fills objects from reader rows by case-insensitive property name and writes
 * objects back to a table, each write using a helper it disposes before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Meta.Data.CBO
{
    /// <summary>
    /// 旧版数据访问的连接: 连接字符串 metasql (Meta.Data.Settings), 每个读取器自带连接, 释放时一并关闭
    /// </summary>
    public class MetaSqlHelper : IDisposable
    {
        /// <summary>
        /// Holds every connection made by Command until Dispose; a reader opened with
        /// CloseConnection closes its own, and Dispose closes any that are still open.
        /// </summary>
        private readonly List<IDisposable> opened = new List<IDisposable>();

        internal SqlCommand Command(string sql, params object[] values)
        {
            SqlConnection conn = new SqlConnection(Settings.ConnectionString);
            opened.Add(conn);
            conn.Open();
            SqlCommand cmd = new SqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// 执行语句, 返回首行首列
        /// </summary>
        public object Execute(string sql)
        {
            // Disposing the command leaves its connection open until the helper is disposed.
            using (SqlCommand cmd = Command(sql))
                return cmd.ExecuteScalar();
        }

        public SqlDataReader ExecuteReader(string sql)
        {
            return Command(sql).ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// 表的列名, 按定义顺序
        /// </summary>
        public string[] GetFiles(string table)
        {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string, bool> c in Columns(table)) names.Add(c.Key);
            return names.ToArray();
        }

        /// <summary>
        /// 表的列 (名称, 是否标识列), 按定义顺序
        /// </summary>
        internal List<KeyValuePair<string, bool>> Columns(string table)
        {
            List<KeyValuePair<string, bool>> cols = new List<KeyValuePair<string, bool>>();
            // Returns the columns of the user table with this name, passed as @p0, in colid order;
            // the flag is set when bit 128 of status is on, and it is the flag that KeyColumn,
            // Values and DataInsert test.
            using (SqlDataReader dr = Command("select c.name, c.status from syscolumns c join sysobjects o on o.id = c.id and o.xtype = 'U' where o.name = @p0 order by c.colid", table).ExecuteReader(CommandBehavior.CloseConnection))
                while (dr.Read()) cols.Add(new KeyValuePair<string, bool>(dr.GetString(0), (Convert.ToInt32(dr[1]) & 128) != 0));
            return cols;
        }

        /// <summary>
        /// 键列: 标识列, 没有时为第一列
        /// </summary>
        internal string KeyColumn(List<KeyValuePair<string, bool>> cols)
        {
            // For example, (Code, false), (Id, true) gives Id; (Code, false), (Name, false) gives
            // Code; an empty list, such as for an unknown table, gives null.
            foreach (KeyValuePair<string, bool> c in cols) if (c.Value) return c.Key;
            return cols.Count == 0 ? null : cols[0].Key;
        }

        public void Dispose()
        {
            foreach (IDisposable d in opened) d.Dispose();
            opened.Clear();
        }
    }

    /// <summary>
    /// 旧版单表访问: 条件 (可带 order by) 由调用方给出, 值作参数
    /// </summary>
    public class DataProvider : MetaSqlHelper
    {
        private readonly string table;
        /// <summary>
        /// Reads use from, which grows with each JoinTable; writes always use table alone.
        /// </summary>
        private string from;

        public DataProvider(string table)
        {
            this.table = table;
            from = table;
        }

        /// <summary>
        /// 左连接另一张表, 读取两表的列
        /// </summary>
        public void JoinTable(string joinTable, string on)
        {
            from += " left join " + joinTable + " on " + on;
        }

        /// <summary>
        /// A condition that starts with order by is used as is, and order is ignored; otherwise a=1
        /// with Id desc gives " where a=1 order by Id desc", an empty condition with Id gives "
        /// order by Id", and both empty give nothing.
        /// </summary>
        private static string Where(string where, string order)
        {
            where = (where ?? "").Trim();
            if (where.StartsWith("order by", StringComparison.OrdinalIgnoreCase))
                return " " + where;
            return (where.Length == 0 ? "" : " where " + where) + (string.IsNullOrEmpty(order) ? "" : " order by " + order);
        }

        public SqlDataReader GetDataReader()
        {
            return GetDataReader("", null);
        }

        public SqlDataReader GetDataReader(string where)
        {
            return GetDataReader(where, null);
        }

        public SqlDataReader GetDataReader(string where, string order)
        {
            return ExecuteReader("select * from " + from + Where(where, order));
        }

        public SqlDataReader GetDataReader(int pageSize, int pageIndex, string where, out int totalCount, params string[] order)
        {
            totalCount = 0;
            return GetDataReader(pageSize, pageIndex, where, ref totalCount, order.Length == 0 ? null : order[0]);
        }

        /// <summary>
        /// 第 pageIndex 页 (从1起): 读到本页末行为止, 返回的读取器已跳过前面各页
        /// </summary>
        public SqlDataReader GetDataReader(int pageSize, int pageIndex, string where, ref int totalCount, string order = null)
        {
            string w = (where ?? "").Trim();
            // A trailing order by is cut off for the count; for example, a=1 order by Id counts
            // with where a=1, and order by Id alone counts every row.
            int at = w.LastIndexOf("order by", StringComparison.OrdinalIgnoreCase);
            string condition = at < 0 ? w : w.Substring(0, at);
            totalCount = Convert.ToInt32(Execute("select count(*) from " + from + Where(condition, null)));
            // Clamped after counting, so pageIndex 0 returns the first page.
            if (pageIndex < 1) pageIndex = 1;
            // pageSize 10 with pageIndex 3 reads the top 30 rows and skips 20, so the next Read
            // gives row 21; if fewer rows exist, the reader is left at the end.
            SqlDataReader dr = ExecuteReader("select top " + pageSize * pageIndex + " * from " + from + Where(w, order));
            for (int i = 0; i < pageSize * (pageIndex - 1) && dr.Read(); i++) ;
            return dr;
        }

        /// <summary>
        /// 按列的定义顺序插入 (标识列除外)
        /// </summary>
        public int Insert(params object[] values)
        {
            string[] names = new string[values.Length];
            for (int i = 0; i < values.Length; i++) names[i] = "@p" + i;
            // There is no column list, so values must cover the non-identity columns in definition
            // order, as in insert into T values(@p0,@p1); the result is the number of rows
            // affected.
            using (SqlCommand cmd = Command("insert into " + table + " values(" + string.Join(",", names) + ")", values))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 按列的定义顺序给出整行, 以键列 (标识列或第一列) 定位
        /// </summary>
        public int Update(params object[] values)
        {
            List<KeyValuePair<string, bool>> cols = Columns(table);
            string key = KeyColumn(cols);
            List<string> sets = new List<string>();
            object keyValue = null;
            // For example, columns Id (identity), Name and Age with (5, Ann, 30) give update T set
            // Name=@p1,Age=@p2 where Id=@p3, with the key value copied into the extra last
            // parameter; a key not among the given values is sent as DBNull.
            for (int i = 0; i < values.Length && i < cols.Count; i++)
            {
                if (cols[i].Key == key) keyValue = values[i];
                else sets.Add(cols[i].Key + "=@p" + i);
            }
            object[] args = new object[values.Length + 1];
            values.CopyTo(args, 0);
            args[values.Length] = keyValue;
            using (SqlCommand cmd = Command("update " + table + " set " + string.Join(",", sets.ToArray()) + " where " + key + "=@p" + values.Length, args))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 更新符合条件的行: columns 为逗号分隔的列名, 与 values 一一对应
        /// </summary>
        public int Update(string where, string columns, params object[] values)
        {
            string[] names = columns.Split(',');
            // For example, columns "a, b" with (1, 2) give set a=@p0,b=@p1; names and values are
            // matched by position.
            for (int i = 0; i < names.Length; i++) names[i] = names[i].Trim() + "=@p" + i;
            using (SqlCommand cmd = Command("update " + table + " set " + string.Join(",", names) + Where(where, null), values))
                return cmd.ExecuteNonQuery();
        }

        public int Delete(string where)
        {
            using (SqlCommand cmd = Command("delete from " + table + Where(where, null)))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 删除前几列等于给出值的行
        /// </summary>
        public int Delete(params object[] keys)
        {
            List<KeyValuePair<string, bool>> cols = Columns(table);
            string[] names = new string[keys.Length];
            // Keys match the first columns in definition order; for example, columns A, B and C
            // with keys (1, 2) give where A=@p0 and B=@p1. More keys than columns throw on
            // cols[i].
            for (int i = 0; i < keys.Length; i++) names[i] = cols[i].Key + "=@p" + i;
            using (SqlCommand cmd = Command("delete from " + table + " where " + string.Join(" and ", names), keys))
                return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 对象与行的转换: 列与公共可写属性按名称 (不分大小写) 对应
    /// </summary>
    public static class ObjectConverter
    {
        public static object FillObject(IDataReader reader, Type type)
        {
            return FillObject(reader, type, true);
        }

        /// <summary>
        /// 用读取器的当前行 (read 为 true 时先读下一行, 没有时返回 null) 填充一个新对象
        /// </summary>
        public static object FillObject(IDataReader reader, Type type, bool read)
        {
            // With read false, the caller must already have positioned the reader on a row.
            if (read && !reader.Read()) return null;
            object obj = Activator.CreateInstance(type);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo pi = type.GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Columns with no writable property of that name, or holding DBNull, are skipped,
                // so the property keeps the value the constructor gave it.
                if (pi == null || !pi.CanWrite || reader.IsDBNull(i)) continue;
                pi.SetValue(obj, ToType(reader.GetValue(i), pi.PropertyType), null);
            }
            return obj;
        }

        private static object ToType(object value, Type type)
        {
            // Nullable types convert to their underlying type, so an int? property takes an int;
            // enums come from the value converted to Int64, Guids from the text, and everything
            // else through Convert.ChangeType.
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value));
            if (t == typeof(Guid)) return new Guid(value.ToString());
            return Convert.ChangeType(value, t);
        }

        /// <summary>
        /// 对象的属性中与表列同名者 (标识列除外), 不能存入一列的属性略过
        /// </summary>
        private static List<KeyValuePair<string, object>> Values(object obj, List<KeyValuePair<string, bool>> cols)
        {
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, bool> c in cols)
            {
                // Flagged columns get no property and are skipped, so their values are never sent.
                PropertyInfo pi = c.Value ? null : obj.GetType().GetProperty(c.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (pi == null || !pi.CanRead || pi.GetIndexParameters().Length > 0) continue;
                object v = pi.GetValue(obj, null);
                if (v is Enum) v = Convert.ToInt32(v);
                // DateTime values earlier than the date built here, such as default(DateTime), are
                // sent as null.
                if (v is DateTime && (DateTime)v < new DateTime(1753, 1, 1)) v = null;
                // Only these simple value kinds are kept; a property of any other type, such as a
                // nested object, is left out.
                if (v == null || v is string || v.GetType().IsPrimitive || v is DateTime || v is Guid || v is decimal || v is byte[])
                    values.Add(new KeyValuePair<string, object>(c.Key, v));
            }
            return values;
        }

        private static object KeyValue(object obj, string key)
        {
            PropertyInfo pi = obj.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // When the object has no property named after the key, the object itself is the key
            // value, so DataDelete(5, table) deletes the row whose key is 5.
            return pi == null ? obj : pi.GetValue(obj, null);
        }

        /// <summary>
        /// 插入对象, 返回新行的标识值 (没有标识列时为影响的行数)
        /// </summary>
        public static int DataInsert(object obj, string table)
        {
            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                List<KeyValuePair<string, bool>> cols = helper.Columns(table);
                List<KeyValuePair<string, object>> values = Values(obj, cols);
                string[] names = new string[values.Count], marks = new string[values.Count];
                object[] args = new object[values.Count];
                for (int i = 0; i < values.Count; i++) { names[i] = values[i].Key; marks[i] = "@p" + i; args[i] = values[i].Value; }
                // When a flagged column exists, the statement also selects scope_identity() and
                // that value is returned; for example, Id (flagged), Name and Age give insert into
                // T(Name,Age) values(@p0,@p1); select scope_identity().
                bool identity = cols.Exists(c => c.Value);
                using (SqlCommand cmd = helper.Command("insert into " + table + "(" + string.Join(",", names) + ") values(" + string.Join(",", marks) + ")" + (identity ? "; select scope_identity()" : ""), args))
                    return identity ? Convert.ToInt32(cmd.ExecuteScalar()) : cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 按键列 (标识列或第一列) 更新对象的行
        /// </summary>
        public static int DataUpdate(object obj, string table)
        {
            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                List<KeyValuePair<string, bool>> cols = helper.Columns(table);
                string key = helper.KeyColumn(cols);
                List<KeyValuePair<string, object>> values = Values(obj, cols);
                // An unflagged key column still in the list is removed here so it is not set; its
                // value goes last, as in update T set Name=@p0 where Code=@p1.
                values.RemoveAll(v => string.Equals(v.Key, key, StringComparison.OrdinalIgnoreCase));
                string[] sets = new string[values.Count];
                object[] args = new object[values.Count + 1];
                for (int i = 0; i < values.Count; i++) { sets[i] = values[i].Key + "=@p" + i; args[i] = values[i].Value; }
                args[values.Count] = KeyValue(obj, key);
                using (SqlCommand cmd = helper.Command("update " + table + " set " + string.Join(",", sets) + " where " + key + "=@p" + values.Count, args))
                    return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除键列等于 idOrObject (或对象的键属性) 的行
        /// </summary>
        public static int DataDelete(object idOrObject, string table)
        {
            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                string key = helper.KeyColumn(helper.Columns(table));
                using (SqlCommand cmd = helper.Command("delete from " + table + " where " + key + "=@p0", KeyValue(idOrObject, key)))
                    return cmd.ExecuteNonQuery();
            }
        }

        public static int ObjectOperate(object obj, string table, Operate operate)
        {
            switch (operate)
            {
                case Operate.Create: return DataInsert(obj, table);
                case Operate.Delete: return DataDelete(obj, table);
                default: return DataUpdate(obj, table);
            }
        }

        public static int ObjectOperate(object obj, string table, Meta.Portal.Operate operate)
        {
            // Values are converted by member name, so each Meta.Portal.Operate value needs an
            // Operate member of the same name, or Enum.Parse throws.
            return ObjectOperate(obj, table, (Operate)Enum.Parse(typeof(Operate), operate.ToString()));
        }
    }
}
