/*
 * Reads data dictionary entries: dictionary types (EnumType) and their items (EnumItem), which
 * form trees through ParentId. All items of one dictionary type are loaded by one query and cached
 * under "enum-" plus the type name. The root, leaf, child and descendant lookups then filter that
 * cached list in memory. Single items fetched by id or by code, and the parent chain, go to the
 * data provider on every call without caching.
 */
using System;
using System.Collections.Generic;

namespace Meta.Data
{
	/// <summary>
	/// 数据字典类
	/// </summary>
	public class Dictionarys
	{

		/// <summary>
		/// 得到所有数据类型
		/// </summary>
		/// <returns></returns>
		public static List<Object> GetDDTypes()
		{
			// The type list is shared by every caller through the cache and is reloaded only after
			// MCache drops this key.
			string cacheKey = "cache-" + typeof(EnumType).FullName;
			List<Object> objModel = MCache.Get(cacheKey) as List<Object>;
			if (objModel == null)
			{
				Query qu = new Query(typeof(EnumType));
				qu.PageIndex = -1;
				objModel = DataHelper.GetList(qu).List;
				MCache.Insert(cacheKey, objModel, 60);
			}
			return objModel;
		}
		/// <summary>
		/// 得到一个父项目的所有子项目
		/// </summary>
		/// <param name="enumtype"></param>
		/// <returns></returns>
		public static List<EnumItem> GetDDEnums(string enumtype)
		{
			// Roots are items whose ParentId is below 1, so both the default -1 and 0 count as top
			// level.
			List<EnumItem> all=GetAllDDEnums(enumtype);
			List<EnumItem> items = new List<EnumItem>();
			foreach (EnumItem item in all) {
				if (item.ParentId < 1) {
					items.Add(item);
				}
			}
			return items;
		}
        /// <summary>
        /// 得到可作为父项的项目
        /// </summary>
        /// <param name="enumtype"></param>
        /// <param name="child"></param>
        /// <returns></returns>
		public static List<EnumItem> GetDDEnums(string enumtype, bool child)
		{
			// With child false this returns the root list. Otherwise it returns every item whose
			// id no other item names as its parent. For example, item 1, item 2 under 1 and item 3
			// under 2 give exids [1, 2] and a result of [3].
			if (!child)
			{
				return GetDDEnums(enumtype);
			}
			List<EnumItem> all=GetAllDDEnums(enumtype);
			List<string> exids = new List<string>();
			List<EnumItem> items = new List<EnumItem>();
			foreach (EnumItem item in all)
			{
				if (item.ParentId != -1)
				{
                    int id = item.ParentId;
                    if (!StringHelper.InArray(id.ToString(),exids.ToArray(), true)) {
                        exids.Add((item.ParentId.ToString()));
                    }
				}
			}
			foreach (EnumItem item in all)
			{
                if (!StringHelper.InArray(item.Id.ToString(), exids.ToArray(), true))
                {
					items.Add(item);
				}
			}
			return items;
		}


		private static List<EnumItem> GetAllDDEnums(string enumtype)
		{
			// The type name is cleaned with Query.CleanSqlString for the query but used raw in the
			// cache key, so each distinct spelling gets its own cache entry.
			string cacheKey = "enum-" + enumtype;
            List<EnumItem> items = MCache.Get(cacheKey) as List<EnumItem>;
			if (items == null)
			{
                items = new List<EnumItem>();
                Query qu = new Query(typeof(EnumItem));
                qu.PageIndex = -1;
				qu.AddParam("enumtype", Query.CleanSqlString(enumtype),true);
				ObjectSet ee = DataHelper.GetList(qu);
                // Items are copied into a typed list so callers get List<EnumItem>. The foreach
                // cast throws if the provider list holds anything else.
                foreach (EnumItem v in ee.List)
                {
                    items.Add(v);
                }
				MCache.Insert(cacheKey, items, 60);
			}
			return items;
		}


        /// <summary>
        /// 得到类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static EnumItem GetDDItem(int id)
        {
            // Goes to the provider on every call. The result is null when the provider returns
            // nothing or returns an object that is not an EnumItem.
            return DataHelper.Get(typeof(EnumItem),id) as EnumItem;
        }

        /// <summary>
        /// 得到类型
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static EnumItem[] GetDDItem(string code)
        {
            // Every item with this code is returned, and the array is empty when none match. No
            // cache is used.
            List<EnumItem> items = new List<EnumItem>();
            Query qu = new Query(typeof(EnumItem));
            qu.PageIndex = -1;
            qu.AddParam("code", Query.CleanSqlString(code),true);
            ObjectSet ee = DataHelper.GetList(qu);
            foreach (EnumItem v in ee.List) {
                items.Add(v);
            }
            return items.ToArray();
        }
		/// <summary>
		/// 获得一个类型
		/// </summary>
		/// <param name="coding"></param>
		/// <returns></returns>
		public static EnumType GetDDType(string coding)
		{
			// Scans the cached type list with a case-insensitive compare and returns the first
			// match, or null if there is none. The foreach cast throws if the list holds an object
			// that is not an EnumType.
			List<Object> entitys = GetDDTypes();
			
			foreach (EnumType entity in entitys)
			{
				if (string.Equals(entity.Code , coding,StringComparison.OrdinalIgnoreCase))
				{
					return entity;
				}
			}
			return null;
		}


