/*
 * A static read-through cache over CommonDataProvider for enumeration types and items: each getter
 * looks up an MCache key, loads from the provider on a miss and stores the result. Writes go
 * through EnumItemAccess and EnumTypeAccess, which return -1 for system records and otherwise
 * clear cache entries by pattern before delegating. GetParentList walks Parent links upward
 * through the cached item lookup. The path helpers join that chain into id or text strings, and
 * EnumerationLinkageList relies on the same chain.
 */
using System.Web;
using System.Collections.Generic;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace Meta.Web.Common
{
    public class Enumerations
    {

        /// <summary>
        /// System items return -1 without touching the cache or the store. Other items first have
        /// their cache entries cleared by the patterns "enums." and "enumitem-" so that later reads
        /// reload, then the provider's result is returned.
        /// </summary>
        public static int EnumItemAccess(EnumItem item, ObjectAction action)
        {

            if (item.System)
            {
                return -1;
            }
            MCache.RemoveByPattern("enums.");
            MCache.RemoveByPattern("enumitem-");
            return CommonDataProvider.Instance().EnumItemAccess(item, action);
        }

        public static EnumItem GetEnumItem(int id)
        {
            // Because a null from the cache counts as a miss, ids with no entry are fetched from
            // the provider again on every call.
            string key = string.Format("enumitem-{0}", id);
            EnumItem item = MCache.Get(key) as EnumItem;
            if (item == null)
            {
                item = CommonDataProvider.Instance().GetEnumItem(id);
                MCache.Insert(key, item);
            }
            return item;
        }

        public static string IDToText(int id)
        {
            EnumItem item = Enumerations.GetEnumItem(id);
            if (item != null)
            {
                return item.Text;
            }
            return "";
        }

        /// <summary>
        /// Returns -1 when no item has the code, the same -1 that EnumerationLinkageList uses for
        /// no selection.
        /// </summary>
        public static int GetEnumItemId(string code)
        {
            EnumItem item = Enumerations.GetEnumItem(code);
            if (item != null)
            {
                return item.Id;
            }
            return -1;
        }

        public static EnumItem GetEnumItem(string code)
        {
            string key = string.Format("enumitem-{0}", code);
            EnumItem item = MCache.Get(key) as EnumItem;
            if (item == null)
            {
                item = CommonDataProvider.Instance().GetEnumItem(code);
                MCache.Insert(key, item);
            }
            return item;
        }

        /// <summary>
        /// 获取枚举项列表
        /// </summary>
        /// <param name="typeCode">枚举类型</param>
        public static List<EnumItem> GetEnums(string typeCode)
        {
            string key = string.Format("enums-code-{0}", typeCode);
            List<EnumItem> items = MCache.Get(key) as List<EnumItem>;
            if (items == null)
            {
                items = CommonDataProvider.Instance().GetEnums(typeCode);
                MCache.Insert(key, items);
            }
            return items;
        }


        /// <summary>
        /// items.Count is read without a null check, so the provider must return an empty list for
        /// an unknown type. With createAuto, an empty type also gets a new EnumType record holding
        /// only its code if none exists, but the returned list stays empty.
        /// </summary>
        public static List<EnumItem> GetEnums(string typeCode, bool createAuto)
        {
            List<EnumItem> items = Enumerations.GetEnums(typeCode);
            if (items.Count == 0)
            {
                if (createAuto)
                {
                    EnumType type = Enumerations.GetEnumType(typeCode);
                    if (type == null)
                    {
                        type = new EnumType();
                        type.Code = typeCode;
                        // The result is ignored; a failed create still returns the same empty
                        // list.
                        Enumerations.EnumTypeAccess(type, ObjectAction.Create);
                    }
                }
            }
            return items;
        }
        /// <summary>
        /// 获取子项列表
        /// </summary>
        /// <param name="parentId"></param>
        public static List<EnumItem> GetEnumChilds(int parentId)
        {
            // Child lists by parent id and by parent code use different key prefixes, so the two
            // lookups never share an entry.
            string key = string.Format("enums-id-child:{0}", parentId);
            List<EnumItem> items = MCache.Get(key) as List<EnumItem>;
            if (items == null)
            {
                items = CommonDataProvider.Instance().GetEnumChilds(parentId);
                MCache.Insert(key, items);
            }
            return items;
        }
        /// <summary>
        /// 获取子项列表
        /// </summary>
        /// <param name="parentCode"></param>
        public static List<EnumItem> GetEnumChilds(string parentCode)
        {

            string key = string.Format("enums-code-child:{0}", parentCode);
            List<EnumItem> items = MCache.Get(key) as List<EnumItem>;
            if (items == null)
            {
                items = CommonDataProvider.Instance().GetEnumChilds(parentCode);
                MCache.Insert(key, items);
            }
            return items;
        }


        /// <returns>-1 不可操作</returns>
        public static int EnumTypeAccess(EnumType type, ObjectAction action)
        {
            // Works like EnumItemAccess: returns -1 for system types, otherwise clears entries
            // matching "enumtype." and delegates. Item caches are not cleared here.
            if (type.System)
            {
                return -1;
            }
            MCache.RemoveByPattern("enumtype.");
            return CommonDataProvider.Instance().EnumTypeAccess(type, action);
        }

        public static EnumType GetEnumType(string code)
        {
            string key = string.Format("enumtype-{0}", code);
            EnumType type = MCache.Get(key) as EnumType;
            if (type == null)
            {
                type = CommonDataProvider.Instance().GetEnumType(code);
                MCache.Insert(key, type);
            }
            return type;
        }

        public static List<EnumType> GetEnumTypes()
        {
            string key = "enumtypes";
            List<EnumType> types = MCache.Get(key) as List<EnumType>;
            if (types == null)
            {
                types = CommonDataProvider.Instance().GetEnumTypes();
                MCache.Insert(key, types);
            }
            return types;
        }



        /// <summary>
        /// Joins ancestor ids root first, then adds the item's own id when self is set. For
        /// example, item 42 under 17 under 3 gives "3,17,42" with self and "3,17" without. A null
        /// or empty separator means a comma.
        /// </summary>
        public static string GetPathIdString(EnumItem item, bool self, string separator)
        {
            EnumItem[] items = Enumerations.GetParentList(item);
            string path = "";
            string separatorString = string.IsNullOrEmpty(separator) ? "," : separator;
            foreach (EnumItem pi in items)
            {
                if (path.Length > 0)
                {
                    path += separatorString;
                }
                path += pi.Id.ToString();
            }
            if (self)
            {
                if (path.Length > 0)
                {
                    path += separatorString;
                }
                path += item.Id.ToString();
            }
            return path;
        }

        /// <summary>
        /// Uses the same walk as GetPathIdString but joins Text values, e.g. "Asia,China" for a
        /// two-level chain.
        /// </summary>
        public static string GetPathString(EnumItem item, bool self, string separator)
        {
            EnumItem[] items = Enumerations.GetParentList(item);
            string path = "";
            string separatorString = string.IsNullOrEmpty(separator) ? "," : separator;
            foreach (EnumItem pi in items)
            {
                if (path.Length > 0)
                {
                    path += separatorString;
                }
                path += pi.Text;
            }
            if (self)
            {
                if (path.Length > 0)
                {
                    path += separatorString;
                }
                path += item.Text;
            }
            return path;
        }

        /// <summary>
        /// A null item gives an empty array, and so does a root item.
        /// </summary>
        public static EnumItem[] GetParentList(EnumItem item)
        {
            EnumItem eo = item;
            if (eo == null)
            {
                return new EnumItem[0];
            }

            List<EnumItem> list = new List<EnumItem>();
            try
            {

                // Climbs Parent links until one is -1. The catch ends the walk on any exception,
                // such as reading Parent after a parent id had no entry.
                while (eo.Parent != -1)
                {
                    eo = GetEnumItem(eo.Parent);
                    list.Add(eo);
                }
            }
            catch
            {
                //根部
            }
            // Reverses the nearest-first list so that index 0 is the root: list [17,3] becomes
            // [3,17].
            EnumItem[] es = new EnumItem[list.Count];
            int j = list.Count - 1;
            for (int i = j; i > -1; i--)
            {
                es[j - i] = list[i];
            }
            return es;



        }



    }
}
