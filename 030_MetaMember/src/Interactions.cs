using System.Collections.Generic;
using Meta.Data;
using System.Collections.Specialized;
using Meta.Passport;

namespace Meta.Member
{
    public class Interactions
    {

        public static void Access(string etype, Interaction at, ActionType a)
        {
            MCache.Remove(etype + "-" + at.Id);
            MCache.Remove(etype + "-o-" + at.OwnerId);
            MCache.Remove(etype + "-u-" + at.UserId);
            DataHelper.Execute(etype, at, a);
        }
        /// <summary>
        /// 根据记录ID获取交互行为记录
        /// </summary>
        public static Interaction Get(string etype,int id)
        {
            string ck = etype + "-" + id;
            Interaction ia = MCache.Get(ck) as Interaction;
            if (ia == null)
            {
                ia = DataHelper.Get(etype,id) as Interaction;
                MCache.Insert(ck, ia);
            }
            return ia;
        }

        /// <summary>
        /// 根据记录拥有者获取交互行为记录
        /// </summary>
        public static ObjectSet GetDataByOwnerId(string etype,int oid,int pageIndex,int pageSize)
        {
            string ck = etype + "-o-" + oid;
            string pk = pageIndex + "-" + pageSize;
            Dictionary<string, ObjectSet> pages = MCache.Get(ck) as Dictionary<string, ObjectSet>;
            if (pages == null)
            {
                pages = new Dictionary<string, ObjectSet>();
                MCache.Insert(ck, pages);
            }
            ObjectSet os;
            lock (pages)
            {
                pages.TryGetValue(pk, out os);
            }
            if (os == null)
            {
                Query q = new Query(etype);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                q.AddParam("ownerid", oid);
                q.AddSort(" id desc");
                os = DataHelper.GetList(q);
                lock (pages)
                {
                    pages[pk] = os;
                }
            }
            return os;
        }
        /// <summary>
        /// 根据记录创建者获取交互行为记录
        /// </summary>
        public static ObjectSet GetDataByUserId(string etype, int uid, int pageIndex, int pageSize)
        {
            string ck = etype + "-u-" + uid;
            string pk = pageIndex + "-" + pageSize;
            Dictionary<string, ObjectSet> pages = MCache.Get(ck) as Dictionary<string, ObjectSet>;
            if (pages == null)
            {
                pages = new Dictionary<string, ObjectSet>();
                MCache.Insert(ck, pages);
            }
            ObjectSet os;
            lock (pages)
            {
                pages.TryGetValue(pk, out os);
            }
            if (os == null)
            {
                Query q = new Query(etype);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                q.AddParam("userid", uid);
                q.AddSort(" id desc");
                os = DataHelper.GetList(q);
                lock (pages)
                {
                    pages[pk] = os;
                }
            }
            return os;
        }

        public static ObjectSet GetDataByOwnerId(string etype, int oid,NameValueCollection param, int pageIndex, int pageSize)
        {
             Query q = new Query(etype);
                q.PageIndex = pageIndex;
                q.PageSize = pageSize;
                if(!Authentication.IsAdmin)
                    q.AddParam("ownerid", oid);
                else
                {
                  AdminShop ashop=  new AdminShop();
                    Shop s= ashop.GetObj(Authentication.AdminId) as Shop;
                    q.AddParam("contentId",s.ContentId.ToString(),true);
                }
                q.AddSort(" id desc");
                if (param != null)
                {
                    foreach (string k in param.Keys)
                    {
                        q.AddParam(k, param[k]);
                    }
                }
                ObjectSet os = DataHelper.GetList(q);
                return os;
        }
    }
}
