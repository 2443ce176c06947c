/*
 * Reads and writes the CMS lookup data in SQL Server: enumeration types and items (a parent/child
 * tree in cms_Enumerations), per-content custom attribute rows, field definitions, smilies, and
 * generic entities whose table comes from EntityConfig. Single-row lookups hand a fresh reader to
 * ObjectConverter.FillObject with true and never call Read themselves, while list methods call
 * Read in a loop and pass false. SqlQuote is applied to string values placed inside quoted SQL
 * literals, but numeric ids, GUIDs and query-string values are concatenated as they are. Each
 * method opens and disposes its own DataProvider or MetaSqlHelper, so no state is shared between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Meta.Data;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Data.CBO;
using Meta.UC;
using ObjectSet = Meta.Web.Common.ObjectSet;
using EnumItem = Meta.Web.Common.EnumItem;
using EnumType = Meta.Web.Common.EnumType;
using Query = Meta.Web.Common.Query;
using CommonDataProvider = Meta.Web.Common.CommonDataProvider;
using DataProvider = Meta.Data.CBO.DataProvider;
using Entity = Meta.Web.Common.Entity;
using EntityConfig = Meta.Web.Common.EntityConfig;
namespace FendeVo.SqlDataProvider
{
    public class SqlCommonDataProvider : CommonDataProvider
    {
        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in a SQL literal, e.g.
        /// O'Neil becomes O''Neil; null is passed back unchanged.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a comma list that starts with sortId and walks up the Parent links to the root,
        /// ending with "-1". For example, item 5 with parent 3, whose parent is -1, gives "5,3,-1".
        /// If sortId itself is not found, only "5" is returned, with no "-1".
        /// </summary>
        public static string GetEnumParents(int sortId) {
            List<string> items = new List<string>();

            items.Add(sortId.ToString());
            EnumItem item = GetItem(sortId);
            if (item != null)
            {
                // A missing ancestor breaks the walk early, but "-1" is still appended after the
                // loop.
                while (item.Parent > -1) {
                    item = GetItem(item.Parent);
                    if (item == null) { break; }
                    items.Add(item.Id.ToString());
                }
                items.Add("-1");
            }

            return string.Join(",", items.ToArray());
        }


        private static EnumItem GetItem(int id)
        {
            using (DataProvider db = new DataProvider("cms_Enumerations"))
            {
                // FillObject is given the unread reader with true, so it does the single-row read
                // itself; the reader is not closed here.
                SqlDataReader dr = db.GetDataReader("id="+id);
                object obj = ObjectConverter.FillObject(dr, typeof(EnumItem), true);
                return obj == null ? null : (EnumItem)obj;
            }
        }

        /// <param name="include">包含父节点,true的情况下顺序为它的下级节点和本身，否则只有下级节点</param>
        public static string GetEnumChilds(int parent, bool include) {
            // Order is depth-first: children 2 (which has child 4) and 3 under parent 1 give
            // "2,4,3", then "2,4,3,1" when include is true.
            List<string> items = GetChilds(parent);
            if (include) { items.Add(parent.ToString()); }

            return string.Join(",", items.ToArray());
        }

        /// <summary>
        /// Recursive pre-order walk in which each child id is followed directly by all of its
        /// descendants. Every recursion level opens its own MetaSqlHelper while the caller's reader
        /// is still open, so a deep tree holds one reader per level.
        /// </summary>
        private static List<string> GetChilds(int parentId) {
            List<string> items = new List<string>();
            string sql = "select id from cms_Enumerations where parent = " + parentId;
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                SqlDataReader dr = msh.ExecuteReader(sql);
                while (dr.Read()) {
                    int id = (int)dr["id"];
                    items.Add(id.ToString());
                    items.AddRange(GetChilds(id));
                }
                dr.Close();

                return items;
            }
        }
        /// <summary>
        /// Create inserts a new row, Delete removes it by Code, and any other action updates only
        /// Text by Code, so Parent and EnumType cannot change through an update. The result is
        /// always 0.
        /// </summary>
        public override int EnumItemAccess(EnumItem item, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                string sql = "insert cms_Enumerations ( code,text,parent,enumtype)values('{0}','{1}',{2},'{3}')";
                using (MetaSqlHelper msh = new MetaSqlHelper())
                {
                    // Parent is written as an unquoted number, while the string fields are quoted.
                    msh.Execute(string.Format(sql, SqlQuote(item.Code), SqlQuote(item.Text), item.Parent, SqlQuote(item.EnumType)));
                }
            }
            else if (action == ObjectAction.Delete)
            {
                string sql = "delete from cms_Enumerations where code = '{0}'";

                using (MetaSqlHelper msh = new MetaSqlHelper())
                {
                    msh.Execute(string.Format(sql, SqlQuote(item.Code)));
                }
            }
            else
            {
                string sql = "update cms_Enumerations set text='{0}' where code='{1}'";
                using (MetaSqlHelper msh = new MetaSqlHelper())
                {
                    msh.Execute(string.Format(sql, SqlQuote(item.Text), SqlQuote(item.Code)));
                }
            }
            return 0;
        }

        public override int EnumTypeAccess(EnumType type, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(type, "cms_Enumtypes", Operate.Create);
            }
            if (action == ObjectAction.Delete)
            {
                // Delete passes only the code, not the whole object.
                return ObjectConverter.ObjectOperate(type.Code, "cms_Enumtypes", Operate.Delete);
            }
            else
            {
                return ObjectConverter.ObjectOperate(type, "cms_Enumtypes", Operate.Update);
            }
        }

        public override EnumItem GetEnumItem(string code)
        {
            using (DataProvider db = new DataProvider("cms_Enumerations"))
            {
                SqlDataReader dr = db.GetDataReader("code='"+SqlQuote(code)+"'");
                object obj = ObjectConverter.FillObject(dr, typeof(EnumItem), true);
                return obj == null ? null : (EnumItem)obj;
            }
        }

        public override EnumItem GetEnumItem(int id)
        {
            using (DataProvider db = new DataProvider("cms_Enumerations"))
            {
                SqlDataReader dr = db.GetDataReader("id=" + id);
                object obj = ObjectConverter.FillObject(dr, typeof(EnumItem), true);
                return obj == null ? null : (EnumItem)obj;
            }
        }

        public override EnumType GetEnumType(string code)
        {
            using (DataProvider db = new DataProvider("cms_Enumtypes"))
            {
                SqlDataReader dr = db.GetDataReader("code='" + SqlQuote(code) + "'");
                object obj = ObjectConverter.FillObject(dr, typeof(EnumType), true);
                return obj == null ? null : (EnumType)obj;
            }
        }

        public override List<EnumType> GetEnumTypes()
        {
            using (DataProvider db = new DataProvider("cms_enumtypes"))
            {
                List<EnumType> et = new List<EnumType>();
                SqlDataReader dr = db.GetDataReader();
                while (dr.Read())
                {
                    et.Add((EnumType)ObjectConverter.FillObject(dr, typeof(EnumType), false));
                }
                dr.Close();
                return et;
            }
        }

        /// <summary>
        /// Returns only top-level items (parent = -1) of the type; the filter text also carries the
        /// order by clause appended after the condition.
        /// </summary>
        public override List<EnumItem> GetEnums(string typeCode)
        {
            using (DataProvider db = new DataProvider("cms_enumerations"))
            {
                List<EnumItem> eul = new List<EnumItem>();
                SqlDataReader dr = db.GetDataReader(string.Format("enumtype = '{0}' and  parent=-1  order by id", SqlQuote(typeCode)));
                while (dr.Read())
                {
                    eul.Add((EnumItem)ObjectConverter.FillObject(dr, typeof(EnumItem), false));
                }
                dr.Close();
                return eul;
            }
        }

        public override List<EnumItem> GetEnums(int typeId)
        {
            throw new Exception("ha ha !");
        }

        /// <summary>
        /// Direct children only, not descendants, ordered by id.
        /// </summary>
        public override List<EnumItem> GetEnumChilds(int parentId)
        {
            using (DataProvider db = new DataProvider("cms_enumerations")) 
            {
                List<EnumItem> eul = new List<EnumItem>();
                SqlDataReader dr = db.GetDataReader(" parent= " + parentId +"  order by id");
                while (dr.Read())
                {
                    eul.Add((EnumItem)ObjectConverter.FillObject(dr, typeof(EnumItem),false));
                }
                dr.Close();
                return eul;
            }
        }

        /// <summary>
        /// Resolves the parent by code first and returns an empty list when it is not found; unlike
        /// the id overload, the result has no explicit ordering.
        /// </summary>
        public override List<EnumItem> GetEnumChilds(string parentCode)
        {
            using (DataProvider db = new DataProvider("cms_enumerations")) 
            {
                List<EnumItem> eul = new List<EnumItem>();
                EnumItem pei = GetEnumItem(parentCode);
                if (pei == null) { return eul; }
                SqlDataReader dr = db.GetDataReader("parent=" + pei.Id);
                while (dr.Read())
                {
                    eul.Add((EnumItem)ObjectConverter.FillObject(dr, typeof(EnumItem),false));
                }
                dr.Close();
                return eul;
            }
        }

        /// <summary>
        /// The columns written come from the field definitions for att.SortId, and each value is
        /// read through att.GetString under the same column name.
        /// </summary>
        public override void AttributAccess(_Attributes atts, ObjectAction action)
        {

            _Attributes att = (_Attributes)(atts);
            List<_AttributeItem> fields = _CustomAttributes.GetFields(att.SortId, false);
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                if (action == ObjectAction.Create)
                {
                    string temp = "";
                    string tempvals = "";
                    // Each field adds a leading comma so the pieces follow contentid and sortId
                    // directly; fields A and B with SortId 7 give "insert into cms_Attributes(
                    // contentid,sortId ,A,B) values('<guid>',7 ,'a','b')".
                    foreach (_AttributeItem afi in fields)
                    {
                        temp += ",";
                        temp += afi.AttributeField;
                        tempvals += ",";
                        tempvals += "'" + SqlQuote(att.GetString(afi.AttributeField)) + "'";
                    }
                    string sql = " insert into cms_Attributes( contentid,sortId {0}) values('{1}',{2} {3})";
                    sql = string.Format(sql, temp, att.ContentId, att.SortId, tempvals);
                    msh.Execute(sql);

                }
                else if (action == ObjectAction.Delete)
                {
                    // Removes every attribute row for the content id, without any sortId filter.
                    string sql = " delete from cms_Attributes where contentid='{0}' ";
                    msh.Execute(string.Format(sql, att.ContentId));

                }
                else
                {
                    string sql = "";
                  

                    // Builds "A='a',B='b'" for the SET clause; when no fields are defined the
                    // update is skipped, since an empty SET would not be valid SQL.
                    foreach (_AttributeItem afi in fields)
                    {
                        if (sql.Length > 0)
                        {
                            sql += ",";
                        }
                        sql += afi.AttributeField + "='" + SqlQuote(att.GetString(afi.AttributeField)) + "'";

                    }
                    string update = " update cms_Attributes set {0} where contentid='{1}' ";
                    if (sql.Length > 0)
                    {
                        msh.Execute(string.Format(update, sql, att.ContentId));
                    }
                }
            }
        }

        public override void FieldAccess(_AttributeItem field, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                ObjectConverter.ObjectOperate(field, "cms_Fields", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                // Delete is keyed by AttributeId alone.
                ObjectConverter.ObjectOperate(field.AttributeId, "cms_Fields", Operate.Delete);
            }
            else
            {
                ObjectConverter.ObjectOperate(field, "cms_Fields", Operate.Update);
            }
        }

        /// <summary>
        /// Only the first matching row is mapped; the result is null when the content has no
        /// attribute row.
        /// </summary>
        public override _Attributes GetAttributes(Guid contentid)
        {
            using (DataProvider db = new DataProvider("cms_attributes"))
            {
                _Attributes att=null;
                SqlDataReader dr = db.GetDataReader("contentid='" + contentid + "'");
                if (dr.Read())
                {
                    att =this.PopulateAttributesFromIDataReader(dr);
                }
                dr.Close();
                return att;
            }
        }

        public override string[] GetTableFields()
        {
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                return msh.GetFiles("cms_attributes");
            }
        }

        public override _AttributeItem GetField(int fieldId)
        {
            using (DataProvider db = new DataProvider("cms_fields"))
            {
                // The fieldId argument is matched against the attributeId column.
                SqlDataReader dr = db.GetDataReader("attributeId=" + fieldId);
                object obj = ObjectConverter.FillObject(dr, typeof(_AttributeItem), true);
                return obj == null ? null : (_AttributeItem)obj;
            }
        }

        public override List<_AttributeItem> GetFields(int sortId)
        {
            using (DataProvider db = new DataProvider("cms_fields"))
            {
                List<_AttributeItem> fl = new List<_AttributeItem>();
                SqlDataReader dr = db.GetDataReader("sortId=" + sortId);
                while (dr.Read())
                {
                    fl.Add((_AttributeItem)ObjectConverter.FillObject(dr, typeof(_AttributeItem), false));
                }
                dr.Close();
                return fl;
            }
        }


        public override List<Smiley> GetSmilies()
        {
            using (DataProvider db = new DataProvider("cms_Smilies"))
            {
                List<Smiley> sl = new List<Smiley>();
                SqlDataReader dr = db.GetDataReader();
                while (dr.Read())
                {
                    sl.Add((Smiley)ObjectConverter.FillObject(dr, typeof(Smiley), false));
                }
                dr.Close();
                return sl;
            }
        }

        /// <summary>
        /// The entity code picks the target table from EntityConfig; Create and Update are
        /// explicit, and every other action deletes.
        /// </summary>
        public override void CUD(object o, string code, Type t, ObjectAction action)
        {
            Entity entity = EntityConfig.GetConfig.FindNode(code);
            if (action == ObjectAction.Create)
            {
                ObjectConverter.DataInsert(o, entity.Table);
            }
            else if (action == ObjectAction.Update)
            {
                ObjectConverter.DataUpdate(o, entity.Table);
            }
            else
            {
                ObjectConverter.DataDelete(o, entity.Table);
            }

        }

        /// <summary>
        /// The query code selects the entity, which gives both the table and the CLR type each row
        /// is filled into.
        /// </summary>
        public override ObjectSet GetList(Query query)
        {
            Entity entity = EntityConfig.GetConfig.FindNode(query.QueryCode);
            Type type = entity.GetAssemblyType();
            using (DataProvider db = new DataProvider(entity.Table))
            {
                List<string> set = new List<string>();
                foreach (string key in query.QeryString)
                {
                    
                    string keyVal = query.QeryString[key];

                    // A value starting with '@' carries its own operator: key "id" with "@>5"
                    // becomes "id>5", while "type" with "3" becomes "type=3". A bare "@" has
                    // length 1, so it falls through and becomes "key=@".
                    if (keyVal.Length > 1 && keyVal[0] == '@') {
                        set.Add(key + keyVal.Substring(1));
                    } else
                    {                        
                        set.Add(key + "=" + keyVal);    
                    }
                }
                string sortOrder = query.SortOrder;
                ObjectSet objSet = new ObjectSet();
                SqlDataReader dr = null;
                int totalcount = 0;
                // Paging runs only when both PageSize and PageIndex are positive; in that case the
                // provider fills totalcount through ref. Otherwise TotalCount stays 0 and all
                // matching rows are returned.
                if (query.PageSize > 0 && query.PageIndex > 0)
                {
                    dr = db.GetDataReader(query.PageSize, query.PageIndex
                        , string.Join(" and ", set.ToArray()), ref totalcount, sortOrder);
                }
                else
                {
                    dr = db.GetDataReader(string.Join(" and ", set.ToArray()), sortOrder);
                }
                objSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(dr, type, false));
                }
                dr.Close();
                return objSet;
            }
        }


        /// <summary>
        /// Matches on the id column of the configured table and returns whatever FillObject yields
        /// for that single read.
        /// </summary>
        public override object GetObj(int id, string code, Type type)
        {
            Entity entity = EntityConfig.GetConfig.FindNode(code);
            using (DataProvider db = new DataProvider(entity.Table))
            {
                SqlDataReader dr = db.GetDataReader("id="+id);
                return ObjectConverter.FillObject(dr,type, true);
               
            }
        }
    }
}
