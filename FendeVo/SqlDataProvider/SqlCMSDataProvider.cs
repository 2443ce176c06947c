/*
 * Stores and reads CMS data in SQL Server: comments, content rows of each content type, channel
 * and user statistics, custom attribute rows and field definitions, templates, hot keywords, the
 * search index, shortcut menus, and database backup and restore. Each method opens its own
 * DataProvider or MetaSqlHelper in a using block, builds a where clause as text, and either runs
 * SQL directly or hands the object to ObjectConverter to insert, update, delete or fill. Content
 * tables come from a content type code through SqlHelper.GetTableName. Channel filters use the
 * comma-separated id list from SqlPortalDataProvider.GetChannelChilds. The only state shared
 * between calls is the database: ContentAccess writes the daily cms_Statistics row and
 * LoadStatisticData reads it, both keyed by today's short date string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using Meta.Data;
using Meta.Portal.Channels;
using Meta.Data.CBO;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using FendeVo;
using FendeVo.Configuration;
using ObjectSet = Meta.Web.Common.ObjectSet;
using SortOrder = Meta.Web.Common.SortOrder;
using ApproveState = Meta.Web.Common.ApproveState;
using DataProvider = Meta.Data.CBO.DataProvider;
using EnumItem = Meta.Web.Common.EnumItem;
using Operate = Meta.Data.Operate;
using Word = Meta.Contents.Word;
using ShortcutMenu = Meta.Contents.ShortcutMenu;
using RecordType = Meta.Web.UI.RecordType;
using SearchSort = Meta.Contents.SearchSort;

namespace FendeVo.SqlDataProvider
{
    public class SqlCMSDataProvider : CMSDataProvider
    {
        /// <summary>
        /// Routes one comment to create, delete or update in cms_comments; any action other than
        /// Create or Delete is treated as an update.
        /// </summary>
        public override int  CommentAccess(Comment comment, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                // On create, TotalReply is first raised by one on the commented content row, in
                // the table named by the comment's ContentType, so listings can show reply counts
                // without counting comments.
                string sql = " update {0} set TotalReply=TotalReply+1 where contentid='{1}'";

                using (MetaSqlHelper sqlhelper = new MetaSqlHelper())
                {

                    // The counter update runs on its own helper before the insert. If the later
                    // insert fails, the reply count has already been raised.
                    sqlhelper.Execute(string.Format(sql, SqlHelper.GetTableName(comment.ContentType), comment.ContentId));

                }

                return ObjectConverter.ObjectOperate(comment, "cms_comments", Operate.Create);
                
            }
            else if (action == ObjectAction.Delete)
            {
                // Delete needs only the key, so only comment.Id is passed, not the whole object.
                return ObjectConverter.ObjectOperate(comment.Id, "cms_comments", Operate.Delete);
            }
            else
            {
                return ObjectConverter.ObjectOperate(comment, "cms_comments", Operate.Update);
            }

        }

        public override Comment GetComment(int id)
        {
            using (DataProvider dataProvider = new DataProvider("cms_comments"))
            {
                // A single lookup passes true to FillObject without calling Read first, and gets
                // null back when nothing was filled.
                SqlDataReader reader = dataProvider.GetDataReader(" id=" + id);
                object obj = ObjectConverter.FillObject(reader, typeof(Comment), true);
                return obj == null ? null : (Comment)obj;
            }
        }
          public override ObjectSet GetComments(int userId, int pageIndex, int pageSize)
          {
              using (DataProvider dataProvider = new DataProvider("cms_comments"))
              {
                  ObjectSet objSet = new ObjectSet();
                  int totalRowCount = 0;
                  // Uses the paged overload: it returns one page of rows and sets totalRowCount to
                  // the full match count, so callers can work out the page count.
                  SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, "userId=" + userId, out totalRowCount);
                  objSet.TotalCount = totalRowCount;
                  while (reader.Read())
                  {
                      // The loop has already advanced the reader, so FillObject is passed false
                      // here. The single lookups above pass true.
                      objSet.List.Add(ObjectConverter.FillObject(reader, typeof(Comment), false));
                  }
                  reader.Close();
                  return objSet;
              }
          }
        public override ObjectSet GetComments(Guid contentId, int pageIndex, int pageSize)
        {
            
            using (DataProvider dataProvider = new DataProvider("cms_comments"))
            {
                // Guid.Empty means no content filter. The clause then holds only an ordering,
                // giving all comments newest id first. Any other Guid filters to that content and
                // adds no ordering.
                string where = contentId == Guid.Empty ? " order by id desc" : "contentId='" + contentId + "'";

                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, where, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(reader, typeof(Comment), false));
                }
                reader.Close();
                return objSet;
            }
        }


        /// <summary>
        /// Builds post counts, approval-state counts and summed view, poll and reply totals for a
        /// channel's content table, including the channels GetChannelChilds lists for it.
        /// </summary>
        public override ChannelStatistical ToCount(int channelID)
        {
            ChannelStatistical statistical = new ChannelStatistical();

            Channel channel = ChannelManager.GetChannel(channelID);
            // An unknown channel returns a ChannelStatistical with nothing filled in and runs no
            // queries.
            if (channel == null) return statistical;
            // The table comes from the content type configured on the channel, so a channel's
            // statistics cover only one content type.
            string tablename = SqlHelper.GetTableName(ContentConfiguration.Current.Get(channel.ContentType).Code);

            string where = "";
            if (channelID > -1)
            {
                where = " channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelID, true) + ")";
            }

            using (MetaSqlHelper sqlhelper = new MetaSqlHelper())
            {
                // Four separate count queries share the same where clause. Each state value feeds
                // its own field: 0 goes to TotalNotset, 2 to TotalDeny and 1 to TotalAllow.
                statistical.TotalPost = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + " where " + where));
                statistical.TotalNotset = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + " where state=0 and  " + where));
                statistical.TotalDeny = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + "  where state=2 and  " + where));
                statistical.TotalAllow = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + "  where state=1 and  " + where));

                // SUM over zero matching rows gives NULL in SQL Server, so the Utils.ToInt
                // fallback of 0 below is what keeps empty channels at zero.
                string sql = " select sum(totalview) as tview,sum(totalpoll) as poll,sum(totalReply) as Reply from " + tablename + " where " + where;
                SqlDataReader dr = sqlhelper.ExecuteReader(sql);

                if (dr.Read())
                {
                    statistical.TotalPoll = Utils.ToInt(dr["Poll"], 0);
                    statistical.TotalReply = Utils.ToInt(dr["Reply"], 0);
                    statistical.TotalView = Utils.ToInt(dr["tview"], 0);
                }
                dr.Close();

            }
            return statistical;

        }


        /// <summary>
        /// Same counts as ToCount, but limited to one user's rows and optionally to a channel
        /// subtree. It also adds one count per recommendation enum value.
        /// </summary>
        public override UserStatistical ToCountOfUser(int userID, string contentType, int channelId)
        {

            UserStatistical statistical = new UserStatistical();
            string tablename = SqlHelper.GetTableName(contentType);

            // The user filter is always present, so the channel clause can always be joined with "
            // and ". A channelId of -1 or lower leaves the channel filter out.
            string where = " userid=" + userID;
            if (channelId > -1)
            {
                where += " and channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelId, true) + ")";
            }
            using (MetaSqlHelper sqlhelper = new MetaSqlHelper())
            {

                statistical.TotalPost = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + " where " + where));
                statistical.TotalNotset = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + " where state=0 and  " + where));
                statistical.TotalDeny = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + "  where state=2 and  " + where));
                statistical.TotalAllow = Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + "  where state=1 and  " + where));

                string sql = " select sum(totalview) as tview,sum(totalpoll) as poll,sum(totalReply) as Reply from " + tablename + " where " + where;
                SqlDataReader dr = sqlhelper.ExecuteReader(sql);

                if (dr.Read())
                {
                    statistical.TotalPoll = Utils.ToInt(dr["Poll"], 0);
                    statistical.TotalReply = Utils.ToInt(dr["Reply"], 0);
                    statistical.TotalView = Utils.ToInt(dr["tview"], 0);
                }
                dr.Close();

                // Every item of the sys_recommendation enumeration gets one extra count query on
                // the same helper.
                List<EnumItem> list = Enumerations.GetEnums("sys_recommendation");
                foreach (EnumItem item in list)
                {
                    // The recommends column holds ids wrapped in pipes. The pattern '%|5|%'
                    // matches "|2|5|" but not "|15|", because the pipes keep the id whole.
                    string count = sqlhelper.Execute("select count(id) from " + tablename + " where " + where + " and recommends like '%|" + item.Id + "|%'").ToString() ;
                    // The key is the enum item id as text and the value is the count as text. A
                    // duplicate enum id would make Add throw.
                    statistical.TotalRecommendation.Add(item.Id.ToString(), count);
                }
            }
            return statistical;

        }


        /// <summary>
        /// Counts every row of the content type's table. With state 0 or above, only rows in that
        /// state are counted; -1 or below counts them all.
        /// </summary>
        public override int GetTotal(string contentType, int state)
        {

            string tablename = SqlHelper.GetTableName(contentType);
            using (MetaSqlHelper sqlhelper = new MetaSqlHelper())
            {
                if (state > -1)
                    return Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename + " where state=" + state));
                else
                    return Utils.ToInt(sqlhelper.Execute("select count(id) from " + tablename));
            }



        }

        /// <summary>
        /// Sets the named columns on the content row with this contentId. properties is joined into
        /// one comma list and value is passed beside it, so the two arrays must stay in the same
        /// order and have the same length.
        /// </summary>
        public override void PropertiesUpdate(string contentType, Guid contentId, string[] properties, object[] value)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                dataProvider.Update("contentId='" + contentId + "'", string.Join(",",properties), value);

            }
        }
        /// <summary>
        /// Creates, deletes or updates a content object in the table "cms_" plus its runtime class
        /// name. For a class named Article that is cms_Article. This table must be the same one
        /// SqlHelper.GetTableName gives for the type code, or reads elsewhere in this class will
        /// miss the row.
        /// </summary>
        public override int ContentAccess(Content content, ObjectAction action)
        {
            string table = "cms_" + content.GetType().Name;
            if (action == ObjectAction.Create)
            {
                // The "d" format follows the current culture, so LoadStatisticData must run under
                // the same culture to find the row written here.
                string sDate = DateTime.Today.ToString("d");
                // Upsert of today's statistics row. If the row exists, TotaContents goes up by
                // one. If not, a row is inserted with TotaContents 1, zero online and user totals,
                // and LastRegister set to the username of the cms_users row with the latest
                // creationdate.
                string sql = @" if exists ( select createddate from cms_Statistics where createddate='{0}' )
                               update cms_Statistics set TotaContents=TotaContents+1 where createddate='{0}'
                            else   
                             begin 
                               Declare @un varchar(50)
                               Select @un =(select username from cms_users where creationdate=(select max( creationdate) from cms_users) )                   
                               insert into cms_Statistics(createddate,TotalOnlines,TotalUsers,TotaContents,LastRegister) values ('{0}',0,0,1,@un)
                             end";
                using (MetaSqlHelper helper = new MetaSqlHelper())
                {
                    helper.Execute(string.Format(sql, sDate));
                }
                // The statistics row is written before the content insert, so a failed insert
                // still counts toward today's total.
                return ObjectConverter.ObjectOperate(content, table, Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                using (MetaSqlHelper helper = new MetaSqlHelper())
                {
                    // Deletes by contentid rather than by id, so every row carrying that content
                    // Guid in the table is removed.
                    helper.Execute(string.Format("delete from {0} where contentid='{1}'", table, content.ContentId));

                    // Delete always reports 0 whatever the number of rows removed, while the
                    // create and update branches return ObjectConverter's result.
                    return 0;
                }
            }
            else
            {
                return ObjectConverter.ObjectOperate(content, table, Operate.Update);
            }

        }

        /// <summary>
        /// Reads one content row by Guid and, if asked, raises its view counter by one.
        /// </summary>
        public override Content GetContent(string contentType, Guid contentId, bool updateTotalView)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {

                SqlDataReader reader = dataProvider.GetDataReader("contentId='" + contentId + "'");
                object obj = ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), true);
                // The counter is raised after the object is filled, so the returned Content shows
                // the view count from before this view.
                if (updateTotalView)
                {
                    string sql = "update {0} set totalview=totalview+1 where contentId='{1}'";
                    using (MetaSqlHelper helper = new MetaSqlHelper())
                    {
                        helper.Execute(string.Format(sql, SqlHelper.GetTableName(contentType), contentId));
                    }
                }
                return obj == null ? null : (Content)obj;
            }
        }
        public override Content GetContent(string contentType, int id)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {

                // Looks up by the numeric identity column. The overload above looks up by the
                // content Guid.
                SqlDataReader reader = dataProvider.GetDataReader("Id=" + id);
                object obj = ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), true);
                return obj == null ? null : (Content)obj;

            }
        }


        /// <summary>
        /// Returns every row of the type whose subject equals the text exactly. Single quotes are
        /// doubled before the value is put in quotes.
        /// </summary>
        public override List<Content> GetContents(string contentType, string subject)
        {


            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                // A null subject concatenates as an empty string, which gives subject='' and so
                // matches only rows with an empty subject.
                string where = " subject='" + (subject == null ? null : subject.Replace("'", "''")) + "'"; 
                SqlDataReader reader = dataProvider.GetDataReader(where);
                List<Content> list = new List<Content>();
                while (reader.Read())
                {
                    list.Add(ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), false) as Content);

                }
                reader.Close();
                return list;
            }
        }
        /// <summary>
        /// Pages through approved rows (ApproveState.Allow) whose tags column contains any of the
        /// given tags as a substring.
        /// </summary>
        public override ObjectSet GetContents(string contentType, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                string where = " state = " + (int)ApproveState.Allow;
                string tag = "";
                // Tags are joined with OR. For {"news","sport"} the clause becomes " state = n and
                // (  tags like '%news%'  or  tags like '%sport%'  ) ". An empty array leaves only
                // the state filter.
                foreach (string s in tags)
                {
                    if (tag.Length > 0) tag += " or ";
                    tag += " tags like '%" + (s == null ? null : s.Replace("'", "''")) + "%' ";
                }
                if (tag.Length > 0)
                {
                    // where always holds the state filter at this point, so the " and " is always
                    // added.
                    if (where.Length > 0) where += " and ";
                    where += " ( " + tag + " ) ";
                }
                where += SqlHelper.GetSqlOrder(orderSort);
                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, where, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), false));
                }
                reader.Close();
                return objSet;
            }
        }
        /// <summary>
        /// Like the tag overload, but a specialId of 0 or above widens the match to rows in that
        /// special, through OR.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int specialId, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                string where = " state = " + (int)ApproveState.Allow;
                string tag = "";
                foreach (string s in tags)
                {
                    if (tag.Length > 0) tag += " or ";
                    tag += " tags like '%" + (s == null ? null : s.Replace("'", "''")) + "%' ";
                }
                if (tag.Length > 0)
                {
                    if (where.Length > 0) where += " and ";
                    where += " ( " + tag + " ) ";
                }
                // The clause is rebuilt rather than appended to. With tags {"a"} and specialId 4
                // it becomes state = n and ( tags like '%a%' or specialId=4 ), so a row matches
                // through either the tag or the special, and the state filter still applies to
                // both.
                if (specialId > -1)
                {
                    where = " state = " + (int)ApproveState.Allow + " and ( " + (tag.Length > 0 ? tag + " or " : "") + " specialId=" + specialId + " ) ";
                }
                where += SqlHelper.GetSqlOrder(orderSort);
                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, where, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), false));
                }
                reader.Close();
                return objSet;
            }
        }

        /// <summary>
        /// Filters approved rows by optional user, channel subtree, subject keyword and date range,
        /// joined with " and ", and returns one page.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int userId, int channelId, string keyWord, DateTime startDate, DateTime endDate,int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                List<string> where = new List<string>();
                if (userId > -1)
                {
                    where.Add("userid = " + userId);
                }
               
                if (channelId > -1)
                {
                    where.Add("channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelId, true) + ")");
                }
                where.Add("state=" + (int)ApproveState.Allow);

                // The keyword is a substring match on subject only, with single quotes doubled.
                if (!string.IsNullOrEmpty(keyWord))
                {
                    where.Add("( subject like '%" + keyWord.Replace("'", "''") + "%')");
                }


                // Both dates must be set to apply the filter. If either is DateTime.MinValue, the
                // range is ignored. BETWEEN includes both ends, and dates are written with the
                // current culture's default DateTime format.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    where.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }

                string sWhere = string.Join(" and ", where.ToArray());
                sWhere += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, sWhere, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), false));
                }
                reader.Close();
                return objSet;
            }

        }
        /// <summary>
        /// Filters approved rows by special, several channel subtrees, recommendation ids and date
        /// range, and returns one page.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int specialId, int[] channelids, int[] recommends, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                List<string> where = new List<string>();
                
                where.Add("state=" + (int)ApproveState.Allow);
                if (specialId > -1)
                {
                    where.Add("specialId=" + specialId);
                }
                if (channelids.Length > 0)
                {
                    string sChannels = "";
                    // Negative channel ids are skipped. The lists of the rest are joined into one
                    // IN list, and if every id is negative there is no channel filter.
                    foreach (int id in channelids)
                    {
                        if (id > -1)
                        {
                            if (sChannels.Length > 0) sChannels += ",";
                            sChannels += SqlPortalDataProvider.GetChannelChilds(id, true);
                            
                        }
                    }
                    if (sChannels.Length > 0)
                        where.Add("channelid in (" + sChannels + ")");
                }
                if (recommends.Length > 0)
                {
                    // The single-element array {-1} means any recommendation and adds no filter.
                    if (recommends.Length != 1 || recommends[0] != -1)
                    {
                        // Each recommendation adds its own clause and these are joined with " and
                        // ". So {2,5} returns only rows whose recommends holds both |2| and |5|,
                        // not either one.
                        foreach (int s in recommends)
                        {
                            where.Add("recommends like '%|" + s + "|%'");
                        }
                    }
                }

                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    where.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }

                string sWhere = string.Join(" and ", where.ToArray());
                sWhere += SqlHelper.GetSqlOrder(orderSort);
                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, sWhere, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), false));
                }
                reader.Close();
                return objSet;
            }

        }

        /// <summary>
        /// Pages rows of a content type for any approval state, used where unapproved rows are
        /// needed too.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int channelid, ApproveState state, int pageIndex, int pageSize)
        {
            using (DataProvider dataProvider = new DataProvider(SqlHelper.GetTableName(contentType)))
            {
                List<string> where = new List<string>();
                // ApproveState.None turns off the state filter. With channelid -1 as well, the
                // clause holds only the default ordering and every row is paged.
                if (state != ApproveState.None)
                {
                    where.Add("state=" + (int)state);
                }
                if (channelid > -1)
                {
                    where.Add("channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelid, true) + ")");
                }
                string sWhere = string.Join(" and ", where.ToArray());
                // A new SortOrder gives whatever default ordering SqlHelper.GetSqlOrder produces
                // for it.
                sWhere += SqlHelper.GetSqlOrder(new SortOrder());
                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(pageSize, pageIndex, sWhere, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    objSet.List.Add(ObjectConverter.FillObject(reader, SqlHelper.GetType(contentType), false));
                }
                reader.Close();
                return objSet;
            }
        }

        /// <summary>
        /// Raises the view counter for one content Guid without reading the row. It runs the same
        /// UPDATE that GetContent runs when updateTotalView is true.
        /// </summary>
        public override void UpdateTotalView(string contentType, Guid contentId)
        {
            string tablename = SqlHelper.GetTableName(contentType);
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                msh.Execute(string.Format("update  {0} set totalview=totalview+1 where contentid='{1}'", tablename, contentId));

            }
        }
        /// <summary>
        /// Returns the top count records of a type by hotorder. It asks for page 1 with page size
        /// count, and the total row count it gets back is thrown away.
        /// </summary>
        public override List<Record> GetRecords(RecordType type, int count)
        {
            using (DataProvider dataProvider = new DataProvider("cms_records"))
            {
                List<Record> list = new List<Record>();
                int rowCount = 0;
                SqlDataReader reader = dataProvider.GetDataReader(count, 1, " type= " + (int)type + " order by hotorder desc", out rowCount);

                while (reader.Read())
                {
                    list.Add((Record)ObjectConverter.FillObject(reader, typeof(Record), false));
                }

                reader.Close();
                return list;
            }
        }
        /// <summary>
        /// Bumps the popularity of each keyword for the record type. A known keyword gets hotorder
        /// plus one, and a new one is inserted with hotorder 1.
        /// </summary>
        public override void SetRecord(RecordType type, string[] records)
        {
            foreach (string item in records)
            {
                // The existence check and the write run as one batch per keyword. Duplicates in
                // the array each count: {"x","x"} on an empty table inserts x with 1 and then
                // raises it to 2.
                string sql = " if ( select count (recordid) from cms_records where type={0} and keyword='{1}')> 0\r\n                                  update cms_records set hotorder=hotorder+1 where type={0} and keyword='{1}' else\r\n                                  insert into cms_records ( keyword,type,hotorder) values('{1}',{0},1)";

                using (MetaSqlHelper helper = new MetaSqlHelper())
                {

                    // Each keyword opens a new helper. Its quotes are doubled, and a null keyword
                    // becomes an empty string inside the quotes.
                    helper.Execute(string.Format(sql, (int)type, item == null ? null : item.Replace("'", "''")));

                }
            }
        }

        /// <summary>
        /// Writes one cms_Attributes row per content. The columns come from the custom fields
        /// defined for the attributes' SortId.
        /// </summary>
        public override void AttributAccess(Attributes atts, ObjectAction action)
        {
            Attributes attributes = (Attributes)atts;
               
            // The column list is read again on every call. Columns are named by AttributeField,
            // and the values are read from the Attributes object under the same names.
            List<AttributeItem> list = CustomAttributes.GetFields(attributes.SortId, false);
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                if (action == ObjectAction.Create)
                {
                    string field = "";
                    string@value = "";
                    foreach (AttributeItem item in list)
                    {
                        // Each field adds a leading comma, so the list follows straight after
                        // sortId in the column list and the values. With fields Color and Size the
                        // SQL is insert into cms_Attributes( contentid,sortId ,Color,Size)
                        // values('guid',3 ,'red','L').
                        field += ",";
                        field += item.AttributeField;
                        @value += ",";
                        // Every value is written as a quoted string with quotes doubled, whatever
                        // the column's type, and SQL Server converts it on insert.
                        @value += "'" + EscapeSql(attributes.GetString( item.AttributeField)) + "'";

                    }
                    string sql = " insert into cms_Attributes( contentid,sortId {0}) values('{1}',{2} {3})";
                    sql = string.Format(sql, field,attributes.ContentId,attributes.SortId, @value);
                    msh.Execute(sql);


                }
                else if (action == ObjectAction.Delete)
                {
                    // Delete removes the attribute row by content Guid only. The field definitions
                    // are not used.
                    string sql = " delete from cms_Attributes where contentid='{0}' ";
                    msh.Execute(string.Format(sql, attributes.ContentId ));
                }
                else
                {

                    string kv = "";
                    foreach (AttributeItem item in list)
                    {
                        // Builds "Color='red',Size='L'". The comma goes only between pairs,
                        // because the SET list has no leading column to follow.
                        if (kv.Length > 0) kv += ",";
                        kv += item.AttributeField + "='" + EscapeSql(attributes.GetString( item.AttributeField)) + "'";
                    }

                    string sql = " update cms_Attributes set {0} where contentid='{1}' ";
                    msh.Execute(string.Format(sql, kv, attributes.ContentId));

                }
              

            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. Null stays null
        /// and then concatenates as an empty string, so "'" + EscapeSql(null) + "'" gives ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Routes a custom field definition to create, delete or update in cms_Fields. Delete
        /// passes only AttributeId as the key.
        /// </summary>
        public override void FieldAccess(AttributeItem field, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                ObjectConverter.ObjectOperate(field, "cms_Fields", Operate.Create); ;
            }
            else if (action == ObjectAction.Delete)
            {
                ObjectConverter.ObjectOperate(field.AttributeId, "cms_Fields", Operate.Delete);
            }
            else
            {
                ObjectConverter.ObjectOperate(field, "cms_Fields", Operate.Update); ;
            }
           
        }

        /// <summary>
        /// Returns the attribute row for a content Guid, or null when there is none. Only the first
        /// row is read.
        /// </summary>
        public override Attributes GetAttributes(Guid contentid)
        {
            using (DataProvider dataProvider = new DataProvider("cms_attributes"))
            {
                Attributes atts = null;
                SqlDataReader reader = dataProvider.GetDataReader("contentid='" + contentid + "'");
                if (reader.Read())
                {
                    atts = (Attributes)PopulateAttributesFromIDataReader(reader);
                }
                reader.Close();

                return atts;
            }
        }

        /// <summary>
        /// Returns what MetaSqlHelper.GetFiles yields for the cms_attributes table.
        /// </summary>
        public override string[] GetTableFields()
        {
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                return msh.GetFiles("cms_attributes");

            }
        }

        /// <summary>
        /// Looks up one field definition by its attributeId and returns null when none is found.
        /// </summary>
        public override AttributeItem GetField(int fieldId)
        {
           
            using (DataProvider dataProvider = new DataProvider("cms_fields"))
            {
                SqlDataReader reader = dataProvider.GetDataReader("attributeId=" + fieldId);
                object obj = ObjectConverter.FillObject(reader, typeof(AttributeItem), true);
                return obj == null ? null : (AttributeItem)obj;
            }
        }

        /// <summary>
        /// Returns all field definitions for a sort id in database order. An unknown sort id gives
        /// an empty list.
        /// </summary>
        public override List<AttributeItem> GetFields(int sortId)
        {
            using (DataProvider dataProvider = new DataProvider("cms_fields"))
            {
                List<AttributeItem> list = new List<AttributeItem>();
                SqlDataReader reader = dataProvider.GetDataReader("sortId=" + sortId);
                 
                while (reader.Read())
                {
                    list.Add((AttributeItem)ObjectConverter.FillObject(reader, typeof(AttributeItem), false));
                }
                reader.Close();
                return list;
            }
        }

        /// <summary>
        /// Maps a smiley code to its filename and returns an empty string when no row matches.
        /// Execute's scalar result is null in that case.
        /// </summary>
        public override string GetSmiliesFile(string code)
        {
            string sql = " select filename from cms_smilies where code='" + EscapeSql(code) + "'";
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                object s = msh.Execute(sql);
                return s == null ? "" : s.ToString();
            }
        }

        public override int GetChannelId(Guid contentId)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Fills today's figures from the cms_Statistics row for today's date, and the all-time
        /// totals from sums over every row.
        /// </summary>
        public override Statistic LoadStatisticData()
        {
            Statistic statistic = new Statistic();
            // Must produce the same string as ContentAccess, which writes the row with the same
            // "d" format under the current culture.
            string sDate = DateTime.Today.ToString("d");
            string sql = "select * from cms_Statistics where CreatedDate='{0}'";

            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                SqlDataReader dr = helper.ExecuteReader(string.Format(sql, sDate));

                // With no row for today, TodayOnlines, TodyContents and NewUsername keep their
                // defaults.
                if (dr.Read())
                {

                    statistic.TodayOnlines = Utils.ToInt(dr["TotalOnlines"], 0);
                    statistic.TodyContents = Utils.ToInt(dr["TotaContents"], 0);
                    statistic.NewUsername = (string)dr["LastRegister"];
                }
                dr.Close();

                // The totals are sums across all daily rows. On an empty table the sums are NULL,
                // and Utils.ToInt turns them into 0.
                sql = "select sum(TotalUsers) as TotalUsers,sum(TotalOnlines) as TotalOnlines ,sum(TotaContents) as TotaContents from cms_Statistics";
                dr = helper.ExecuteReader(sql);

                if (dr.Read())
                {
                    object o = dr["TotalOnlines"];

                    statistic.TotalOnlines = Utils.ToInt(o, 0); ;
                    o = dr["TotaContents"];
                    statistic.TotalContents = Utils.ToInt(o, 0);
                    o = dr["TotalUsers"];
                    statistic.TotalUsers = Utils.ToInt(o, 0);
                }
                dr.Close();

                return statistic;

            }
        }

        
        /// <summary>
        /// Looks up one template by id in cms_Template and returns null when none is found.
        /// </summary>
        public override TemplatePage GetTemplatePage(int id)
        {
            using (DataProvider dataProvider = new DataProvider("cms_Template"))
            {
                SqlDataReader reader = dataProvider.GetDataReader("id=" + id);
                object obj = ObjectConverter.FillObject(reader, typeof(TemplatePage), true);
                return obj == null ? null : (TemplatePage)obj;
            }
        }
        /// <summary>
        /// Lists a theme's templates, newest ModifyDate first. A sortId of 0 or above limits them
        /// to sort ids in the list SqlCommonDataProvider.GetEnumParents returns for it.
        /// </summary>
        public override List<TemplatePage> GetTemplatePages(int themeId, int sortId)
        {
            using (DataProvider dataProvider = new DataProvider("cms_Template"))
            {
                List<TemplatePage> list = new List<TemplatePage>();
                string where = "themeId=" + themeId;
                if (sortId > -1) where += " and sortid in (" + SqlCommonDataProvider.GetEnumParents(sortId) + ")";
                SqlDataReader reader = dataProvider.GetDataReader(where, "ModifyDate desc");
                while (reader.Read())
                {
                    list.Add((TemplatePage)ObjectConverter.FillObject(reader, typeof(TemplatePage), false));
                }

                reader.Close();
                return list;
            }
        }

        /// <summary>
        /// Routes a template page to create, delete or update in cms_Template. Delete passes only
        /// page.Id.
        /// </summary>
        public override void TemplateAccess(TemplatePage page, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                ObjectConverter.ObjectOperate(page, "cms_Template", Operate.Create);
                
            }
            else if (action == ObjectAction.Delete)
            {
                ObjectConverter.ObjectOperate(page.Id, "cms_Template", Operate.Delete);
                
            }
            else
            {
                ObjectConverter.ObjectOperate(page, "cms_Template", Operate.Update);
                
            }
        }

        /// <summary>
        /// Rebuilds the search index rows for one content item: one row per extracted Word,
        /// carrying copies of the content's display fields.
        /// </summary>
        public override void InsertIntoSearch(Hashtable words, Content content)
        {
            // The channel is needed only for its ContentType, which is stored on each index row so
            // searches can filter by type.
            Channel channel = ChannelManager.GetChannel(content.ChannelId);
            using (DataProvider dp = new DataProvider("cms_searchindexs"))
            {

                // Old rows for the content are deleted first, so re-indexing replaces the earlier
                // words instead of adding duplicates.
                dp.Delete(" contentid='" + content.ContentId + "'");

                // foreach with int casts each key. Keys that are not boxed ints throw
                // InvalidCastException.
                foreach (int i in words.Keys)
                {


                    Word word = words[i] as Word;
                    // Insert takes the values by position, so their order must match the column
                    // order DataProvider.Insert uses for cms_searchindexs.
                    dp.Insert(
                              word.Name,
                              content.ContentId,
                              content.Subject,
                              content.Description,
                              content.Author,
                              content.Dateline,
                              content.ChannelId,
                              channel.ContentType,
                              content.PageUrl,
                              word.Weight,
                              0
                              );
                }
            }
        }

        /// <summary>
        /// Pages the search index by channel subtree, content type, author, date range and exact
        /// word, joined with " and ". It raises the word's hit counter on each search.
        /// </summary>
        public override ObjectSet Search(SearchQuery query)
        {

            List<string> where= new List<string>();
            if (query.ChannelsToSearch != null && query.ChannelsToSearch.Length > 0)
            {
                string sChannels = "";
                // As in GetContents, negative channel ids are skipped, and if all are negative
                // there is no channel filter.
                foreach (int id in query.ChannelsToSearch)
                {
                    if (id > -1)
                    {
                        if (sChannels.Length > 0) sChannels += ",";
                        sChannels += SqlPortalDataProvider.GetChannelChilds(id, true);

                    }
                }
                if (sChannels.Length > 0)
                    where.Add("channelid in (" + sChannels + ")");
            }

            if (query.ContentsToSearch != null && query.ContentsToSearch.Length > 0)
            {
                where.Add(" type in (" + string.Join(",", query.ContentsToSearch) + ")");
            }
            if (query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
            {
                List<string> names = new List<string>();
                foreach (string name in query.UserNamesToSearch)
                {
                    // Author names are quoted one by one with quotes doubled, giving Author in
                    // ('a','b').
                    names.Add("'" + EscapeSql(name) + "'");
                }
                where.Add(" Author in (" + string.Join(",", names.ToArray()) + ")");
            }
            // The dates go through string.Format and so take the current culture's default
            // DateTime format.
            if (query.HasDate)
            {
                where.Add(string.Format(" ( Dateline >= '{0}' AND Dateline <= '{1}') ", query.StartDate, query.EndDate));
            }
            if (!string.IsNullOrEmpty( query.QueryText))
            {
                where.Add("word='"+EscapeSql(query.QueryText)+"'");
            }
            using (MetaSqlHelper helper = new MetaSqlHelper())
            {
                // Runs on every search before paging, even when QueryText is empty. It raises hits
                // on all index rows for that word, one row per content that contains it.
                helper.Execute( "update cms_searchindexs set hits=hits+1 where word='"+EscapeSql(query.QueryText)+"'");
            }

            string sWhere = string.Join(" and ", where.ToArray());
            // " order by " is always added. With no filters the clause starts with the ordering,
            // which the paged reader takes as no filter.
            sWhere += " order by ";
            switch (query.SortBy)
            {
                // Relevance sorts by index row ID ascending, so rows come back in insertion order.
                // Any value not listed falls to the weight-then-date default.
                case SearchSort.Relevance:
                    sWhere += " ID ASC";
                    break;
                case SearchSort.DateAsc:
                    sWhere += " Dateline ASC";
                    break;
                case SearchSort.DateDesc:
                    sWhere += " Dateline DESC";
                    break;
                default:
                    sWhere += " Weight DESC, Dateline DESC";
                    break;

            }

            using (DataProvider dp = new DataProvider("cms_searchindexs"))
            {
                ObjectSet objSet = new ObjectSet();
                int totalRowCount = 0;
                SqlDataReader reader = dp.GetDataReader(query.PageSize, query.PageIndex, sWhere, out totalRowCount);
                objSet.TotalCount = totalRowCount;
                while (reader.Read())
                {
                    SearchItem searchItem =  (SearchItem)ObjectConverter.FillObject(reader, typeof(SearchItem), false);
                    objSet.List.Add(searchItem);
                }
                reader.Close();
                return objSet;
            }

        }
        /// <summary>
        /// Loads every stop word into a Hashtable keyed by the word's hash code, for fast lookups
        /// while indexing.
        /// </summary>
        public override Hashtable GetSearchIgnoreWords()
        {

            using (DataProvider dataProvider = new DataProvider("cms_SearchIgnoreWords"))
            {

                Hashtable words = new Hashtable();
                SqlDataReader reader = dataProvider.GetDataReader();
                while (reader.Read())
                {
                    string word = reader["Word"].ToString();
                    // Add throws ArgumentException on a duplicate word, or on two words with the
                    // same hash code. Lookups must use string.GetHashCode in the same process to
                    // hit.
                    words.Add(word.GetHashCode(), word);
                }
                reader.Close();
                return words;
            }
        }


        /// <summary>
        /// Routes a shortcut menu to create, delete or update in cms_ShortcutMenu. Delete passes
        /// only menu.Id.
        /// </summary>
        public override void ShortcutMenuCUD(ShortcutMenu menu, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                ObjectConverter.ObjectOperate(menu, "cms_ShortcutMenu", Operate.Create);
                
            }
            else if (action == ObjectAction.Delete)
            {
                ObjectConverter.ObjectOperate(menu.Id, "cms_ShortcutMenu", Operate.Delete);
                
            }
            else
            {
                ObjectConverter.ObjectOperate(menu, "cms_ShortcutMenu", Operate.Update);
               
            }
        }

        /// <summary>
        /// Returns a user's shortcut menus ordered by their sortorder column, and an empty list
        /// when the user has none.
        /// </summary>
        public override List<ShortcutMenu> GetUserMenus(int userId)
        {
            using (DataProvider dataProvider = new DataProvider("cms_ShortcutMenu"))
            {
                List<ShortcutMenu> list = new List<ShortcutMenu>();
                string where = "userid=" + userId;
                SqlDataReader reader = dataProvider.GetDataReader(where, "sortorder");
                while (reader.Read())
                {

                    list.Add((ShortcutMenu)ObjectConverter.FillObject(reader, typeof(ShortcutMenu), false));
                }
                reader.Close();
                return list;
            }
        }


        /// <summary>
        /// Hands the backup to SqlServer with the given path and disposes it afterwards.
        /// </summary>
        public override void Backup(string path)
        {
            using (SqlServer ss = new SqlServer())
            {
                ss.Backup(path);
            }
        }

        /// <summary>
        /// Hands the restore to SqlServer with the given path and disposes it afterwards.
        /// </summary>
        public override void Restore(string path)
        {
            using (SqlServer ss = new SqlServer())
            {
                ss.Restore(path);
            }
        }
    }

}
