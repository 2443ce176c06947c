/*
 * Maps objects to SQL Server tables and runs reads, writes and raw SQL for them through SqlHelper,
 * DataBase and SqlDatabaseHelper. A table is found either by a code through SqlHelper or by a
 * Type, which GetEntity matches against each configured Entity's Assembly string before falling
 * back to the type's own name. Get and GetList open one SqlHelper per call and hand its reader to
 * ODConvert to build objects. The extension-data methods build parameterized statements over the
 * ExtendTable table, where a row is keyed by owner id, owner type and data type, and GetFields and
 * GetField reuse GetList and Get with ExtendField as the type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Meta.Diagnostics;

namespace Meta.Data
{
    /// <summary>
    /// 通用数据对象(实体、数据字典、扩展字段)的 SQL Server 数据提供类.
    /// 以代码访问时表名取自 entity.config, 以类型访问时取自配置了该类型的实体, 否则为类型名(都加表前缀).
    /// </summary>
    public class CommonDataProvider : IDataProvider
    {
        /// <summary>
        /// The name is recomputed on every access by passing the base name through
        /// SqlHelper.GetTableName.
        /// </summary>
        private static string ExtendTable
        {
            get { return SqlHelper.GetTableName("Extenddata"); }
        }

        /// <summary>
        /// 配置了该类型的实体, 没有时为 null
        /// </summary>
        private static Entity GetEntity(Type type)
        {
            // Returns the first configured entity whose Assembly string resolves to exactly this
            // Type, scanning in order and resolving each name on every call. Entities with no
            // Assembly are skipped, and a name Type.GetType cannot resolve gives null, so it never
            // matches.
            foreach (Entity e in EntityConfig.GetConfig().Items)
            {
                if (!string.IsNullOrEmpty(e.Assembly) && Type.GetType(e.Assembly) == type)
                    return e;
            }
            return null;
        }

        private static string GetTableName(Type type)
        {
            Entity e = GetEntity(type);
            // Example: an entity configured for this type with Table "news" gives
            // GetTableName("news"). With no entity, a type named Article gives
            // GetTableName("Article").
            return SqlHelper.GetTableName(e == null ? type.Name : e.Table);
        }

        /// <summary>
        /// 按主键列(实体配置的 ID, 否则为表的自增列或主键)读出一个对象
        /// </summary>
        private static object Get(string tableName, Entity entity, Type type, int id)
        {
            using (SqlHelper helper = new SqlHelper(tableName))
            {
                // The configured ID wins, and Entity.ID defaults to "id", so an entity without an
                // ID attribute still supplies a key column.
                string key = entity == null ? null : entity.ID;
                foreach (Field f in helper.Fields)
                {
                    // Only the first identity or primary-key field is taken, because key stops
                    // being null once it is set.
                    if (key == null && (f.IsIdentity || f.IsPk)) key = f.Name;
                }
                SqlQuery query = new SqlQuery(key + "=@id");
                query.SqlParams.Add(new SqlParameter("@id", id));
                // The object is built while the helper is still open, before the using block
                // disposes it.
                return ODConvert.FillObject(helper.GetDataReader(query), type, true);
            }
        }

        #region GetDataList和GetData

        /// <summary>
        /// Same as Access, but the affected-row count is dropped.
        /// </summary>
        public void Execute(object o, ActionType action)
        {
            Access(o, action);
        }

        public int Access(object o, ActionType action)
        {
            // The table comes from the runtime type of o, so a subclass is looked up by its own
            // Type. A null o throws at GetType.
            return SqlHelper.ObjectAccess(o, GetTableName(o.GetType()), action);
        }

        public int Access(string code, object o, ActionType action)
        {
            // Here the table is chosen by the code alone, so the type of o plays no part in
            // choosing it.
            return SqlHelper.ObjectAccess(o, SqlHelper.GetTableNameByCode(code), action);
        }

        public void Execute(string code, object o, ActionType action)
        {
            Access(code, o, action);
        }

        public ObjectSet GetList(Query q)
        {
            // In entity mode both the type and the table come from the code. Otherwise the table
            // is derived from the query's type through GetEntity.
            Type type = q.EentityMode ? SqlHelper.GetType(q.EentityCode) : q.QbjType;
            string tableName = q.EentityMode ? SqlHelper.GetTableNameByCode(q.EentityCode) : GetTableName(type);
            // At most one sort expression is passed, and with no order an empty array is given
            // instead of null.
            string[] order = q.HasOrder ? new string[] { q.SortOrder } : new string[0];
            ObjectSet set = new ObjectSet();
            using (SqlHelper helper = new SqlHelper(tableName))
            {
                // A delete query returns no objects, so List stays empty and TotalCount holds the
                // value returned by helper.Delete.
                if (q.Style == QueryStyle.Delete)
                    set.TotalCount = helper.Delete(q.GetQueryString());
                else if (q.AllowPaging)
                {
                    int total;
                    // The paging call fills total through an out parameter, so TotalCount is the
                    // full match count and not the page size. For example, 45 matches with a page
                    // size of 20 give at most 20 items in List and a TotalCount of 45.
                    ODConvert.FillCollection(helper.GetDataReader(q.PageSize, q.PageIndex, q.GetQueryString(), out total, order), type, set.List);
                    set.TotalCount = total;
                }
                else
                {
                    ODConvert.FillCollection(helper.GetDataReader(q.GetQueryString(), order), type, set.List);
                    // Without paging every matching row is loaded, so the count is simply the list
                    // length.
                    set.TotalCount = set.List.Count;
                }
            }
            return set;
        }

        public object Get(Type t, int id)
        {
            // The table and the entity are resolved separately for the same type, so GetEntity's
            // scan runs twice per call.
            return Get(GetTableName(t), GetEntity(t), t, id);
        }

        public object Get(string code, int id)
        {
            // The key column comes from the entity node found for the code. When that node is
            // null, Get falls back to the table's identity or primary-key column.
            return Get(SqlHelper.GetTableNameByCode(code), EntityConfig.GetConfig().FindNode(code), SqlHelper.GetType(code), id);
        }

        #endregion

        #region Table Action

        /// <summary>
        /// 扩展数据表的所有字段
        /// </summary>
        public DbFieldInfo[] GetTableFields()
        {
            List<DbFieldInfo> list = new List<DbFieldInfo>();
            using (SqlHelper helper = new SqlHelper(ExtendTable))
            {
                foreach (Field f in helper.Fields)
                {
                    // DbType is reported by its enum name and Size as the length. For example, an
                    // NVarChar field of size 50 gives DataType "NVarChar" and Length 50.
                    list.Add(new DbFieldInfo { FieldName = f.Name, DataType = f.DbType.ToString(), Length = f.Size });
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 在扩展数据表中新建字段, 或修改字段长度(DataType 为空时是 NVarChar)
        /// </summary>
        public void CreateOrUpdateDbField(DbFieldInfo field, ActionType action)
        {
            // Enum.Parse ignores case here, so "nvarchar" and "NVarChar" both work. A name that is
            // not a SqlDbType member throws ArgumentException before any SQL runs.
            SqlDbType type = string.IsNullOrEmpty(field.DataType) ? SqlDbType.NVarChar : (SqlDbType)Enum.Parse(typeof(SqlDbType), field.DataType, true);
            // QuoteIdentifier wraps the name in brackets, so Remark becomes [Remark] in both
            // branches.
            string name = new SqlCommandBuilder().QuoteIdentifier(field.FieldName);
            if (action == ActionType.Create)
            {
                using (DataBase db = new DataBase())
                {
                    // DataBase.CreateField turns the type into SQL text and appends (18,2) for
                    // decimal and numeric. Length is used there only by NVarChar and VarChar.
                    db.CreateField(ExtendTable, new Field(name, false, false, type, field.Length, ExtendTable));
                }
            }
            else
            {
                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    // Any action other than Create takes this branch. The type prints as its enum
                    // name, so NVarChar with a length of 100 gives "alter column [Remark]
                    // NVarChar(100)".
                    helper.Execute("alter table " + ExtendTable + " alter column " + name + " " + type + "(" + field.Length + ")");
                }
            }
        }

        #endregion

        #region ExtendData

        public ExtendRow GetExtendRow(int rowId, int ownerType, int datatype)
        {
            using (SqlHelper helper = new SqlHelper(ExtendTable))
            {
                // Matches the same three key columns that ExtendRowAccess writes, with rowId used
                // as the owner id.
                SqlQuery query = new SqlQuery("ownerid=@ownerid and ownertype=@ownertype and datatype=@datatype");
                query.SqlParams.Add(new SqlParameter("@ownerid", rowId));
                query.SqlParams.Add(new SqlParameter("@ownertype", ownerType));
                query.SqlParams.Add(new SqlParameter("@datatype", datatype));
                using (SqlDataReader dr = helper.GetDataReader(query))
                {
                    // Only the first matching row is read, and with no match the result is null.
                    // The reader is disposed before the helper.
                    return dr.Read() ? DataExtend.PopulateExtendRowFromIDataReader(dr) : null;
                }
            }
        }

        /// <summary>
        /// 新建、更新或删除扩展数据行(以 OwnerId, OwnerType, DataType 确定一行)
        /// </summary>
        public void ExtendRowAccess(ExtendRow row, ActionType action)
        {
            SqlCommandBuilder builder = new SqlCommandBuilder();
            List<string> names = new List<string>();
            foreach (string key in row.Keys)
            {
                // Column names from the row are quoted and placed in the statement text, while the
                // values are always sent as parameters.
                names.Add(builder.QuoteIdentifier(key));
            }
            // @p0 to @p2 are reserved for the three key columns, so the row's values start at @p3
            // in both the insert and the update.
            string where = " where ownerid=@p0 and ownertype=@p1 and datatype=@p2";
            string sql;
            if (action == ActionType.Create)
            {
                string values = "";
                for (int i = 0; i < names.Count; i++) values += ",@p" + (i + 3);
                // Example: keys Title and Body give "insert into T
                // (ownerid,ownertype,datatype,[Title],[Body]) values (@p0,@p1,@p2,@p3,@p4)". With
                // no keys, the extra comma is left out.
                sql = "insert into " + ExtendTable + " (ownerid,ownertype,datatype" + (names.Count > 0 ? "," : "") + string.Join(",", names.ToArray()) + ") values (@p0,@p1,@p2" + values + ")";
            }
            else if (action == ActionType.Delete)
            {
                // Delete uses only the three key parameters. The row's values are still added as
                // parameters but are not referenced.
                sql = "delete from " + ExtendTable + where;
            }
            else
            {
                // Any action other than Create and Delete becomes an update, and each name becomes
                // [Key]=@pN, such as [Title]=@p3.
                for (int i = 0; i < names.Count; i++) names[i] += "=@p" + (i + 3);
                sql = "update " + ExtendTable + " set " + string.Join(",", names.ToArray()) + where;
            }
            using (SqlConnection conn = new SqlConnection(Settings.ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@p0", row.OwnerId);
                    cmd.Parameters.AddWithValue("@p1", row.OwnerType);
                    cmd.Parameters.AddWithValue("@p2", row.DataType);
                    int n = 3;
                    // This walks row.Keys in the same order as the loop that built names, which
                    // keeps each @pN paired with its column.
                    foreach (string key in row.Keys)
                    {
                        // Null values are sent as DBNull, because a parameter whose value is null
                        // counts as not supplied.
                        cmd.Parameters.AddWithValue("@p" + n++, row[key] ?? DBNull.Value);
                    }
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public List<ExtendField> GetFields(int datatype)
        {
            // The query filters ExtendField rows by datatype and goes through GetList, so it reads
            // the table resolved for the ExtendField type.
            Query q = new Query(typeof(ExtendField));
            q.AddParam("datatype", datatype);
            List<ExtendField> list = new List<ExtendField>();
            // Each item is cast to ExtendField, and an item of another type would throw
            // InvalidCastException.
            foreach (ExtendField f in GetList(q).List)
            {
                list.Add(f);
            }
            return list;
        }

        public ExtendField GetField(int fieldId)
        {
            // The as cast gives null instead of throwing when Get returns something that is not an
            // ExtendField.
            return Get(typeof(ExtendField), fieldId) as ExtendField;
        }

        #endregion

        #region sql

        /// <summary>
        /// 执行Sql语句, 返回第一行第一列; 失败时记录错误并返回 -1
        /// </summary>
        public object ExecuteSql(string sql)
        {
            try
            {
                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    return helper.Execute(sql);
                }
            }
            catch (Exception ex)
            {
                // The message and the SQL text are logged on separate lines, without the stack
                // trace.
                Log.WriteError(ex.Message + "\r\n" + sql);
                return -1;
            }
        }

        /// <summary>
        /// 执行Sql语句返回数据读取器, 关闭读取器时关闭连接
        /// </summary>
        public IDataReader ExecuteReader(string sql)
        {
            // Neither the command nor the connection is disposed here. With CloseConnection the
            // connection closes together with the reader, so the caller must close or dispose the
            // reader.
            SqlConnection conn = new SqlConnection(Settings.ConnectionString);
            SqlCommand cmd = new SqlCommand(sql, conn);
            conn.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        #endregion
    }
}
