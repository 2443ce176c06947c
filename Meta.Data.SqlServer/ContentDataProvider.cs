/*
 * Implements the SQL Server side of the content data layer: it overrides each data operation of
 * Meta.Contents.ContentDataProvider with SQL built as text. Table names come from
 * DataHelper.Tableprefix, or from SqlHelper.GetTableNameByCode for content types. Most read
 * methods follow one path: collect filter fragments into a list, join them with " and ", append an
 * order clause, and pass the result to a table-bound SqlHelper. That helper's paged GetDataReader
 * returns the rows and the total count. ODConvert then maps the rows into typed lists or into an
 * ObjectSet whose TotalCount carries that total. Writes either go through SqlHelper's generic
 * DataInsert/DataUpdate/ObjectAccess or run hand-written batches through
 * SqlDatabaseHelper.Execute. Channel filters are widened to whole subtrees by GetChannelChilds,
 * which walks the cached channel list recursively.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections;


using Meta;
using Meta.Contents;
using Notice = Meta.Web.Notices.Notice;
using SqlColumnInfo = Meta.Data.Field;

namespace Meta.Data
{
    public class ContentDataProvider : Meta.Contents.ContentDataProvider
    {
        /// <summary>
        /// Doubles every single quote so the text can sit inside a quoted SQL literal; for example
        /// O'Brien becomes O''Brien, and a null input is returned as null rather than throwing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs one insert per role id over a single SqlDatabaseHelper; {2} in the template is the
        /// table prefix. An empty array inserts nothing, and no check for an existing group/role
        /// pair is made before inserting.
        /// </summary>
        public override void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            string sql = "insert into {2}RolesInUserGroup (groupid,roleid) values({0},{1})";
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                foreach (int id in roleIds)
                {
                    helper.Execute(string.Format(sql,groupId,id,DataHelper.Tableprefix));
                }
            }
        }

        /// <summary>
        /// Hands the backup entirely to the SqlServer helper and disposes it when the call returns,
        /// so path is whatever that helper expects.
        /// </summary>
        public override void Backup(string path)
        {
            using (SqlServer server = new SqlServer())
            {
                server.Backup(path);
            }
        }

        /// <summary>
        /// Insert writes the id returned by SqlHelper.DataInsert back into cn.ChannelId so callers
        /// can use the new channel at once. Update returns the same object. Delete returns null,
        /// and so does any action not listed.
        /// </summary>
        public override Channel ChannelAltering(Channel cn, ActionType action)
        {
            switch (action)
            {
                case ActionType.Insert:
                    cn.ChannelId=SqlHelper.DataInsert(cn, DataHelper.Tableprefix + "channels");
                    return cn;
                case ActionType.Update:
                    SqlHelper.DataUpdate(cn, DataHelper.Tableprefix + "channels");
                    return cn;
                case ActionType.Delete:
                    //删除频道 及其参数
                    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                    {
                        // The batch runs in this order for a reason: children of the deleted
                        // channel are first moved up to its parent, so none is left pointing at a
                        // removed id. Only then are the channel row and its parameter rows
                        // deleted.
                        string sql = @"update {0}channels set parentid ={1} where parentid={2}
                                       delete from {0}channels where channelid={2}
                                       delete from {0}channelparams where channelid={2}";
                        helper.Execute(string.Format(sql, DataHelper.Tableprefix,cn.ParentId, cn.ChannelId));
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Thin pass-through: the action decides whether SqlHelper.ObjectAccess inserts, updates or
        /// deletes the attachment in the prefixed attachments table, and its integer result is
        /// returned unchanged.
        /// </summary>
        public override int AttAccess(Attachment att, ActionType action)
        {
            return SqlHelper.ObjectAccess(att, DataHelper.Tableprefix + "attachments", action);
        }

        /// <summary>
        /// Builds an "id in (...)" filter from the ids; for example [7,3] becomes " id in (7,3)".
        /// </summary>
        public override List<Attachment> GetAttachments(int[] ids)
        {
            string strWhere = " id in (";
            for (int i = 0; i < ids.Length; i++)
            {
                if (i > 0) strWhere += ",";
                strWhere += ids[i];

            }
            strWhere += ")";
            SqlQuery query = new SqlQuery();
            query.SqlString = strWhere;
            // The attachment table is found by the type code "att" rather than by the prefix, so
            // it follows the content configuration.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode("att")))
            {
                using (SqlDataReader reader = helper.GetDataReader(query, " createdate desc"))
                {
                    List<Attachment> all = new List<Attachment>();
                    ODConvert.FillCollection(reader, typeof(Attachment), all);
                    // Rows arrive newest first, but the result is rebuilt in the order of the ids
                    // argument. For example, ids [7,3] with rows read as [3,7] yield [7,3]. An id
                    // with no row is skipped, and a repeated id adds the same attachment twice.
                    List<Attachment> result = new List<Attachment>();
                    foreach (int id in ids)
                    {
                        foreach (Attachment att in all)
                        {
                            if (att.Id == id)
                            {
                                result.Add(att);
                                break;
                            }
                        }
                    }
                    return result;
                }
            }

        }

        /// <summary>
        /// On insert, the reply counter of the owning content is raised first, then the comment row
        /// is added. The content table is found from comment.ContentType and matched on contentid.
        /// Delete passes only the comment id to ObjectAccess. Every other action is treated as an
        /// update. Only the insert path touches TotalReply.
        /// </summary>
        public override int CommentAltering(Comment comment, ActionType action)
        {
            if (action == ActionType.Insert)
            {
                string sql = " update {0} set TotalReply=TotalReply+1 where contentid='{1}'";
                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    helper.Execute(string.Format(sql, SqlHelper.GetTableNameByCode(comment.ContentType), comment.ContentId));
                }
                return SqlHelper.ObjectAccess(comment, DataHelper.Tableprefix + "comments", ActionType.Insert);
            }
            else if (action == ActionType.Delete)
            {
                return SqlHelper.ObjectAccess(comment.Id, DataHelper.Tableprefix + "comments", ActionType.Delete);
            }
            return SqlHelper.ObjectAccess(comment, DataHelper.Tableprefix + "comments", ActionType.Update);
        }

        /// <summary>
        /// The content table comes from the configured plugin item's ID for the content's type, so
        /// a type missing from ContentConfig fails here before any SQL runs.
        /// </summary>
        public override int ContentAltering(Content content, ActionType action)
        {
            string tablename = SqlHelper.GetTableNameByCode(ContentConfig.GetConfig().Get(content.ContentType).ID);
            if (action == ActionType.Insert)
            {
                //更新统计量
                string today = System.DateTime.Today.ToString("d");
                // When today's statistics row exists, only its content counter is bumped.
                // Otherwise a new row starts with onlines 0, users 0 and contents 1. Its
                // LastRegister is the username of the user with the latest creationdate.
                string sql = @" if exists ( select createddate from {1}Statistics where createddate='{0}' )
                               update {1}Statistics set TotaContents=TotaContents+1 where createddate='{0}'
                            else   
                             begin 
                               Declare @un varchar(50)
                               Select @un =(select top 1 username from {1}users where creationdate=(select max( creationdate) from {1}users) )                   
                               insert into {1}Statistics(createddate,TotalOnlines,TotalUsers,TotaContents,LastRegister) values ('{0}',0,0,1,@un)
                             end";
                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    helper.Execute(string.Format(sql, today, DataHelper.Tableprefix));
                }
                // The statistics update runs before the content insert and in a separate call, so
                // the counter is raised even if the insert that follows does not succeed.
                return SqlHelper.ObjectAccess(content, tablename, ActionType.Insert);


            }
            else if (action == ActionType.Delete)
            {

                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    // One batch removes the content row and every search index row for the same
                    // contentid. The method then returns 0 regardless of how many rows went.
                    helper.Execute(string.Format("delete from {0} where contentid='{1}' delete from {2}searchindexs where contentid='{1}'", tablename, content.ContentId, DataHelper.Tableprefix));
                    return 0;
                }

            }
            return SqlHelper.ObjectAccess(content, tablename, ActionType.Update);
        }

        /// <summary>
        /// Copies the listing fields of the content into a new SpecialIndex tied to specialId with
        /// the given state, and inserts it into specialIndexs. No check is made for an existing
        /// index of the same content.
        /// </summary>
        public override void CreateIndex(Content content, int specialId, int state)
        {

            SpecialIndex index = new SpecialIndex();
            index.Subject = content.Subject;
            index.PageUrl = content.PageUrl;
            index.Description = content.Description;
            index.Dateline = content.Dateline;
            index.ContentId = content.ContentId;
            index.SpecialId = specialId;
            index.State = state;
            index.ContentType = content.ContentType;
            SqlHelper.DataInsert(index, DataHelper.Tableprefix + "specialIndexs");
        }

        /// <summary>
        /// Marks one special index row as state 1; GetSpecialIndexs filters on state, so this
        /// decides which listing the entry shows up in.
        /// </summary>
        public override void AllowIndex(int id)
        {
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                string sql = "update {0}specialIndexs set state=1 where id={1}";
                helper.Execute(string.Format(sql, DataHelper.Tableprefix, id));
            }
        }

        /// <summary>
        /// Finds the content by id across every configured content table through GetContent(Guid),
        /// and returns -1 when no table holds it.
        /// </summary>
        public override int GetChannelId(Guid contentId)
        {
            Content content = GetContent(contentId);
            if (content != null) return content.ChannelId;
            return -1;
        }

        /// <summary>
        /// Reads every channel row ordered by sortorder with no filter.
        /// </summary>
        public override List<Channel> GetChannels()
        {
         
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channels"))
            {
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery(), " sortorder"))
                {
                    List<Channel> list = new List<Channel>();
                    ODConvert.FillCollection(reader, typeof(Channel), list);
                    return list;
                }
            }
        }

        /// <summary>
        /// Maps the action to the generic insert, update or delete helper for the childcontent
        /// table; any other action value does nothing.
        /// </summary>
        public override void ChildContentAccess(ChildContent cnct, ActionType action)
        {
            switch (action)
            {
                case ActionType.Insert:
                    SqlHelper.DataInsert(cnct, DataHelper.Tableprefix + "childcontent");
                    break;
                case ActionType.Update:
                    SqlHelper.DataUpdate(cnct, DataHelper.Tableprefix + "childcontent");
                    break;
                case ActionType.Delete:
                    SqlHelper.DataDelete(cnct, DataHelper.Tableprefix + "childcontent");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns all child-content definitions of one channel in id order; an unknown channel
        /// gives an empty list.
        /// </summary>
        public override List<ChildContent> GetChildContents(int channelId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childcontent"))
            {
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery("channelId=" + channelId), "id"))
                {
                    List<ChildContent> list = new List<ChildContent>();
                    ODConvert.FillCollection(reader, typeof(ChildContent), list);
                    return list;
                }
            }
        }

        /// <summary>
        /// With child true the row is matched on parentid, so this returns the record whose parent
        /// is id; with child false it is matched on its own id. The as cast yields null when
        /// nothing is mapped.
        /// </summary>
        public override ChildContent GetChildContent(int id, bool child)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childcontent"))
            {
                string where = child ? ("parentid=" + id) : ("id=" + id);
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery(where)))
                {
                    return ODConvert.FillObject(reader, typeof(ChildContent), true) as ChildContent;
                }
            }
        }

        /// <summary>
        /// Looks up the child-content record by its channel column rather than by id; the as cast
        /// yields null when no row maps to a ChildContent.
        /// </summary>
        public override ChildContent GetChildContent(int channelId)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childcontent"))
            {
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery("channelid=" + channelId)))
                {
                    return ODConvert.FillObject(reader, typeof(ChildContent), true) as ChildContent;
                }
            }
        }

        /// <summary>
        /// Reads one comment by primary key; null comes back through the as cast when no row
        /// matches.
        /// </summary>
        public override Comment GetComment(int id)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery("id=" + id)))
                {
                    return ODConvert.FillObject(reader, typeof(Comment), true) as Comment;
                }
            }
        }

        /// <summary>
        /// Always restricted to one user; the comment-type list is added only when it is non-null
        /// and non-empty. Results are paged and ordered by id, newest first when desc is set.
        /// </summary>
        public override ObjectSet GetComments(int[] type, int userId, int pageIndex, int pageSize, bool desc)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                ObjectSet set = new ObjectSet();
                string where = "userId=" + userId;
                if (type != null && type.Length > 0)
                {
                    where += " and commenttype in(" + StringHelper.Join(",", type) + ")";
                }
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total, desc ? "id desc" : "id"))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(Comment), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Only top-level comments are read (parentid &lt; 1). Guid.Empty means comments of every
        /// content, otherwise one content's. A state of -1 or lower leaves state unfiltered.
        /// </summary>
        public override ObjectSet GetComments(Guid contentId, int[] type, int state, int pageIndex, int pageSize, bool desc)
        {
           
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                string where = contentId == Guid.Empty ? "parentid < 1 " : "parentid < 1 and contentId='" + contentId + "'";
                if (state > -1)
                {
                    where += " and state=" + state;
                }
                if (type != null && type.Length > 0)
                {
                    where += " and commenttype in(" + StringHelper.Join(",", type) + ")";
                }
                SqlQuery query = new SqlQuery(where);
                int total;
                // A listing across all contents is always newest first. For a single content, desc
                // picks id desc, and otherwise a null order is handed to the helper.
                string orderBy = contentId == Guid.Empty || desc ? "id desc" : null;
                ObjectSet set = new ObjectSet();
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out total, orderBy))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader,typeof(Comment), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Only approved rows (state=1) of one content, one comment type and one group are read.
        /// The so text is passed to the reader unchanged as the ordering.
        /// </summary>
        public override ObjectSet GetComments(Guid contentId, int type, int groupId, int pageIndex, int pageSize, string so)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                List<string> where = new List<string>();
                where.Add("contentId='" + contentId + "'");
                where.Add("commentType=" + type);
                where.Add("groupId=" + groupId);
                where.Add("state=1");
                SqlQuery query = new SqlQuery(string.Join(" and ", where.ToArray()));
                int total;
                ObjectSet set = new ObjectSet();
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex,query,out total,so))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader,typeof(Comment), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Lists the direct replies of one comment, not deeper levels; state -1 or lower returns
        /// replies in every state.
        /// </summary>
        public override List<Comment> GetCommentChilds(int parentId, int state)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                string where = "parentid=" + parentId;
                if (state > -1)
                {
                    where += " and state=" + state;
                }
                SqlQuery query = new SqlQuery(where);
                List<Comment> list = new List<Comment>();
                using (SqlDataReader reader = helper.GetDataReader(query))
                {
                    ODConvert.FillCollection(reader,typeof(Comment), list);
                }
                return list;
            }
        }

        /// <summary>
        /// Tries each configured content type in turn and returns the first table that has a row
        /// with this contentId. The result is mapped to that type's class. Null is returned when no
        /// table matches.
        /// </summary>
        public override Content GetContent(Guid contentId)
        {
            List<PluginItem> pis = ContentConfig.GetConfig().Items;
            foreach (PluginItem pi in pis)
            {
                using (SqlHelper helper = new SqlHelper( SqlHelper.GetTableNameByCode(pi.Code)))
                {
                    SqlDataReader reader = helper.GetDataReader(new SqlQuery("contentId='" + contentId + "'"));
                    object ctt = ODConvert.FillObject(reader, SqlHelper.GetType(pi.Code), true);
                    if (ctt != null)
                    {
                        return ctt as Content;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The view counter is raised only after the row has been read, so the returned object
        /// still holds the count from before this visit.
        /// </summary>
        public override Content GetContent(string contentType, Guid contentId, bool updateTotalView)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                SqlDataReader reader = helper.GetDataReader(new SqlQuery("contentId='" + contentId + "'"));
                object ctt = ODConvert.FillObject(reader, SqlHelper.GetType(contentType), true);
                if (updateTotalView)
                {
                    string sql = "update {0} set totalview=totalview+1 where contentId='{1}'";
                    using (SqlDatabaseHelper sDbHelper = new SqlDatabaseHelper())
                    {
                        sDbHelper.Execute(string.Format(sql, SqlHelper.GetTableNameByCode(contentType), contentId));
                    }
                }
                return ctt==null?null:(Content)ctt;
            }
        }

        /// <summary>
        /// Reads by the numeric Id column of the type's table and maps to the type's class; null
        /// when no row matches.
        /// </summary>
        public override Content GetContent(string contentType, int id)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                using (SqlDataReader reader = helper.GetDataReader("Id="+id))
                {
                    object ctt = ODConvert.FillObject(reader, SqlHelper.GetType(contentType), true);
                    return ctt==null?null:(Content)ctt;
                }
            }
        }

        /// <summary>
        /// The subject is passed as a SqlParameter and must match exactly; several rows with the
        /// same subject all come back.
        /// </summary>
        public override List<Content> GetContents(string contentType, string subject)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                SqlQuery query = new SqlQuery(" subject=@subject");
                query.SqlParams.Add(new SqlParameter("@subject", subject));
                using (SqlDataReader reader = helper.GetDataReader(query))
                {
                    List<Content> contentList = new List<Content>();
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), contentList);
                    return contentList;
                }
            }
        }

        /// <summary>
        /// Only approved contents are listed. Each channel id above -1 expands to its subtree, and
        /// ids of -1 or lower are skipped. If nothing remains, the filter falls back to channelid
        /// below 5000. For example, [3] with children 8 (child 12) and 9 becomes "channelid in
        /// (8,12,9,3)".
        /// </summary>
        public override ObjectSet GetContents(string contentType, int[] channelids, string[] tags,int pageIndex,int pageSize,SortOrder orderSort)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                string where = " state = " + (int)ApproveState.Approved;
                if (channelids.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelids)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        where += " and channelid in (" + str + ")";
                    }
                    else
                    {
                        where += " and channelid < 5000 ";
                    }
                }
                else
                {
                    where += " and channelid < 5000 ";
                }

                // Tags are ORed as substring matches and the group is ANDed with the rest. For
                // example, tags ["a","b"] give "( tags like '%a%' or tags like '%b%' )". The order
                // clause from GetSqlOrder is appended to the same string the helper receives.
                string ptag = "";
                foreach (string tag in tags)
                {
                    if (ptag.Length > 0)
                    {
                        ptag += " or ";
                    }
                    ptag += " tags like '%"+EscapeSql(tag)+"%' ";
                }
                if (ptag.Length > 0)
                {
                    if (where.Length > 0)
                    {
                        where += " and ";
                    }
                    where += " ( " + ptag + " ) ";
                }
                where += SqlHelper.GetSqlOrder(orderSort);
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where),out total ))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader,SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// The admin filter is applied only for adminId above -1, and the channelid below 5000
        /// limit is always present. The keyword is passed through Query.CleanSqlString and then
        /// turned into a condition on subject and tags by SqlHelper.WordToSql.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int adminId, ApproveState state, string keyWord, int pageIndex, int pageSize, SortOrder sortOrder)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> filter = new List<string>();
                if (adminId > -1)
                {
                    filter.Add("adminId = " + adminId);
                }
                filter.Add("channelid < 5000 ");
                if (state != ApproveState.All)
                {
                    filter.Add("state=" + (int)state);
                }
                if (!string.IsNullOrEmpty(keyWord))
                {
                    keyWord = Query.CleanSqlString(keyWord);
                    filter.Add(SqlHelper.WordToSql(keyWord,
                       "subject", "tags"));
                }
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(sortOrder);
                SqlQuery query = new SqlQuery(where);
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// A user id above -1 replaces the default channelid below 5000 limit with a userid filter.
        /// A channel list whose entries are all -1 or lower adds no channel filter at all.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int userId, int[] channelids, ApproveState state,
            string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize,SortOrder sortOrder)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> filter = new List<string>();
                if (userId > -1)
                {
                    filter.Add("userid = " + userId);
                }
                else
                {
                    filter.Add("channelid < 5000 ");
                }
                if (channelids.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelids)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        filter.Add("channelid in (" + str + ")");
                    }
                }
                if (state != ApproveState.All)
                {
                    filter.Add("state=" + (int)state);
                }
                if (!string.IsNullOrEmpty(keyWord))
                {
                    keyWord = Query.CleanSqlString(keyWord);
                    filter.Add(SqlHelper.WordToSql(keyWord,"subject", "tags"));
                }
                // The date range is applied only when both ends are set, and is written with
                // DateTime.ToString(), so its text follows the current culture.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    filter.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(sortOrder);
                SqlQuery query = new SqlQuery(where);
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// The type's table may have no parentid column. Fields is scanned case-insensitively for
        /// it, and a request for a specific parent on such a table returns an empty set without
        /// querying.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int userId, Guid parentId, ApproveState state,
         string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                //检测模型不支持附件管理
                bool ok = false;
                foreach (SqlColumnInfo info in helper.Fields)
                {
                    if (info.Name.ToLower() == "parentid")
                    {
                        ok = true;
                        break;
                    }
                }

                //父目录
                List<string> filter = new List<string>();
                if (userId > -1)
                {
                    filter.Add("userid = " + userId);
                }
                if (parentId != Guid.Empty)
                {
                    if (!ok)
                    {
                        return new ObjectSet();
                    }
                    filter.Add("parentid='" + parentId.ToString() + "'");
                }
                if (state != ApproveState.All)
                {
                    filter.Add("state=" + (int)state);
                }
                if (!string.IsNullOrEmpty(keyWord))
                {
                    keyWord = Query.CleanSqlString(keyWord);
                    filter.Add(SqlHelper.WordToSql(keyWord,
                       "subject", "tags"));
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    filter.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }
                // With no filter at all the query is only the order clause, so every row of the
                // table is paged through.
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(sortOrder);
                SqlQuery query = new SqlQuery(where);
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// The filters built here end up inside a subquery over the adminType table. They select
        /// admin rows, and contents are kept when their adminid is one of those rows' ids.
        /// </summary>
        public override ObjectSet GetContentsByAdmin(string contentType, string adminType, int[] channelIds, int sortid,
          DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder orderSort)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                string tablename = SqlHelper.GetTableNameByCode(adminType);
                List<string> filter = new List<string>();
                filter.Add("state=" + (int)ApproveState.Approved);
                if (channelIds.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelIds)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        filter.Add("channelid in (" + str + ")");
                    }
                    else
                    {
                        filter.Add("channelid < 5000 ");
                    }
                }
                else
                {
                    filter.Add("channelid < 5000 ");
                }
                if (sortid > -1)
                {
                    filter.Add("sortid in (" + StringHelper.Join(",", Dictionarys.GetChildIds(sortid)) + ")");
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    filter.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }
                // Example: state 2 and channelid < 5000 become " adminid in (select id from T
                // where state=2 and channelid < 5000 )", where T is the admin table. The order
                // clause comes after this.
                string where = string.Join(" and ", filter.ToArray());
                if (where.Length > 0)
                    where = " where " + where;
                where = " adminid in (select id from " + tablename + where + ")";
                where += SqlHelper.GetSqlOrder(orderSort);

                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;


            }
        }

        /// <summary>
        /// Extension filters need two joins: the extend data rows owned by each content's channel
        /// and id, and the channel rows whose extendid names the data type. Because the joined
        /// tables also carry channelid, channel filters here are qualified with the content table
        /// name.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int userId, int[] channelids, int sortId, string keyWord, DateTime startDate, DateTime endDate, QueryItem[] exts, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            string tablename = SqlHelper.GetTableNameByCode(contentType);
            using (SqlHelper helper = new SqlHelper(tablename))
            {
                if (exts.Length > 0)
                {
                    helper.JoinTable(SqlHelper.GetTableName("Extenddata"), tablename + ".channelid=Ownertype and OwnerId=id");
                    helper.JoinTable(SqlHelper.GetTableName("channels"), SqlHelper.GetTableName("channels") + ".channelid=Ownertype and extendid=datatype");
                }
                List<string> filter = new List<string>();

                if (userId > -1)
                {
                    filter.Add("userid = " + userId);
                }
                if (channelids.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelids)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        filter.Add(tablename + ".channelid in (" + str + ")");
                    }
                    else
                    {
                        filter.Add(tablename + ".channelid < 5000 ");
                    }
                }
                else
                {
                    filter.Add(tablename + ".channelid < 5000 ");
                }
                // Unlike the other overloads, a sort id must be above 0 to apply; the filter
                // covers that dictionary item and the ids returned by Dictionarys.GetChildIds.
                if (sortId > 0)
                {
                    filter.Add("sortid in (" + StringHelper.Join(",", Dictionarys.GetChildIds(sortId)) + ")");
                }
                filter.Add("state=" + (int)ApproveState.Approved);
                if (!string.IsNullOrEmpty(keyWord))
                {
                    keyWord = Query.CleanSqlString(keyWord);
                    filter.Add(SqlHelper.WordToSql(keyWord, "subject", "tags"));
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    filter.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }
                // A compare operator containing > or < makes a numeric test: the field is cast to
                // float and the value parsed with TypeParse.ToFloat, falling back to 0. Any other
                // item is inserted as its own ToString text.
                for (int i = 0; i < exts.Length; i++)
                {
                    QueryItem item = exts[i];
                    if (item.Compare.IndexOf(">") > -1 || item.Compare.IndexOf("<") > -1)
                    {
                        filter.Add("CAST(" + item.Field + " AS float)" + item.Compare + TypeParse.ToFloat(item.Value, 0f));
                    }
                    else
                    {
                        filter.Add(item.ToString());
                    }
                }
                // The order clause is rewritten to the qualified table.sortorder so the joined
                // tables do not make the column ambiguous.
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(sortOrder).Replace("sortorder", tablename + ".sortorder");
                SqlQuery query = new SqlQuery(where);
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Reads the row of the given type's table for one content id and maps it to that type's
        /// class; null when no row matches.
        /// </summary>
        public override object GetExtendContent(string typeCode, Guid contentId)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(typeCode)))
            {
                SqlDataReader reader = helper.GetDataReader(new SqlQuery("contentId='" + contentId + "'"));
                object model = ODConvert.FillObject(reader, SqlHelper.GetType(typeCode), true);
               return model==null?null: model;
            }
        }
        /// <summary>
        /// A non-empty mysql fragment turns on the same extend data and channel joins and is ANDed
        /// to the filters as written. Callers must pass text that is valid SQL for the joined
        /// tables.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int userid, int adminId, int[] channelids, int[] recommends, int sortid, DateTime startDate, DateTime endDate, string mysql, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            string model = SqlHelper.GetTableNameByCode(contentType);
            string extend = SqlHelper.GetTableName("Extenddata");
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                if (!string.IsNullOrEmpty(mysql))
                {
                    helper.JoinTable(extend, model + ".channelid=" + extend + ".Ownertype and " + extend + ".OwnerId=id");
                    helper.JoinTable(SqlHelper.GetTableName("channels"), SqlHelper.GetTableName("channels") + ".channelid=" + extend + ".Ownertype and extendid=" + extend+".datatype");
                    
                }
                List<string> filter = new List<string>();
                filter.Add("state=" + (int)ApproveState.Approved);
                if(userid>-1)
                    filter.Add("userid=" + userid);
                if (adminId > -1)
                {
                    filter.Add("adminId=" + adminId);
                }
                
                if (sortid > -1)
                {
                    filter.Add("sortid in (" + StringHelper.Join(",", Dictionarys.GetChildIds(sortid)) + ")");
                }
                if (channelids != null && channelids.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelids)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        filter.Add(model + ".channelid in (" + str + ")");
                    }
                    else
                    {
                        filter.Add(model + ".channelid < 5000 ");
                    }
                }
                else
                {
                    filter.Add(model + ".channelid < 5000 ");
                }
                // Recommendation ids are stored in a pipe-delimited column. Each requested id adds
                // its own ANDed match, so a content must carry all of them. For example, [2,5]
                // adds '%|2|%' and '%|5|%'. A single -1 means no recommendation filter.
                if (recommends != null && recommends.Length > 0)
                {
                    if (recommends.Length != 1 || recommends[0] != -1)
                    {
                        foreach (int recId in recommends)
                        {
                            filter.Add("recommends like '%|" + recId.ToString() + "|%'");
                        }
                    }
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    filter.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }
                string where = string.Join(" and ", filter.ToArray());
                if (!string.IsNullOrEmpty(mysql))
                {
                    where += " and " + mysql;
                }
                where += SqlHelper.GetSqlOrder(sortOrder).Replace("sortorder", model + ".sortorder");
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Returns an empty set at once when the type's table has no parentid column, even if
        /// parentId is Guid.Empty. Unlike the overload above, the order clause is not
        /// table-qualified.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int userid, Guid parentId, int[] recommends, int sortid, DateTime startDate, DateTime endDate, string mysql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                //检测模型不支持附件管理
                bool ok = false;
                foreach (SqlColumnInfo info in helper.Fields)
                {
                    if (info.Name.ToLower() == "parentid")
                    {
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                {
                    return new ObjectSet();
                }
                List<string> filter = new List<string>();
                filter.Add("state=" + (int)ApproveState.Approved);
                if (userid > -1)
                    filter.Add("userid=" + userid);

                if (sortid > -1)
                {
                    filter.Add("sortid in (" + StringHelper.Join(",", Dictionarys.GetChildIds(sortid)) + ")");
                }
                if (parentId != Guid.Empty)
                {
                    filter.Add("parentid='" + parentId.ToString() + "'");
                }
                if (recommends.Length > 0)
                {
                    if (recommends.Length != 1 || recommends[0] != -1)
                    {
                        foreach (int recId in recommends)
                        {
                            filter.Add("recommends like '%|" + recId.ToString() + "|%'");
                        }
                    }
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    filter.Add("dateline between '" + startDate.ToString() + "' and '" + endDate.ToString() + "'");
                }
                string where = string.Join(" and ", filter.ToArray());
                if (!string.IsNullOrEmpty(mysql))
                {
                    where += " and " + mysql;
                }
                where += SqlHelper.GetSqlOrder(orderSort);
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }



        /// <summary>
        /// A single channel id above -1 expands to its subtree. Otherwise the channelid below 5000
        /// limit applies. The default SortOrder supplies the ordering.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int channelid, ApproveState state, int pageIndex, int pageSize)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> filter = new List<string>();
                if (state != ApproveState.All)
                {
                    filter.Add("state=" + (int)state);
                }
                if (channelid > -1)
                {
                    filter.Add("channelid in (" + GetChannelChilds(channelid, true) + ")");
                }
                else
                {
                    filter.Add("channelid < 5000 ");
                }
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(new SortOrder());
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Requires a parentid column. With state All and parentId Empty, every row of the table is
        /// paged in default order.
        /// </summary>
        public override ObjectSet GetContents(string contentType, Guid parentId, ApproveState state, int pageIndex, int pageSize)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                //检测模型不支持附件管理
                bool ok = false;
                foreach (SqlColumnInfo info in helper.Fields)
                {
                    if (info.Name.ToLower() == "parentid")
                    {
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                {
                    return new ObjectSet();
                }

                //父目录
                List<string> filter = new List<string>();
                if (state != ApproveState.All)
                {
                    filter.Add("state=" + (int)state);
                }
                if (parentId != Guid.Empty)
                {
                    filter.Add("parentid='" + parentId.ToString() + "'");
                }
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(new SortOrder());
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }
        /// <summary>
        /// Lists approved contents attached to content: rows whose ownerId is the content itself
        /// and, when its channel has child content, rows owned by descendants at each child level.
        /// </summary>
        public override ObjectSet GetAttachContents(string contentType, Content content, int userid, int pageIndex, int pageSize, SortOrder orderSort)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                //父目录
                List<string> filter = new List<string>();
                filter.Add("state=" + (int)ApproveState.Approved);
                if (userid > -1)
                    filter.Add("userid=" + userid);
                string ownwer = "";
                if (content.Channel.HasChildContent)
                {
                    ChildContent child = null;
                    if (content.ChildId > 0)
                    {
                        child = Channels.GetChildContent(content.ChildId, true);
                    }
                    else
                    {
                        child = content.Channel.GetChildContent();
                    }
                    if (child != null)
                    {

                        // The chain is walked through HasChild/GetChild with each level inserted
                        // at the front, so parents[0] is the deepest level and the original child
                        // is last.
                        List<ChildContent> parents = new List<ChildContent>();
                        parents.Add(child);
                        while (child.HasChild)
                        {
                            child = child.GetChild;
                            parents.Insert(0, child);
                        }
                        // For each start index i, the levels from i to the end are nested into
                        // subqueries. With parents [B, A], i=0 gives "select contentid from TB
                        // where parentid in( select contentid from TA where parentid in('id'))"
                        // and i=1 gives "select contentid from TA where parentid in('id')".
                        for (int i = 0; i < parents.Count; i++)
                        {
                            string f = "";
                            string p = "";
                            for (int j = i; j < parents.Count; j++)
                            {
                                child = parents[j];
                                p = p + " select contentid from " + SqlHelper.GetTableNameByCode(child.ContentType) + " where parentid in(";
                                f += ")";
                            }
                            p = p + "'" + content.ContentId + "'" + f;
                            ownwer = ownwer + " or ownerId in (" + p + ")";

                        }
                        // The result is "( ownerId='id' or ownerId in (...) or ownerId in (...))".
                        // When the channel has no child content, or none is found, the plain
                        // ownerId match is added instead.
                        ownwer = "( ownerId='" + content.ContentId + "'" + ownwer + ")";
                        filter.Add(ownwer);
                    }
                }
                if (ownwer.Length == 0)
                {
                    filter.Add("ownerId='" + content.ContentId + "'");
                }
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(new SortOrder());
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// The Relate table links contentid to relateId. Type 0 lists what this content points to,
        /// 1 lists contents that point to it, and 2 lists either direction. Any other value adds no
        /// relation filter.
        /// </summary>
        public override ObjectSet GetContents(string contentType, Guid contentId, int[] channelids,int relateType, int pageIndex, int pageSize)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> filter = new List<string>();
                filter.Add("state=" + (int)ApproveState.Approved);
                if (channelids.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelids)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        filter.Add("channelid in (" + str + ")");
                    }
                }
                if (relateType == 0)
                {
                    filter.Add("contentid in (select relateId from "+DataHelper.Tableprefix+"Relate where contentid='"+contentId+"')");
                }
                else if (relateType == 1)
                {
                    filter.Add("contentid in (select contentid from " + DataHelper.Tableprefix + "Relate where relateId='" + contentId + "')");
                }
                else if (relateType==2)
                {
                    filter.Add("(contentid in (select contentid from " + DataHelper.Tableprefix + "Relate where relateId='" + contentId + "') or contentid in (select relateId from " + DataHelper.Tableprefix + "Relate where contentid='" + contentId + "'))");
                }
                string where = string.Join(" and ", filter.ToArray());
                where += SqlHelper.GetSqlOrder(new SortOrder());
                ObjectSet set = new ObjectSet();

                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                }
                return set;

            }
        }

        /// <summary>
        /// Relations are taken from every content in a channel's subtree rather than from one
        /// content. ownerSql selects those content ids from the table of the channel's content
        /// type.
        /// </summary>
        public override ObjectSet GetContents(string contentType, int ownercId,int[] channelids, int relateType, int pageIndex, int pageSize)
        {

            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> filter = new List<string>();
                filter.Add("state=" + (int)ApproveState.Approved);
                if (channelids.Length > 0)
                {
                    string str = "";
                    foreach (int channelid in channelids)
                    {
                        if (channelid > -1)
                        {
                            if (str.Length > 0)
                            {
                                str += ",";
                            }
                            str += GetChannelChilds(channelid, true);
                        }
                    }
                    if (str.Length > 0)
                    {
                        filter.Add("channelid in (" + str + ")");
                    }
                }

                //如果ownerId指向频道
                Channel chan = Channels.GetChannel(ownercId);
                {
                    string ownerSql = "select contentid from " + SqlHelper.GetTableNameByCode(chan.ContentType) + " where channelid in (" + GetChannelChilds(ownercId, true) + ")";

                    // The relate types mean the same as in the single-content overload, with the
                    // owner subquery in place of one id; any other value adds no relation filter.
                    if (relateType == 0)
                    {
                        filter.Add("contentid in (select relateId from " + DataHelper.Tableprefix + "Relate where contentid in (" 
                            + ownerSql + "))");
                    }
                    else if (relateType == 1)
                    {
                        filter.Add("contentid in (select contentid from " + DataHelper.Tableprefix + "Relate where relateId in ("
                           + ownerSql + "))");
                    }
                    else if (relateType == 2)
                    {
                        filter.Add("(contentid in (select contentid from " + DataHelper.Tableprefix + "Relate where relateId in ("
                            + ownerSql + ")) or contentid in (select relateId from " + DataHelper.Tableprefix + "Relate where contentid in ("
                            + ownerSql + ")))");
                    }
                    string where = string.Join(" and ", filter.ToArray());
                    where += SqlHelper.GetSqlOrder(new SortOrder());
                    ObjectSet set = new ObjectSet();

                    int total;
                    using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total))
                    {
                        set.TotalCount = total;
                        ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), set.List);
                    }
                    return set;
                }
            }
        }

        /// <summary>
        /// Replaces the relation list of one content: all rows with this contentid are deleted,
        /// then each item is inserted. An empty list just clears them. The items are inserted as
        /// given, whatever contentid they carry.
        /// </summary>
        public override void SetRelate(Guid contentId, List<Relate> rels)
        {
            string tableName = DataHelper.Tableprefix + "Relate";
            using (SqlHelper helper = new SqlHelper(tableName))
            {
                helper.Delete("contentid='"+contentId+"'");
                foreach (Relate item in rels)
                {
                    SqlHelper.DataInsert(item, tableName);

                }
            }
        }

        /// <summary>
        /// Reads every user group with no filter or ordering.
        /// </summary>
        public override List<UserGroup> GetGroups()
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix+"usergroup"))
            {
                SqlDataReader reader = helper.GetDataReader();
                List<UserGroup> list = new List<UserGroup>();
                ODConvert.FillCollection(reader, typeof(UserGroup), list);
                return list;
            }
        }

        /// <summary>
        /// Reads one channel parameter by paramId; the cast is direct, so the mapped object must be
        /// a ChannelParameter or null.
        /// </summary>
        public override Meta.Contents.ChannelParameter GetParameter(int paramId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channelParams"))
            {
                using (SqlDataReader reader = helper.GetDataReader(string.Format("paramId={0}", paramId)))
                {
                    return (Meta.Contents.ChannelParameter)ODConvert.FillObject(reader, typeof(Meta.Contents.ChannelParameter), true);
                }
            }
        }

        /// <summary>
        /// The channel id is formatted into the text while the code goes in as a SqlParameter.
        /// </summary>
        public override Meta.Contents.ChannelParameter GetParameter(int channelId, string paramCode)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channelParams"))
            {
                SqlQuery query = new SqlQuery( string.Format("channelId={0} and paramCode=@paramCode", channelId));
                query.SqlParams.Add(new SqlParameter("@paramCode",paramCode));
                using (SqlDataReader reader = helper.GetDataReader(query))
                {
                    return (Meta.Contents.ChannelParameter)ODConvert.FillObject(reader, typeof(Meta.Contents.ChannelParameter), true);
                }
            }
        }

        /// <summary>
        /// A channelId of 0 or less leaves the filter empty, so the parameters of every channel are
        /// returned.
        /// </summary>
        public override List<Meta.Contents.ChannelParameter> GetParams(int channelId)
        {
            string query = channelId > 0 ? "channelId=" + channelId : "";
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channelParams"))
            {
                using (SqlDataReader reader = helper.GetDataReader(query))
                {
                    List<Meta.Contents.ChannelParameter> list = new List<Meta.Contents.ChannelParameter>();
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.ChannelParameter), list);
                    return list;
                }
            }
        }

        /// <summary>
        /// The id argument is matched against the userid column, so this returns the score row of
        /// that user.
        /// </summary>
        public override UserScore GetScore(int id)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "userscore"))
            {
                using (SqlDataReader reader = helper.GetDataReader("userid=" + id))
                {
                    object score = ODConvert.FillObject(reader, typeof(UserScore), true);
                    return score==null?null:(UserScore)score;
                }
            }
        }

        /// <summary>
        /// Records of one user, optionally narrowed to one action and to a date range when both
        /// dates are set, newest first and paged.
        /// </summary>
        public override ObjectSet GetScoreRecords(int userId, ScoreAction action, DateTime sdate, DateTime edate, int pageIndex, int pageSize)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "scorerecord"))
            {
                ObjectSet set = new ObjectSet();
                string where = "userid=" + userId;
                if (action != ScoreAction.All)
                {
                    where += " and scoreaction=" + (int)action;
                }
                if (sdate != DateTime.MinValue && edate != DateTime.MinValue)
                {
                    where += " and recorddate between '" + sdate.ToString() + "' and '" + edate.ToString() + "'";
                }
                int total = 0;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out total, "recordDate desc"))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(ScoreRecord), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Each word is keyed by its string hash code. Hashtable.Add throws on a repeated key, so
        /// the table's words must all hash to different values. Lookups must use the same
        /// GetHashCode keys.
        /// </summary>
        public override Hashtable GetSearchIgnoreWords()
        {
           
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "searchIgnoreWords"))
            {
                Hashtable list = new Hashtable();
                using (SqlDataReader reader = helper.GetDataReader())
                {
                    while (reader.Read())
                    {
                        string word = reader["Word"].ToString();
                        list.Add(word.GetHashCode(), word);

                    }
                    reader.Close();
                    return list;
                }
            }
        }

        /// <summary>
        /// Reads every side page with no filter or ordering.
        /// </summary>
        public override List<Sidepage> GetSidepages()
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "sidepages"))
            {
                using (SqlDataReader reader = helper.GetDataReader())
                {
                    List<Sidepage> list = new List<Sidepage>();
                    ODConvert.FillCollection(reader, typeof(Sidepage), list);
                    return list;
                }
            }
        }

        /// <summary>
        /// Reads one special by specialId; the direct cast means the mapped object must be a
        /// Special or null.
        /// </summary>
        public override Meta.Contents.Special GetSpecial(int specialId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specials"))
            {
                using (SqlDataReader reader = helper.GetDataReader("specialId=" + specialId))
                {
                    return (Meta.Contents.Special)ODConvert.FillObject(reader, typeof(Meta.Contents.Special), true);
                }
            }
        }

        /// <summary>
        /// Only top-level specials (parentId=-1) are listed, newest first. A channel of -1 or lower
        /// and DisplayStyle.All drop their filters.
        /// </summary>
        public override ObjectSet GetSpecials(int channelId, DisplayStyle dispaly, int pageIndex, int pageSize)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specials"))
            {
                List<string> filter = new List<string>();
                if (channelId > -1)
                {
                    filter.Add("channelId=" + channelId);
                }
                if (dispaly != DisplayStyle.All)
                {
                    filter.Add("display=" + (int)dispaly);
                }
                filter.Add("parentId=-1");
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(string.Join(" and ", filter.ToArray())), out total, " specialid desc"))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.Special), set.List);
                }
                return set;
            }
        }

        public override ObjectSet GetSpecials(int parentId, int pageIndex, int pageSize)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specials"))
            {
                ObjectSet set = new ObjectSet();
                // A negative parent lists top-level specials newest first, while the children of a
                // given special come in ascending id order.
                string order = parentId < 0 ? " specialid desc" : " specialid";
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery("parentId=" + parentId), out total, order))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.Special), set.List);
                }
                return set;
            }


        }

        /// <summary>
        /// Reads one template page by id; null when no row maps.
        /// </summary>
        public override TemplatePage GetTemplatePage(int id)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "template"))
            {
                using (SqlDataReader reader = helper.GetDataReader("id=" + id))
                {
                    object t = ODConvert.FillObject(reader, typeof(TemplatePage), true);
                    return t == null ? null : (TemplatePage)t;
                }
            }
        }

        /// <summary>
        /// With childs set, every theme id from Dictionarys.GetPathIdString for the theme's
        /// dictionary item is matched; otherwise only the theme itself. Most recently modified
        /// pages come first.
        /// </summary>
        public override List<TemplatePage> GetTemplatePages(int themeId, bool childs)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "template"))
            {
                List<TemplatePage> list = new List<TemplatePage>();
                string sql = "";
                if (childs)
                {
                    EnumItem d = Dictionarys.GetDDItem(themeId);
                    sql = " themeId in (" + Dictionarys.GetPathIdString(d, true, ",") + ")";
                }
                else
                {
                    sql = "themeId=" + themeId;
                }
                using (SqlDataReader reader = helper.GetDataReader(sql, "ModifyDate desc"))
                {
                    ODConvert.FillCollection(reader, typeof(TemplatePage), list);
                }
                return list;
            }
        }

        /// <summary>
        /// A state of -1 or lower counts every row; the scalar from Execute goes through
        /// TypeParse.ToInt.
        /// </summary>
        public override int GetTotal(string contentType, int state)
        {
            string tablename = SqlHelper.GetTableNameByCode(contentType);
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                if (state > -1)
                {
                    return TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + " where state=" + state));
                }
                else
                {
                    return TypeParse.ToInt(helper.Execute("select count(id) from " + tablename));
                }
            }
        }

        /// <summary>
        /// Ordered by sortorder descending; SetUserMenu raises sortorder each time an entry is set
        /// again, so repeated entries move up.
        /// </summary>
        public override List<ShortcutMenu> GetUserMenus(int userId)
        {

            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "ShortcutMenu"))
            {
                List<ShortcutMenu> list = new List<ShortcutMenu>();
                string where = "userid=" + userId;
                using (SqlDataReader reader = helper.GetDataReader(where, "sortorder desc"))
                {
                    ODConvert.FillCollection(reader, typeof(ShortcutMenu), list);
                }
                return list;
            }
        }

        /// <summary>
        /// Rebuilds the search index of one content. Its old rows are deleted, then one row is
        /// inserted per word with that word's weight. The author comes from the content's "author"
        /// member via ObjectAgent, and the content type from its channel. Keys of words must be
        /// ints, because the loop casts each one.
        /// </summary>
        public override void InsertIntoSearch(Hashtable words, Content content)
        {
            Channel chan = Channels.GetChannel(content.ChannelId);
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "searchindexs"))
            {
                helper.Delete("contentid='"+content.ContentId+"'");
                foreach (int key in words.Keys)
                {
                    Word word = words[key] as Word;
                    helper.Insert(word.Name,content.ContentId, content.Subject, content.Description,new ObjectAgent(content)["author"],
                        content.Dateline, content.ChannelId,chan.ContentType,content.PageUrl,
                        word.Weight,0);
                }
            }
        }

        /// <summary>
        /// Keeps index rows in step when a content's page URL changes; the URL is quote-escaped
        /// before it enters the literal.
        /// </summary>
        public override void SetIndexPageUrl(Guid contentId, string pageUrl)
        {
            string sql=string.Format("update {0}searchindexs set pageurl='{1}' where contentid='{2}'",DataHelper.Tableprefix,EscapeSql(pageUrl),contentId);
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                helper.Execute(sql);
            }
        }

        /// <summary>
        /// The index holds one row per word per content, so hits are summed per word. The count
        /// most-hit words are returned, highest first.
        /// </summary>
        public override string[] GetWordsSortByHits(int count)
        {
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                string sql = string.Format("select distinct top {0} word,sum(hits) as hits  from {1}searchindexs  group by word order by hits desc",count
                    ,DataHelper.Tableprefix);
                List<string> list = new List<string>();
                using (SqlDataReader reader = helper.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        list.Add(reader[0].ToString());

                    }
                    reader.Close();
                    return list.ToArray();
                }
                
            }

        }

        /// <summary>
        /// Per-day values come from today's row, keyed by the same short-date string that
        /// ContentAltering writes. The overall totals are sums across every statistics row. Fields
        /// stay at their defaults when the reads find no row.
        /// </summary>
        public override Statistic LoadStatisticData()
        {
            Statistic statistic = new Statistic();
            string date = System.DateTime.Today.ToString("d");
            string sql = @"select * from {1}statistics where CreatedDate='{0}'";
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                using (SqlDataReader reader = helper.ExecuteReader(string.Format(sql, date, DataHelper.Tableprefix)))
                {
                    if (reader.Read())
                    {
                        statistic.TodayOnlines = TypeParse.ToInt(reader["TotalOnlines"], 0);
                        statistic.TodyContents = TypeParse.ToInt(reader["TotaContents"], 0);
                        object lastRegister = reader["LastRegister"];
                        statistic.NewUsername = lastRegister == null ? "" : lastRegister.ToString();
                    }
                    reader.Close();
                }
                sql = "select sum(TotalUsers) as TotalUsers,sum(TotalOnlines) as TotalOnlines ,sum(TotaContents) as TotaContents from {0}statistics";
                using (SqlDataReader reader = helper.ExecuteReader(string.Format(sql, DataHelper.Tableprefix)))
                {
                    if (reader.Read())
                    {
                        object total = reader["TotalOnlines"];
                        statistic.TotalOnlines = TypeParse.ToInt(total, 0);
                        total = reader["TotaContents"];
                        statistic.TotalContents = TypeParse.ToInt(total, 0);
                        total = reader["TotalUsers"];
                        statistic.TotalUsers =TypeParse.ToInt(total, 0);
                    }
                    reader.Close();
                }
                return statistic;
            }
        }

        /// <summary>
        /// For a user and caption that already exist, sortorder rises by one and the URL is
        /// replaced. Otherwise a new entry is inserted with sortorder 0. Name and URL are
        /// quote-escaped first.
        /// </summary>
        public override void SetUserMenu(int uid, string name, string url)
        {
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                string sql = @"if exists(select id from {0} where userid={1} and caption='{2}')
                                 update {0} set sortorder=sortorder+1,url='{3}' where userid={1} and caption='{2}'
                               else
                                  insert into {0}(userid,caption,url,sortorder)values({1},'{2}','{3}',0)";
                helper.Execute(string.Format(sql, DataHelper.Tableprefix + "ShortcutMenu", uid, EscapeSql(name), EscapeSql(url)));
            }
        }

        /// <summary>
        /// The action decides insert, update or delete through ObjectAccess on the channelParams
        /// table; the result is discarded.
        /// </summary>
        public override void ParameterAltering(Meta.Contents.ChannelParameter param, ActionType action)
        {
            SqlHelper.ObjectAccess(param, DataHelper.Tableprefix + "channelParams", action);
        }

        /// <summary>
        /// Updates columns of one content row matched by contentId. The property names go to the
        /// helper as one comma-separated list, with the values array alongside.
        /// </summary>
        public override void PropertiesUpdate(string contentType, Guid contentId, string[] properties, object[] value)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                helper.Update("contentId='" + contentId + "'", string.Join(",", properties), value);
            }
        }

        /// <summary>
        /// Always inserts; score records are only ever added here.
        /// </summary>
        public override void Record(ScoreRecord record)
        {
            SqlHelper.ObjectAccess(record, DataHelper.Tableprefix + "scorerecord", ActionType.Insert);
        }

        /// <summary>
        /// Deletes one special index row by its id through the generic delete helper.
        /// </summary>
        public override void RemoveIndex(int id)
        {
            SqlHelper.DataDelete(id, DataHelper.Tableprefix + "specialIndexs");
        }

        /// <summary>
        /// A null array removes every role of the group, while an empty array removes none.
        /// Otherwise each group/role pair is deleted in turn.
        /// </summary>
        public override void RemoveRolesFromUserGroup(int groupId, int[] roleIds)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "rolesInUserGroup"))
            {

                if (roleIds == null)
                {
                    helper.Delete("groupid=" + groupId);
                }
                else
                {
                    foreach (int id in roleIds)
                    {
                        helper.Delete(groupId, id);
                    }
                }
            }
        }

        /// <summary>
        /// Restoring is handed to the SqlServer helper, which is disposed when the call returns.
        /// </summary>
        public override void Restore(string path)
        {
            using (SqlServer server = new SqlServer())
            {
                server.Restore(path);
            }
        }

        /// <summary>
        /// The roleId column is unboxed straight to int, so it must hold an int value in every row.
        /// </summary>
        public override int[] RolesForUserGroup(int groupId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "RolesInUserGroup"))
            {
                List<int> l = new List<int>();
                using (SqlDataReader reader = helper.GetDataReader("groupId=" + groupId))
                {
                    while (reader.Read())
                    {
                        l.Add((int)reader["roleId"]);
                    }
                    reader.Close();
                }
                return l.ToArray();
            }
        }

        /// <summary>
        /// Passes any score object and action to ObjectAccess on the userscore table and returns
        /// its result.
        /// </summary>
        public override int ScoresAltering(object score, ActionType action)
        {
            return SqlHelper.ObjectAccess(score, DataHelper.Tableprefix + "userscore", action);
        }

        /// <summary>
        /// The query text is cleaned first. Each optional criterion becomes one ANDed condition on
        /// the searchindexs table. With no condition at all an empty set is returned, so a bare
        /// search never pages the whole index.
        /// </summary>
        public override ObjectSet Search(SearchQuery query)
        {
            query.QueryText = SqlQuery.CleanSqlString(query.QueryText);
            List<string> where = new List<string>();
            if (query.ChannelsToSearch != null && query.ChannelsToSearch.Length > 0)
            {
                string str = "";
                foreach (int channelid in query.ChannelsToSearch)
                {
                    if (channelid > -1)
                    {
                        if (str.Length > 0)
                        {
                            str += ",";
                        }
                        str += GetChannelChilds(channelid, true);
                    }
                }
                if (str.Length > 0)
                {
                    where.Add("channelid in (" + str + ")");
                }
            }
            // The content-type ids are matched against the type column. The list is built as
            // ",1,4" and Substring(1) drops the leading comma to give "1,4".
            if (query.ContentsToSearch != null && query.ContentsToSearch.Length > 0)
            {
               
                string str = "";
                foreach (int sid in query.ContentsToSearch)
                {
                    str += "," + sid;
                }
                where.Add(" type in (" +str.Substring(1) + ")");
            }
            if (query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
            {
               
                List<string> names = new List<string>();
                foreach (string name in query.UserNamesToSearch)
                {
                    names.Add("'" + EscapeSql(name) + "'");
                }
                string str = string.Join(",", names.ToArray());
                where.Add(" Author in (" + str + ")");
            }
            if (query.HasDate)
            {
                where.Add(string.Format(" ( Dateline >= '{0}' AND Dateline <= '{1}') ", query.StartDate, query.EndDate));
            }

            string[] words = query.QueryWords;
            {
               
                // Non-empty query words are ORed as exact word matches; for example, words
                // ["a","b"] add "(word='a' or word='b')".
                if (words.Length > 0)
                {
                    List<string> wordItems = new List<string>();
                    foreach (string word in words)
                    {
                        if (!string.IsNullOrEmpty(word))
                        {
                            wordItems.Add("word='"+EscapeSql(word)+"'");
                        }
                    }
                    if (wordItems.Count > 0)
                    {
                        where.Add("(" + string.Join(" or ", wordItems.ToArray()) + ")");
                    }

                }
            }
            if (where.Count == 0) return new ObjectSet();
            string w = string.Join(" and ", where.ToArray());
            w += " order by ";
            // Unknown sort values fall to relevance: highest weight first, then newest date. The
            // order clause is carried in the same string as the filter.
            switch (query.SortBy)
            {
                case SearchSort.ByID:
                    w += " ID ASC";
                    break;
                case SearchSort.ByTimeAsc:
                    w += " Dateline ASC";
                    break;
                case SearchSort.ByTimeDesc:
                    w += " Dateline DESC";

                    break;
                default:
                    w += " Weight DESC, Dateline DESC";

                    break;
            }
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "searchindexs"))
            {
                ObjectSet set = new ObjectSet();
                int total = 0;
                using (SqlDataReader reader = helper.GetDataReader(query.PageSize, query.PageIndex, new SqlQuery(w), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(SearchItem), set.List);
                }

                return set;
            }
        }

        /// <summary>
        /// Every index row for the word is raised, one per content that contains it.
        /// GetWordsSortByHits sums these rows per word.
        /// </summary>
        public override void UpdateHits(string word)
        {
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                helper.Execute("update " + DataHelper.Tableprefix + "searchindexs set hits=hits+1 where word='" + EscapeSql(word) + "'");
            }
        }

        /// <summary>
        /// Style 0 deletes every content of the channel, and style 1 clears their page URLs. Any
        /// other value does nothing. Only the exact channel is touched, not its subtree.
        /// </summary>
        public override void SetContents(string contentType, int channelId, int style)
        {
            string tablename = SqlHelper.GetTableNameByCode(contentType);
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                if (style == 0)
                {
                    helper.Execute("delete from " + tablename + " where channelId=" + channelId);
                }
                else if (style == 1)
                {
                    helper.Execute("update " + tablename + " set pageurl='' where channelId=" + channelId);
                }
            }
        }

        /// <summary>
        /// The result of ObjectAccess is written to PageId for every action, not only for inserts.
        /// </summary>
        public override void SidepageAltering(Sidepage page, ActionType action)
        {
            page.PageId = SqlHelper.ObjectAccess(page, DataHelper.Tableprefix + "sidepages", action);
        }

        public override void SpecialAltering(Meta.Contents.Special sp, ActionType action)
        {
            // Deletion covers one level of child specials. Index rows go first, because their
            // subquery reads child special ids from the specials table. Deleting the specials
            // first would leave those index rows behind.
            if (action == ActionType.Delete)
            {
                //删除该专题相关的索引和子专题
                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    string sql = @"delete from {0}specialIndexs where specialid={1} or specialid in ( select specialid from {0}specials where parentid={1})
                                   delete from {0}specials where specialid={1} or parentid={1}";
                    helper.Execute(string.Format(sql, DataHelper.Tableprefix, sp.SpecialId));
                }
            }
            else
            {
                SqlHelper.ObjectAccess(sp, DataHelper.Tableprefix + "specials", action);
            }
        }

        /// <summary>
        /// The action decides insert, update or delete for the template page through ObjectAccess.
        /// </summary>
        public override void TemplateAccess(TemplatePage page, ActionType action)
        {
            SqlHelper.ObjectAccess(page, DataHelper.Tableprefix + "template", action);
        }

        /// <summary>
        /// An unknown channel returns empty statistics without querying. Counts cover the channel
        /// and its subtree in the table of its content type.
        /// </summary>
        public override ChannelStatistical ToCount(int channelID)
        {
            ChannelStatistical sta = new ChannelStatistical();
            Channel ch = Channels.GetChannel(channelID);
            if (ch == null) return sta;
            string tablename = SqlHelper.GetTableNameByCode(ch.ContentType);
            string where = "";
            if (channelID > -1)
            {
                where = " channelid in (" + GetChannelChilds(channelID, true) + ")";
            }
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                sta.TotalPost = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + " where " + where));
                // The not-set, deny and allow totals count rows with state 1, 3 and 2
                // respectively.
                sta.TotalNotset = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + " where state=1 and  " + where));
                sta.TotalDeny = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + "  where state=3 and  " + where));
                sta.TotalAllow = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + "  where state=2 and  " + where));
                // View, poll and reply totals are column sums over the same rows; a null sum falls
                // back to 0 through TypeParse.ToInt.
                string sql = " select sum(totalview) as tview,sum(totalpoll) as poll,sum(totalReply) as Reply from " + tablename + " where " + where;
                SqlDataReader reader = helper.ExecuteReader(sql);
                if (reader.Read())
                {
                    sta.TotalPoll = TypeParse.ToInt(reader["Poll"], 0);
                    sta.TotalReply = TypeParse.ToInt(reader["Reply"], 0);
                    sta.TotalView = TypeParse.ToInt(reader["tview"], 0);
                }
                reader.Close();

            }
            return sta;
        }

        /// <summary>
        /// Counts one user's contents, optionally within a channel subtree and from a start day
        /// formatted yyyy-MM-dd. States map as in ToCount.
        /// </summary>
        public override UserStatistical ToCountOfUser(int userID, string contentType, int channelId, DateTime start)
        {
            UserStatistical usta = new UserStatistical();
            string tablename = SqlHelper.GetTableNameByCode(contentType);
            string where = " userid=" + userID;
            if (channelId > -1)
            {
                where += " and channelid in (" + GetChannelChilds(channelId, true) + ")";
            }
            if (start != DateTime.MinValue)
            {
                where += " and dateline >='" + start.ToString("yyyy-MM-dd") + "'";
            }
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                usta.TotalPost = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + " where " + where));
                usta.TotalNotset = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + " where state=1 and  " + where));
                usta.TotalDeny = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + "  where state=3 and  " + where));
                usta.TotalAllow = TypeParse.ToInt(helper.Execute("select count(id) from " + tablename + "  where state=2 and  " + where));
                string sql = " select sum(totalview) as tview,sum(totalpoll) as poll,sum(totalReply) as Reply from " + tablename + " where " + where;
                SqlDataReader reader = helper.ExecuteReader(sql);
                if (reader.Read())
                {
                    usta.TotalPoll = TypeParse.ToInt(reader["Poll"], 0);
                    usta.TotalReply = TypeParse.ToInt(reader["Reply"], 0);
                    usta.TotalView = TypeParse.ToInt(reader["tview"], 0);
                }
                reader.Close();
                // One extra count query runs per item of the "recom" dictionary. The result maps
                // each item id as text to the count of rows whose pipe-delimited recommends
                // contain it.
                List<EnumItem> recommends = Dictionarys.GetDDEnums("recom");
                for (int i = 0; i < recommends.Count; i++)
                {
                    EnumItem ii = recommends[i];
                    string value = helper.Execute("select count(id) from " + tablename + " where "+where+" and recommends like '%|"+ii.Id+"|%'").ToString();
                    usta.TotalRecommendation.Add( ii.Id.ToString(),value);
                }
                
            }
            return usta;
        }

        /// <summary>
        /// Raises the view counter of one content row by one in the table of its type.
        /// </summary>
        public override void UpdateTotalView(string contentType, Guid contentId)
        {
            string tablename = SqlHelper.GetTableNameByCode(contentType);
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                helper.Execute(string.Format("update  {0} set totalview=totalview+1 where contentid='{1}'", tablename, contentId));
            }
        }

        public override ObjectSet GetSpecialIndexs(int specialId, int state, int pageIndex, int pageSize)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specialIndexs"))
            {
                // The listing covers the special and its direct children. Only the first page of
                // up to 100 children is read, so any further children are left out. The order
                // clause is placed in the filter text itself.
                ObjectSet child = GetSpecials(specialId, 1, 100);
                List<string> filter = new List<string>();
                foreach (Meta.Contents.Special item in child.List)
                {
                    filter.Add(item.SpecialId.ToString());
                }
                filter.Add(specialId.ToString());
                string where = "specialid in ({0}) and state={1} order by dateline desc";
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(string.Format(where, string.Join(",", filter.ToArray()), state)), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(SpecialIndex), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Pages the childs table by parentid and maps each row to SpecialIndex. The orderSort
        /// argument is not passed to the reader.
        /// </summary>
        public override ObjectSet GetChilds(Guid parentId, int pageIndex, int pageSize, SortOrder orderSort)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childs"))
            {
                ObjectSet set = new ObjectSet();
                int total;
                using (SqlDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery("parentid='" + parentId.ToString() + "'"), out total))
                {
                    set.TotalCount = total;
                    ODConvert.FillCollection(reader, typeof(SpecialIndex), set.List);
                }
                return set;
            }
        }

        /// <summary>
        /// Only notices whose begin and end dates enclose the database server's current time are
        /// returned, newest id first.
        /// </summary>
        public override List<object> GetNotices()
        {
              using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "notice"))
            {
                List<object> objs = new List<object>();
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery("BeginDate<=getdate() and EndDate>=getdate() "), "id desc"))
                {
                    ODConvert.FillCollection(reader, typeof(Notice), objs);
                }
                return objs;
            }
        }

        /// <summary>
        /// A notice outside its active window is not returned even when the id exists; null comes
        /// back instead.
        /// </summary>
        public override Notice GetNotice(int id)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "notice"))
            {
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery("BeginDate<=getdate() and EndDate>=getdate() and Id="+id)))
                {
                    return ODConvert.FillObject(reader, typeof(Notice), true) as Notice;
                }
            }
        }

        /// <summary>
        /// Returns a comma list of every descendant of parent, depth-first, with parent itself
        /// appended last when include is set. For example, 3 with child 8 (child 12) and child 9
        /// gives "8,12,9,3". It reads Channels.GetChannels rather than this class's GetChannels.
        /// </summary>
        public string GetChannelChilds(int parent, bool include)
        {
            List<Channel> cs = Channels.GetChannels();
            List<string> ids = GetChilds(cs, parent);
            if (include)
            {
                ids.Add(parent.ToString());
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// 读取栏目的所有子栏目编号
        /// </summary>
        /// <returns></returns>
        private List<string> GetChilds(List<Channel> list, int parentId)
        {
            // Each match is followed at once by its own descendants, which gives the depth-first
            // order. Parent links must form a tree, since a cycle would make the recursion never
            // end.
            List<string> strs = new List<string>();
            foreach (Channel item in list)
            {
                if (item.ParentId == parentId)
                {
                    strs.Add(item.ChannelId.ToString());
                    strs.AddRange(GetChilds(list, item.ChannelId));
                }
            }
            return strs;
        }

        /// <summary>
        /// Walks up through Channels.GetChannel until a parent id of -1 or lower or a missing
        /// channel. The result lists the channel first when included, then its ancestors nearest
        /// first. For example, 12 under 8 under 3 gives "12,8,3".
        /// </summary>
        public string GetChannelParents(int channelID, bool include)
        {
            List<Channel> cs = GetChannels();
            List<string> ids = new List<string>();
            if (include)
            {
                ids.Add(channelID.ToString());
            }
            Channel c = Channels.GetChannel(channelID);
            while (c != null && c.ParentId > -1)
            {
                c = Channels.GetChannel(c.ParentId);
                if (c != null)
                {
                    ids.Add(c.ChannelId.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Groups approved contents by the column named in sortby. Each group gets summed views and
        /// replies plus a row count, and at most count groups come back, with count raised to at
        /// least 1. sortby is written into the SQL as a column name and copied into each result's
        /// OwnerType.
        /// </summary>
        public override List<Sort> SortBy(string sortby, string contentType, int channelid, int sortid, int count, string[] orders)
        {
            string table = SqlHelper.GetTableNameByCode(contentType);
            if (count < 1) count = 1;
            List<string> filter=new List<string>();
            filter.Add("state=" + (int)ApproveState.Approved);
            if (sortid > 0)
            {
                filter.Add("sortid in(" + StringHelper.Join(",", Dictionarys.GetChildIds(sortid))+")");
            }
            if (channelid > -1)
            {
                //获取子栏目
                filter.Add( "channelid in ("+GetChannelChilds(channelid,true)+")");
            }
            string where = " where " + string.Join(" and ", filter.ToArray());
            // The orders array is joined as raw ORDER BY terms, so each entry must name a column
            // or alias from this select, such as [view] or review.
            string order = orders == null || orders.Length == 0 ? "" : "order by " + string.Join(",", orders);
            string sql = "select distinct top "+count+" {0} as id, sum(totalview) as [view],sum(TotalReply) as review,count(subject) as [count] from {1} {2} GROUP BY {0} {3}";
            List<Sort> list = new List<Sort>();
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                using (SqlDataReader reader = helper.ExecuteReader(string.Format(sql,sortby,table,where,order)))
                {
                    while(reader.Read())
                    {
                        Sort c = ODConvert.FillObject(reader, typeof(Sort), false) as Sort;
                        c.OwnerType = sortby;
                        list.Add(c);
                    }
                    reader.Close();
                }
            }
            return list;
        }

        
        /// <summary>
        /// Reads the state row of one kind for one content; null when none is stored.
        /// </summary>
        public override ContentState GetContentState(Content ct, int stateType)
        {
            ContentState  state = null;
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "contentstate"))
            {
                string sql = "contentid='{0}' and stateType={1}";
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery(string.Format(sql, ct.ContentId, stateType))))
                {
                    state = ODConvert.FillObject(reader, typeof(ContentState), true) as ContentState;
                }
            }
            return state;
        }

        /// <summary>
        /// With no stored state, a new row is inserted with the given hours. With one stored, reset
        /// restarts the window at the current time with the new hours, and otherwise hours are
        /// added. For example, 48 stored plus 24 gives 72.
        /// </summary>
        public override void SetContentState(Content ct, int stateType, int hours, bool reset)
        {
            ContentState state = GetContentState(ct, stateType);
            if (state == null)
            {
                state = new ContentState();
                state.ContentId = ct.ContentId;
                state.ContentType = ct.ContentType;
                state.StateType = stateType;
                state.Subject = ct.Subject;
                state.Hours = hours;

                DataHelper.Access(state, ActionType.Insert);
            }
            else
            {
                if (reset)
                {
                    state.Hours = hours;
                    state.StartTime = DateTime.Now;
                }
                else
                {
                    state.Hours += hours;
                }

                DataHelper.Access(state, ActionType.Update);
            }
        }

        /// <summary>
        /// Deletes every state whose startTime plus its hours lies before the server's current
        /// time. GetDueState reads the same rows, so it must be called first if they are still
        /// needed.
        /// </summary>
        public override void RefreshContentState()
        {
            string sql = "delete from " + DataHelper.Tableprefix + "contentstate where DATEADD(hh,hours,startTime)<getdate()";
            DataHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// Returns the expired states that RefreshContentState would delete, without removing them.
        /// </summary>
        public override List<ContentState> GetDueState()
        {
            List<ContentState> list = new List<ContentState>();
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "contentstate"))
            {
                string sql = "DATEADD(hh,hours,startTime)<getdate()";
                using (SqlDataReader reader = helper.GetDataReader(new SqlQuery(sql)))
                {
                    ODConvert.FillCollection(reader, typeof(ContentState), list);
                }
            }
            return list;
        }


        /// <summary>
        /// A day below 1 selects the whole month, from its first day to the first day of the next.
        /// Otherwise one day is selected, from its start to the next day's start. BETWEEN includes
        /// that end instant. The bounds are formatted with DateTime's default text, and only
        /// contentid is passed as a parameter.
        /// </summary>
        public override List<ContentVisit> GetContentVisits(Guid contentid, int year, int month, int day)
        {
            List<ContentVisit> list = new List<ContentVisit>();
            DateTime start = new DateTime(year,month,day<1?1:day);
            DateTime end = day < 1 ? start.AddMonths(1) : start.AddDays(1);
            string sql = "contentid=@contentid and visitdate between '{0}' and '{1}'";
            sql = string.Format(sql,start,end);
            SqlQuery query = new SqlQuery(sql);
            query.SqlParams.Add(new SqlParameter("@contentid", contentid));
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "ContentVisit"))
            {
                using (SqlDataReader reader = helper.GetDataReader(query))
                {
                    ODConvert.FillCollection(reader, typeof(ContentVisit), list);
                }
            }
            return list;
        }

        /// <summary>
        /// With search set, only existing tags get their hits raised, so a new word is not added.
        /// Otherwise a tag's weight rises or the tag is inserted with weight 1 and hits 0. Null or
        /// empty words are skipped.
        /// </summary>
        public override void UpdateTags(string[] words, bool search)
        {
            if (words == null || words.Length == 0) return;
            string sql = "";
            if (search)
            {
                sql = "update {0}contenttag set hits=hits+1 where word='{1}'";
            }
            else
            {
                sql = @"if exists(select * from {0}contenttag where word='{1}')
                           update {0}contenttag set weight=weight+1 where word='{1}'
                        else
                           insert into {0}contenttag(word,weight,hits) values('{1}',1,0)";
            }
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                foreach (string w in words)
                {
                    if (!string.IsNullOrEmpty(w))
                    {
                        string sq = string.Format(sql,DataHelper.Tableprefix,EscapeSql(w));
                        helper.Execute(sq);
                    }

                }
            }
        }
        /// <summary>
        /// Sort 0 is random order through newid(), 1 is weight then hits, 2 is hits then weight,
        /// and anything else is newest id first. The order clause is the whole query text handed to
        /// the paged reader.
        /// </summary>
        public override ObjectSet GetContentTags(int sortby, int pageIndex, int pageSize)
        {
            ObjectSet set = new ObjectSet();
            int total;
            string sql = "order by ";
            if(sortby==0)
            {
                sql += "newid()";
            }
            else if(sortby==1)
            {
                sql += "weight desc,hits desc ";
            }
            else if(sortby==2)
            {
                sql += "hits desc,weight desc";
            }
            else
            {
                sql += "id desc";
            }
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix +"ContentTag"))
            {
                using (SqlDataReader reader = helper.GetDataReader(pageSize,pageIndex,new SqlQuery(sql),out total))
                {
                    ODConvert.FillCollection(reader, typeof(ContentTag), set.List);
                }
            }
            set.TotalCount = total;
            return set;
        }

       

        
    }
}
