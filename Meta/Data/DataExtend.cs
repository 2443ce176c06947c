/*
 * Manages extension fields, which are columns of a shared table handed out per data type, and the
 * rows that hold their values. Field lists and rows are read through the data provider and cached
 * in MCache under keys that begin with "fields". Every write clears all keys matching that
 * pattern, so later reads reload from the provider. A field created without a name claims the
 * first table column not yet used by that data type, skipping the ownerid, datatype and ownertype
 * system columns. PopulateExtendRowFromIDataReader builds a row from a reader using the cached
 * field list.
 */
using System.Data;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;


namespace Meta.Data
{
    public class DataExtend
    {
        /// <summary>
        /// 得到扩展字段列表
        /// </summary>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public static List<ExtendField> GetFields(int datatype)
        {
            // For example, data type 3 gives the key "fields-3". The shared "fields" prefix is
            // what the RemoveByPattern calls below match to drop this entry.
            string key = string.Format("fields-{0}", datatype);
            List<ExtendField> items = MCache.Get(key) as List<ExtendField>;
            if (items == null)
            {
                items = DataHelper.DataProvider.GetFields(datatype);
                MCache.Insert(key, items);
            }
            return items;
        }

        /// <summary>
        /// 得到扩展字段
        /// </summary>
        /// <param name="fieldId"></param>
        /// <returns></returns>
        public static ExtendField GetField(int fieldId)
        {
            return DataHelper.DataProvider.GetField(fieldId);
        }

        /// <summary>
        /// 创建或者更新一个扩展字段
        /// </summary>
        /// <param name="field"></param>
        /// <param name="action"></param>
        public static void CreateOrUpdateField(ExtendField field, ActionType action)
        {
            // A column is picked only for a create whose name is empty; updates keep the name they
            // were given. If every column is taken, GetDataField throws and nothing is written.
            if (action == ActionType.Create && string.IsNullOrEmpty(field.FieldName))
                field.FieldName = DataExtend.GetDataField(field.DataType);
            // The write runs before the cache clear, so the next GetFields reloads the list with
            // the new or changed field. The same pattern also drops cached extend rows, because
            // their keys share the prefix.
            DataHelper.Execute(field, action);
            // 清掉缓冲
            MCache.RemoveByPattern("fields");
        }

        /// <summary>
        /// 新建或者更新一个数据表中的列
        /// </summary>
        /// <param name="field"></param>
        /// <param name="action"></param>
        public static void CreateOrUpdateDbField(DbFieldInfo field, ActionType action)
        {
            DataHelper.DataProvider.CreateOrUpdateDbField(field, action);
        }

        /// <summary>
        /// 返回扩展字段表可用字段
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static string[] UsableFields(int dataType)
        {
            // Uses the same filter as GetDataField but collects every free column instead of
            // stopping at the first. The system-column test ignores case, while the match against
            // used fields is exact. For example, table columns ownerid, f1 and f2, with f1 already
            // used for this data type, give [f2].
            List<ExtendField> exfields = DataExtend.GetFields(dataType);
            DbFieldInfo[] fieldinfo = DataHelper.DataProvider.GetTableFields();
            List<string> res = new List<string>();
            foreach (DbFieldInfo info in fieldinfo)
            {
                string low = info.FieldName.ToLower();

                //系统字段去掉

                if (low == "ownerid" || low == "datatype" || low == "ownertype") continue;
                bool find = true;
                foreach (ExtendField ex in exfields)
                {
                    if (ex.FieldName == info.FieldName)
                    { find = false; break; }
                }
                if (find)
                    res.Add(info.FieldName);
            }
            return res.ToArray();
        }


        /// <summary>
        /// 取得一个可用的扩展字段
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static string GetDataField(int dataType)
        {
            List<ExtendField> exfields = DataExtend.GetFields(dataType);
            DbFieldInfo[] fieldinfo = DataHelper.DataProvider.GetTableFields();
            foreach (DbFieldInfo info in fieldinfo) {
                string low = info.FieldName.ToLower();
              
                //系统字段去掉

                if (low == "ownerid" || low == "datatype" || low == "ownertype") continue;
                bool find = true;
                foreach (ExtendField ex in exfields) {
                    if (ex.FieldName == info.FieldName) 
                    { find = false; break; }
                }
                if (find)
                    return info.FieldName;
            }
            // Reached only when every non-system column is already used by this data type.
            throw new Exception("No Available Field");
        }

        /// <summary>
        /// 获取扩展数据
        /// 在不知道具体的拥有类的情况下获取
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="ownerType"></param>
        /// <param name="datatype"></param>
        /// <returns>ExtendRow</returns>
        public static ExtendRow GetExtendRow(int rowId, int ownerType, int datatype)
        {
            // This key also begins with "fields-", like the field-list keys, so the
            // RemoveByPattern calls drop cached rows as well.
            string key = string.Format("fields-{0}-{1}-{2}", rowId, ownerType, datatype);
            ExtendRow res = MCache.Get(key) as ExtendRow;
            if (res == null)
            {
                res = DataHelper.DataProvider.GetExtendRow(rowId, ownerType, datatype);
                MCache.Insert(key, res);
            }
            return res;
        }

        /// <summary>
        /// 扩展数据操作
        /// 在不知道具体的拥有类的情况下更新
        /// </summary>
        /// <param name="row"></param>
        /// <param name="action"></param>
        public static void ExtendRowAction(ExtendRow row, ActionType action)
        {


            // The cache is cleared before the empty-row check. Even a row with no values therefore
            // drops every cached field list and row.
            MCache.RemoveByPattern("fields");
            // A row with no entries skips the provider call entirely.
            if (row.Count == 0)
                return;
            DataHelper.DataProvider.ExtendRowAccess(row, action);

        }

 


        /// <summary>
        /// 读取扩展字段
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static ExtendRow PopulateExtendRowFromIDataReader(IDataReader dr)
        {
            ExtendRow ed = new ExtendRow();
            // The reader must expose datatype, ownerId and ownerType columns. The data type read
            // here decides which field list is loaded below.
            ed.DataType = TypeParse.ToInt(dr["datatype"]);
            ed.OwnerId = TypeParse.ToInt(dr["ownerId"]);
            ed.OwnerType = TypeParse.ToInt(dr["ownerType"]);
            List<ExtendField> fields = DataExtend.GetFields(ed.DataType);
            ed.Fields = fields;
            foreach (ExtendField f in fields)
            {
                // If the column is missing from the reader, or holds DBNull or a non-string value,
                // the lookup or cast throws and the field is stored as an empty string. Every
                // configured field is therefore present in the returned row.
                try
                {
                    ed[f.FieldName] = (string)dr[f.FieldName];
                }
                catch
                {
                    ed[f.FieldName] = "";
                }
            }
            return ed;
        }
    }
}
