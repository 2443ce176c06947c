/*
 * Reads and writes votes, friendly links, site notices, adverts and guestbook messages, each kept
 * in its own table (cms_votes, cms_hotlinks, cms_notices, cms_adverts, cms_guestbook). Every group
 * follows the same pattern: an Access method maps an ObjectAction to a Create, Delete or Update
 * call on ObjectConverter.ObjectOperate. Single lookups build a WHERE-style condition string and
 * hand the reader to ObjectConverter.FillObject. Paged lists pass page size, page index, condition
 * and sort order to DataProvider, copy the out total into ObjectSet.TotalCount and add one object
 * per row read. The class holds no fields, and each method opens and disposes its own DataProvider
 * or MetaSqlHelper, so no call depends on an earlier one.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Meta.Data.CBO;
using Meta.Web;
using Meta;
using Meta.Data;
using Meta.Web.Common;
using Meta.Portal;
using FendeVo;
using FendeVo.Articles;
using FendeVo.Products;
using Meta.Web.Guestbook;
using FendeVo.Downloads;
using Meta.Web.Votes;
using Meta.Web.Links;
using Meta.Web.Notices;
using Meta.Web.Adverts;
using ObjectSet = Meta.Web.Common.ObjectSet;
using DataProvider = Meta.Data.CBO.DataProvider;
using Operate = Meta.Data.Operate;

namespace FendeVo.SqlDataProvider
{
    /// <summary>
    /// 内容管理模块数据层
    /// </summary>
    public class SqlModuleDataProvider : IVoteDataProvider, ILinkDataProvider,  INoticeDataProvider ,IAdvertDataProvider, IGuestbookDataProvider
    {

        #region 投 票

        /// <summary>
        /// 操作
        /// </summary>
        public int Access(Vote vote, ObjectAction action)
        {
            // Any action other than Create or Delete falls through to an update of the whole vote.
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(vote, "cms_votes", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                // Delete passes only VoteId, so no other property of vote is used when deleting.
                return ObjectConverter.ObjectOperate(vote.VoteId, "cms_votes", Operate.Delete);
            }

            return ObjectConverter.ObjectOperate(vote, "cms_votes", Operate.Update);
        }

        public Vote GetVote(int voteId)
        {
            // The DataProvider is bound to one table and is disposed when the using block ends,
            // after FillObject has consumed the reader.
            using (DataProvider sql = new DataProvider("cms_votes"))
            {
                // The id is an int and is concatenated unquoted, so the condition reads, for
                // example, "voteId=12".
                SqlDataReader dr = sql.GetDataReader("voteId=" + voteId.ToString());
                // Single lookups hand over the reader without calling Read and pass true, while
                // the list loops below call Read themselves and pass false.
                object vote = ObjectConverter.FillObject(dr, typeof(Vote),true);
                return vote == null ? null : (Vote)vote;
            }
        }


        /// <param name="state">-1</param>
        public ObjectSet GetVotes(int state,int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_votes"))
            {
                ObjectSet objectSet = new ObjectSet();
                // Any state of -1 or below drops the filter: state 0 gives "state=0", and state -1
                // gives an empty condition.
                string condition = state > -1 ? "state=" + state.ToString() : "";

                // Page size comes before page index in this call, and totalcount receives the
                // match count for the whole condition, not just this page.
                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, condition, out totalcount, "createdate desc");
                // TotalCount is set before any rows are read, so it stays the overall count even
                // when the page holds fewer rows.
                objectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Vote), false));
                }
                dr.Close();

                return objectSet;
            }
        }

        /// <summary>
        /// 前台用获取投票
        /// </summary>
        public List<Vote> GetVotes()
        {
            using (DataProvider sql = new DataProvider("cms_votes"))
            {
                List<Vote> list = new List<Vote>();
                // Only state 1 votes whose begindate to enddate window contains the database
                // server's current time are listed, and nothing is paged. The ORDER BY clause
                // travels inside the condition string because this overload takes no sort
                // argument.
                string condition = " begindate <= getdate() and enddate>=getdate() and state =1 order by createdate desc";

                SqlDataReader dr = sql.GetDataReader(condition);
                while (dr.Read())
                {
                    list.Add((Vote)ObjectConverter.FillObject(dr, typeof(Vote), false));
                }
                dr.Close();

                return list;
            }
        }

        #endregion

        #region 友情链接

        public int Access(Hotlink link, ObjectAction action)
        {
            // As with votes, any action other than Create or Delete updates the whole link.
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(link, "cms_hotlinks", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                // As with votes, deletion needs only the link's Id.
                return ObjectConverter.ObjectOperate(link.Id, "cms_hotlinks", Operate.Delete);
            }

            return ObjectConverter.ObjectOperate(link, "cms_hotlinks", Operate.Update);
        }

        public Hotlink GetHotlink(int id)
        {
            using (DataProvider sql = new DataProvider("cms_hotlinks"))
            {
                SqlDataReader dr = sql.GetDataReader("id=" + id.ToString());
                object link = ObjectConverter.FillObject(dr, typeof(Hotlink), true);
                return link == null ? null : (Hotlink)link;
            }
        }


        /// <param name="state">-1</param>
        public ObjectSet GetHotlinks(int groupId,int state, int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_hotlinks"))
            {
                ObjectSet objectSet = new ObjectSet();
                List<string> conditions = new List<string>();
                // Each filter is added only when it is above -1, so either one can be switched off
                // on its own.
                if (groupId > -1)
                {
                    conditions.Add(" groupid=" + groupId);
                }
                if (state > -1)
                {
                    conditions.Add(" state=" + state );
                }
                // For groupId 3 and state 1, the join gives " groupid=3 and  state=1". For groupId
                // 3 and state -1, it gives " groupid=3". With both at -1, it gives an empty
                // string.
                string condition = string.Join(" and ", conditions.ToArray());

                // Links come back in ascending ordersort order, unlike the other lists, which sort
                // newest first.
                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, condition, out totalcount, "ordersort");
                objectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Hotlink), false));
                }
                dr.Close();

                return objectSet;
            }
        }

        #endregion


        #region 网站公告

        public int Access(Notice notice, ObjectAction action)
        {
            // The same dispatch as for votes: Create and Delete are matched explicitly, and every
            // other action updates the whole notice.
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(notice, "cms_notices", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                return ObjectConverter.ObjectOperate(notice.NoticeId, "cms_notices", Operate.Delete);
            }

            return ObjectConverter.ObjectOperate(notice, "cms_notices", Operate.Update);
        }

        /// <summary>
        /// 获取公告
        /// </summary>
        /// <param name="updateTotalView">是否更新查看次数</param>
        public Notice GetNotice(int noticeId, bool updateTotalView)
        {
            using (DataProvider sql = new DataProvider("cms_notices"))
            {
                // The notice row is read before the view counter is touched.
                SqlDataReader dr = sql.GetDataReader("noticeid=" + noticeId.ToString());
                object notice = ObjectConverter.FillObject(dr, typeof(Notice), true);
                // The counter update does not check whether a row was found. Because it runs after
                // FillObject, the returned notice carries the totalview value from before the
                // increment.
                if (updateTotalView)
                {
                    // The increment is done in SQL as totalview+1 on a separate MetaSqlHelper, so
                    // it adds one to whatever is stored at that moment rather than to the value
                    // just read.
                    using (MetaSqlHelper metasql = new MetaSqlHelper())
                    {
                        string sqlStr = "update cms_notices set totalview=totalview+1 where noticeid='{0}'";
                        metasql.Execute(string.Format(sqlStr, noticeId));
                    }
                }
                return notice == null ? null : (Notice)notice;
            }
        }


        /// <param name="state">-1</param>
        public ObjectSet GetNotices(int state, bool onlyeffective, int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_notices"))
            {
                ObjectSet objectSet = new ObjectSet();
                // For state 1 with onlyeffective set, the condition becomes "state=1 and
                // (getdate() >= begindate and getdate()<= enddate)". For state -1, it is only the
                // date clause.
                string condition = state > -1 ? "state="+state.ToString() : "";
                if (onlyeffective)
                {
                    if (condition.Length > 0)
                    {
                        condition += " and ";
                    }
                    condition += " (getdate() >= begindate and getdate()<= enddate)";
                }

                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, condition, out totalcount, "createdate desc");
                objectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Notice), false));
                }
                dr.Close();

                return objectSet;
            }
        }

        public int PropertyOperate(Notice notice, string property, object value)
        {
            using (DataProvider provider = new DataProvider("cms_notices"))
            {
                // Writes one column, named by property, on the row whose noticeId matches. The int
                // result is whatever DataProvider.Update returns.
                return provider.Update("noticeId='" + notice.NoticeId + "'", property, value);
            }
        }

        #endregion

        /// <summary>
        /// 广告模块
        /// </summary>
        public int Access(Advert advert, ObjectAction action)
        {
            // Same dispatch as the other Access methods. Deletion uses only AdvertId.
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(advert, "cms_adverts", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                return ObjectConverter.ObjectOperate(advert.AdvertId, "cms_adverts", Operate.Delete);
            }

            return ObjectConverter.ObjectOperate(advert, "cms_adverts", Operate.Update);
        }

        public Advert GetAdvert(string name)
        {
            using (DataProvider sql = new DataProvider("cms_adverts"))
            {
                // A null name becomes an empty string, and each single quote is doubled, so
                // "O'Neil" is sent as name='O''Neil'.
                SqlDataReader dr = sql.GetDataReader("name='" + (name ?? "").Replace("'", "''") + "'");
                object advert = ObjectConverter.FillObject(dr, typeof(Advert), true);
                return advert == null ? null : (Advert)advert;
            }
        }

        public Advert GetAdvert(int advertId)
        {
            using (DataProvider sql = new DataProvider("cms_adverts"))
            {
                // Int lookup by advertid, unquoted like the other id lookups.
                SqlDataReader dr = sql.GetDataReader("advertid=" + advertId);
                object advert = ObjectConverter.FillObject(dr, typeof(Advert), true);
                return advert == null ? null : (Advert)advert;
            }
        }

        public ObjectSet GetAdverts(int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_adverts"))
            {
                ObjectSet objectSet = new ObjectSet();
                
                // No filter is applied, and adverts come back newest advertid first.
                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, "", out totalcount, "advertid desc");
                objectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Advert), false));
                }
                dr.Close();

                return objectSet;
            }
        }

        public ObjectSet GetAdverts(int groupID,int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_adverts"))
            {
                ObjectSet objectSet = new ObjectSet();
                string condition = "";
                // A groupID of -1 or below leaves the condition empty, so this behaves like the
                // two-argument GetAdverts.
                if (groupID > -1)
                {
                    condition = " groupid="+groupID;
                }

                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, condition, out totalcount, "advertid desc");
                objectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Advert), false));
                }
                dr.Close();

                return objectSet;
            }
        }

        #region 留言表
        /// <summary>
        /// GetGuestbook
        /// </summary>
        public Meta.Web.Guestbook.Guestbook GetGuestbook(int id, bool updateTotalView)
        {
            using (DataProvider sql = new DataProvider("cms_guestbook"))
            {
                SqlDataReader dr = sql.GetDataReader("id=" + id);
                object guestbook = ObjectConverter.FillObject(dr, typeof(Meta.Web.Guestbook.Guestbook), true);
                Meta.Web.Guestbook.Guestbook product = guestbook == null ? null : (Meta.Web.Guestbook.Guestbook)guestbook;
                // The view counter is written only when a message was found. Unlike GetNotice, the
                // new value is computed from the value just read: a TotalView of 7 writes 8, while
                // the returned object still shows 7.
                if (product != null)
                {
                    if (updateTotalView)
                    {
                        sql.Update("id=" + id, "totalview", (product.TotalView + 1));
                    }
                }
                return product;
            }
        }

        /// <summary>
        /// GetGuestbooks
        /// </summary>
        public ObjectSet GetGuestbooks(int userId, int type, int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_guestbook"))
            {
                ObjectSet objectSet = new ObjectSet();
                List<string> conditions = new List<string>();

                // Filters on userId and message type are each skipped at -1. For userId 5 and type
                // 2, the condition is "userId=5 and Guestbooktype=2".
                if (userId > -1)
                {
                    conditions.Add("userId=" + userId);
                }
                if (type > -1)
                {
                    conditions.Add("Guestbooktype=" + type);
                }

                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, string.Join(" and ", conditions.ToArray()), out totalcount, "createdate desc");
                objectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    objectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Meta.Web.Guestbook.Guestbook), false));
                }
                dr.Close();

                return objectSet;
            }
        }



        /// <param name="type">-1</param>
        public ObjectSet GetGuestbooks(int type, bool display, int pageIndex, int pageSize)
        {
            int totalcount;
            using (DataProvider sql = new DataProvider("cms_guestbook"))
            {
                List<string> conditions = new List<string>();
                ObjectSet obectSet = new ObjectSet();
                if (type > -1)
                {
                    conditions.Add("Guestbooktype="+type);
                }
                // The display filter is always added, so this overload returns either only
                // displayed or only hidden messages. With type -1 and display true, the condition
                // is just "display=1".
                conditions.Add("display=" + (display ? "1" : "0"));

                SqlDataReader dr = sql.GetDataReader(pageSize, pageIndex, String.Join(" and ", conditions.ToArray()), out totalcount, "createdate desc");
                obectSet.TotalCount = totalcount;
                while (dr.Read())
                {
                    obectSet.List.Add(ObjectConverter.FillObject(dr, typeof(Meta.Web.Guestbook.Guestbook), false));
                }
                dr.Close();

                return obectSet;
            }
        }
        /// <summary>
        /// Access
        /// </summary>
        public int GuestbookAccess(Meta.Web.Guestbook.Guestbook book, ObjectAction action)
        {
            // Any action other than Create or Delete updates the whole message. Deletion passes only
            // book.Id.
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(book, "cms_guestbook", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                return ObjectConverter.ObjectOperate(book.Id, "cms_guestbook", Operate.Delete);
            }

            return ObjectConverter.ObjectOperate(book, "cms_guestbook", Operate.Update);
        }


        /// <summary>
        /// Sets the display flag of one message by id through DataProvider.Update, discarding its
        /// result.
        /// </summary>
        public void SetDisplay(int id, bool display)
        {
            using (DataProvider sql = new DataProvider("cms_guestbook"))
            {
                sql.Update("id=" + id,"display",display);
            }
        }

        /// <summary>
        /// GetCount
        /// </summary>
        public int[] GetCount()
        {
            // Index 0 receives the count of all messages, and index 1 the count of those with no
            // reply.
            int[] counts = new int[2];
            using (MetaSqlHelper metasql = new MetaSqlHelper())
            {
                string sql = "select count(id) from cms_guestbook ";
                // Utils.ToInt is given 0 as its fallback value for the result of the count query.
                counts[0] = Utils.ToInt(metasql.Execute(sql), 0);

                // Messages count as unanswered only when Reply is NULL. A message whose Reply
                // holds an empty string is not counted here.
                sql = " select count(id) from cms_guestbook where Reply IS NULL";
                counts[1] = Utils.ToInt(metasql.Execute(sql), 0);
            }

            return counts;
        }

        #endregion
    }
}