        /// <summary>
        /// 转换ID成文本
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string IDToName(int id)
        {
            // Returns the item's Code, or an empty string when the id is unknown.
            EnumItem e = GetDDItem(id);
            if (e != null)
                return e.Code;
            else
                return "";
        }

        /// <summary>
        ///  得到一个列表的子项目
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static List<EnumItem> GetChilds(EnumItem item)
        {
            // Returns direct children only; GetChildIds walks the whole subtree.
            List<EnumItem> all = GetAllDDEnums(item.EnumType);
            List<EnumItem> items = new List<EnumItem>();
            foreach (EnumItem v in all)
            {
                if (v.ParentId == item.Id)
                {
                    items.Add(v);
                }
            }
            return items;
        }

        /// <summary>
        ///  得到一个菜单的所有子菜单id
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static int[] GetChildIds(int pid)
        {
            // An unknown id gives an empty array. Otherwise pid comes first, followed by its
            // descendants in depth-first order. For example, item 1 with children 2 and 3, where 2
            // has child 4, gives [1, 2, 4, 3].
            EnumItem item = Dictionarys.GetDDItem(pid);
            if (item == null) return new int[0];
            List<EnumItem> dd = GetAllDDEnums(item.EnumType);
            List<int> ids = new List<int>();
            ids.Add(pid);
            GetChildIds(pid, ids, dd);
            return ids.ToArray();
        }
        /// <summary>
        /// 递归查询
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="ids"></param>
        /// <param name="all"></param>
        private static void GetChildIds(int pid, List<int> ids, List<EnumItem> all)
        {
            // There is no visited set, so the ParentId links in the cached list must not form a
            // cycle, or this recurses without end.
            foreach (EnumItem v in all)
            {
                if (v.ParentId == pid)
                {
                    ids.Add(v.Id);
                    GetChildIds(v.Id, ids, all);
                }
            }
        }

        /// <summary>
        /// 得到一个列表的子项目
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static List<EnumItem> GetChilds(string type, int pid)
        {
            List<EnumItem> all = GetAllDDEnums(type);
            List<EnumItem> items = new List<EnumItem>();
            foreach (EnumItem item in all)
            {
                if (item.ParentId == pid)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
		/// 得到一个父链
		/// </summary>
		/// <returns></returns>
		public static string GetPathIdString(EnumItem item,bool self,string separator) {
			// Ids run from the topmost ancestor down to the direct parent, followed by the item
			// itself when self is true. For example, item 4 under 2 under 1, with self true and a
			// null separator, gives "1,2,4".
			if (item==null) return "";
			EnumItem[] items = GetParentList(item);
			string s = "";
            string sep = string.IsNullOrEmpty(separator) ? "," : separator;
			foreach (EnumItem i in items)
			{
				if (s.Length>0) s += sep;
				s += i.Id.ToString();
			}
			if (self) {
                if (s.Length > 0) s += sep;
				s += item.Id.ToString();
			}
			return s;
		}

		/// <summary>
		/// 得到一个父链
		/// </summary>
		/// <returns></returns>
		public static string GetPathString(EnumItem item, bool self, string separator)
		{
			// Follows the same walk as GetPathIdString but joins Code values. A null or empty
			// separator falls back to a comma.
			if (item == null) return "";
			EnumItem[] items = GetParentList(item);
            string s = "";
            string sep = string.IsNullOrEmpty(separator) ? "," : separator;
			foreach (EnumItem i in items) {
				if (s.Length > 0) s += sep;
				s += i.Code;
			}
			if (self){
                if (s.Length > 0) s += sep;
				s += item.Code;
			}
			return s;
		}

		/// <summary>
		/// 得到一个项目的父项目
		/// </summary>
		/// <returns></returns>
		public static EnumItem[] GetParentList(EnumItem item){
			EnumItem nitem=item;
			if (nitem==null) return new EnumItem[0];
			List<EnumItem> list = new List<EnumItem>();
			try
			{
				// Climbs one provider lookup per level until ParentId is -1 or the parent cannot
				// be found. A ParentId of 0 is looked up rather than treated as the top, and an
				// exception from a lookup ends the climb while keeping what was collected so far.
				while (nitem.ParentId != -1)
				{
					nitem = GetDDItem(nitem.ParentId);
					if (nitem == null) break;
					list.Add(nitem);
				}

			}
			catch
			{//错误代表已经达到最上层
			}
			// The list is collected nearest parent first and copied in reverse, so the array
			// starts at the root. For example, the list [2, 1] becomes [1, 2].
			EnumItem[] array = new EnumItem[list.Count];
			int lastIndex = list.Count - 1;
			for (int i = lastIndex; i > -1; i--)
			{
				array[lastIndex - i] = list[i];
			}
			return array;
		}
		
	}
}
