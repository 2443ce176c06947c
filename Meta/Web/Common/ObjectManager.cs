/*
 * Routes entity reads and writes to CommonDataProvider and caches the reads, resolving each entity
 * code to its configured type. Single objects are cached under "code-id", and list results under
 * the query's QueryCode, a "-", and the query's string form.
 */
using System;

namespace Meta.Web.Common
{
    public class ObjectManager
    {
        public static void CUD(object o, string code, ObjectAction action)
        {
            // Every create, update or delete first clears cached entries that match the entity
            // code followed by "-", and only then writes.
            MCache.RemoveByPattern(code + "-");

            Type objtype = EntityConfig.GetConfig.FindNode(code).GetAssemblyType();

            CommonDataProvider.Instance().CUD(o, code, objtype, action);
        }

        public static object GetObj(int id, string code)
        {
            Type objtype = EntityConfig.GetConfig.FindNode(code).GetAssemblyType();

            return GetObj(id, code, objtype);
        }

        public static object GetObj(int id, string code, Type type)
        {
            // Example: code "news" and id 5 give the key "news-5"; on a cache miss the object is
            // loaded from the provider and whatever it returns is stored.
            string key = code + "-" + id;

            object result = MCache.Get(key);

            if (result == null)
            {
                result = CommonDataProvider.Instance().GetObj(id, code, type);

                MCache.Insert(key, result);
            }

            return result;
        }

        public static ObjectSet GetList(Query query)
        {
            // Different queries must give different ToString output, because that output is all
            // that tells their cached results apart.
            string key = query.QueryCode + "-" + query.ToString();

            ObjectSet result = MCache.Get(key) as ObjectSet;

            if (result == null)
            {
                result = CommonDataProvider.Instance().GetList(query);

                MCache.Insert(key, result);
            }

            return result;
        }
    }
}
