/*
 * Serves as the OLE DB data provider for the content system. It turns requests about user-group
 * roles, channels, contents, attachments, comments, specials, scores, search indexes, statistics,
 * menus, templates and side pages into SQL text. That SQL runs through SqlHelper (bound to one
 * table) or SqlDatabaseHelper (free SQL). Table names are DataHelper.Tableprefix plus a fixed
 * name, or come from SqlHelper.GetTableNameByCode for a content type code. Rows come back as
 * OleDbDataReader and are mapped by ODConvert.FillObject or FillCollection; paged reads return an
 * ObjectSet whose List holds one page and whose TotalCount holds the overall match count. Channel
 * filters widen each channel to itself plus all descendants through GetChannelChilds, and several
 * writes touch a second table first (statistics, reply counts, search indexes, child channels,
 * sub-specials).
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
namespace Meta.Data
{
    /// <summary>
    /// 数据内容数据访问提供程序。
    /// </summary>
    public class ContentDataProvider:Meta.Contents.ContentDataProvider
    {
        #region  用户权限
        /// <summary>
        /// Grants roles by issuing one INSERT per entry in roleIds, each through the same
        /// SqlDatabaseHelper. A role id repeated in the array is inserted once per occurrence, and
        /// a null array makes the foreach throw before anything is written.
        /// </summary>
        public override void AddRolesToUserGroup(int groupId, int[] roleIds)
        {
            // Placeholder order is {0} group id, {1} role id, {2} table prefix; it must match the
            // argument order of the string.Format call below.
            string sql = "insert into {2}RolesInUserGroup (groupid,roleid) values({0},{1})";
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                foreach (int roleid in roleIds)
                {
                    helper.Execute(string.Format(sql, groupId, roleid, DataHelper.Tableprefix));
                }
            }
        }

        public override void RemoveRolesFromUserGroup(int groupId, int[] roleIds)
        {
            // Works through a SqlHelper bound to the role-group link table, so the Delete calls
            // below only need a condition or key values.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "rolesInUserGroup"))
            {
                // A null roleIds is the signal to drop every role of the group, while an empty
                // array falls into the loop and deletes nothing. Callers wanting "clear all" must
                // pass null, not an empty array.
                if (roleIds == null)//清空此组的所有权限
                    helper.Delete("groupid=" + groupId);
                else
                {
                    foreach (int roleid in roleIds)
                    {
                        // Issues one delete per role id through the two-value Delete overload,
                        // with the group id first and the role id second.
                        helper.Delete(groupId, roleid);
                    }
                }

            }
        }

        /// <summary>
        /// Reads every link row for the group and collects its roleId column, returning an empty
        /// array when the group has no roles.
        /// </summary>
        public override int[] RolesForUserGroup(int groupId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "RolesInUserGroup"))
            {
                List<int> values = new List<int>();
                using (OleDbDataReader reader = helper.GetDataReader("groupId=" + groupId))
                {
                    while (reader.Read())
                    {
                        // Unboxing with (int) needs the column to come back as a 32-bit integer.
                        // Any other numeric type from the provider throws InvalidCastException
                        // here.
                        values.Add((int)reader["roleId"]);
                    }
                    reader.Close();
                }
                return values.ToArray();
            }
        }
        #endregion

        #region 备份还原
        /// <summary>备份数据库，当为Sqlserver时表示备份数据库文件，当时Access时，表示复制文件.</summary>
        /// <param name="path"></param>
        public override void Backup(string path)
        {
            // Creates a SqlServer object just for this call and lets the using block dispose it
            // once Backup returns. Restore below follows the same one-shot pattern.
            using (SqlServer svr = new SqlServer())
            {
                svr.Backup(path);
            }
        }

        /// <summary>还原数据库</summary>
        /// <param name="path"></param>
        public override void Restore(string path)
        {
            using (SqlServer svr = new SqlServer())
            {
                svr.Restore(path);
            }
        }

        #endregion

        #region 栏目管理
        /// <summary>操作栏目信息.</summary>
        /// <param name="cn"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public override Meta.Contents.Channel ChannelAltering(Meta.Contents.Channel cn, ActionType action)
        {
            // Only Create and Update return the channel. Delete and any other action return null,
            // so callers must not rely on a non-null result.
            switch (action)
            {
                case ActionType.Create:
                    // DataInsert's return value becomes the new ChannelId, so the caller's object
                    // carries the generated key after Create.
                    cn.ChannelId = SqlHelper.DataInsert(cn, DataHelper.Tableprefix + "channels");
                    return cn;
                case ActionType.Update:
                    SqlHelper.DataUpdate(cn, DataHelper.Tableprefix + "channels");
                    return cn;
                case ActionType.Delete:
                    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                    {
                        // Runs three statements in order: children of the deleted channel are
                        // re-parented to its own parent, then the channel row is removed, then its
                        // parameter rows. For example, deleting channel 7 whose ParentId is 2
                        // moves every channel with parentid 7 under 2 before channel 7 disappears.
                        // Each format call passes ParentId as {1} even where only {0} and {2} are
                        // used.
                        string childSql = "update {0}channels set parentid ={1} where parentid={2}";
                        string c1 = "delete * from {0}channels where channelid={2}";
                        string c2 = "delete * from {0}channelparams where channelid={2}";
                        helper.Execute(string.Format(childSql, DataHelper.Tableprefix, cn.ParentId, cn.ChannelId));
                        helper.Execute(string.Format(c1, DataHelper.Tableprefix, cn.ParentId, cn.ChannelId));
                        helper.Execute(string.Format(c2, DataHelper.Tableprefix, cn.ParentId, cn.ChannelId));
                    }
                    // The deleted channel is not returned; null tells the caller nothing remains
                    // to display.
                    return null;
                default:
                    return null;
            }
        }
        /// <summary>栏目参数操作.</summary>
        /// <param name="param"></param>
        /// <param name="action"></param>
        public override void ParameterAltering(Meta.Contents.ChannelParameter param, ActionType action)
        {
            // Create, update and delete of channel parameters are all delegated to ObjectAccess
            // with the action passed through unchanged.
            SqlHelper.ObjectAccess(param, DataHelper.Tableprefix + "channelParams", action);
        }

        /// <summary>根据ID返回栏目参数.</summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public override Meta.Contents.ChannelParameter GetParameter(int paramId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channelParams"))
            {
                using (OleDbDataReader reader = helper.GetDataReader(string.Format("paramId={0}", paramId)))
                {
                    // Maps the first matching row, if any, to a ChannelParameter; a null from
                    // FillObject stays null through the cast.
                    return (Meta.Contents.ChannelParameter)ODConvert.FillObject(reader, typeof(Meta.Contents.ChannelParameter), true);
                }
            }
        }
        /// <summary>返回栏目扩展信息.</summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public override List<Meta.Contents.ChannelParameter> GetParams(int channelId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channelParams"))
            {
                using (OleDbDataReader reader = helper.GetDataReader("channelId=" + channelId))
                {
                    List<Meta.Contents.ChannelParameter> objects = new List<Meta.Contents.ChannelParameter>();
                    // FillCollection appends one ChannelParameter per row, so a channel with no
                    // parameters yields an empty list rather than null.
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.ChannelParameter), objects);
                    return objects;
                }
            }
        }
        /// <summary>根据栏目和参数编码返回扩展信息.</summary>
        /// <param name="channelId"></param>
        /// <param name="paramCode"></param>
        /// <returns></returns>
        public override Meta.Contents.ChannelParameter GetParameter(int channelId, string paramCode)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channelParams"))
            {
                // The channel id is written into the condition text, while the parameter code is
                // bound through the @paramCode OleDbParameter added next.
                SqlQuery query = new SqlQuery(string.Format("channelId={0} and paramCode=@paramCode", channelId));
                query.SqlParams.Add(new OleDbParameter("@paramCode", paramCode));
                using (OleDbDataReader reader = helper.GetDataReader(query))
                {
                    return (Meta.Contents.ChannelParameter)ODConvert.FillObject(reader, typeof(Meta.Contents.ChannelParameter), true);
                }
            }
        }
        #endregion

        #region 内容信息

        /// <summary>返回内容信息.</summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public override Meta.Contents.Content GetContent(Guid contentId)
        {
            // Without a type to go on, tries every content type in configuration order, querying
            // each type's table for the Guid. The first table that yields a row wins; null comes
            // back only after all tables miss.
            var items = Meta.Contents.ContentConfig.GetConfig().Items;
            foreach (var item in items)
            {
                using (var helper = new SqlHelper(SqlHelper.GetTableNameByCode(item.Code)))
                {
                    // The Guid is wrapped in braces, e.g. contentId={...}, which is the Guid
                    // literal form these conditions use throughout this provider.
                    var reader = helper.GetDataReader(new SqlQuery("contentId={" + contentId + "}"));
                    var result = ODConvert.FillObject(reader, SqlHelper.GetType(item.Code), true);
                    if (result != null)
                        return result as Meta.Contents.Content;
                }
            }
            return null;
        }

        /// <summary>根据内容ID和类型返回内容.</summary>
        /// <param name="contentId"></param>
        /// <param name="updateTotalView">是否更新浏览数</param>
        /// <returns></returns>
        public override Meta.Contents.Content GetContent(string contentType, Guid contentId, bool updateTotalView)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                // The row is read before the view counter is incremented, so the returned object
                // shows the view count from before this visit.
                SqlQuery query = new SqlQuery("contentId={" + contentId + "}");
                OleDbDataReader reader = helper.GetDataReader(query);
                object obj = ODConvert.FillObject(reader, SqlHelper.GetType(contentType), true);
                if (updateTotalView)
                {
                    // Rebuilds the table name from the same content type code so the UPDATE
                    // targets the table the row was read from.
                    string sql = "update " + SqlHelper.GetTableNameByCode(contentType) + " set totalview=totalview+1 where contentId={" + contentId + "}";
                    using (SqlDatabaseHelper sqlHelper = new SqlDatabaseHelper())
                    {
                        sqlHelper.Execute(sql);
                    }
                }
                // FillObject's result is cast to Content only when not null; a missing row gives
                // null whether or not the view count was updated.
                return (obj == null ? null : (Meta.Contents.Content)obj);
            }
        }

        /// <summary>根据内容类型和ID返回内容信息.</summary>
        /// <param name="contentType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Meta.Contents.Content GetContent(string contentType, int id)
        {
            // Looks up by the integer Id column rather than contentId; the concrete type to build
            // comes from SqlHelper.GetType for the content type code.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                using (OleDbDataReader reader = helper.GetDataReader("Id=" + id))
                {
                    object obj = ODConvert.FillObject(reader, SqlHelper.GetType(contentType), true);
                    return obj == null ? null : (Meta.Contents.Content)obj;
                }
            }
        }

        /// <summary>根据标题查询.</summary>
        /// <param name="contentType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public override List<Meta.Contents.Content> GetContents(string contentType, string subject)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                // The subject is matched by equality through the @subject parameter, not with
                // LIKE, so only exact titles are returned.
                SqlQuery query = new SqlQuery(" subject=@subject");
                query.SqlParams.Add(new OleDbParameter("@subject", subject));
                using (OleDbDataReader reader = helper.GetDataReader(query))
                {
                    List<Meta.Contents.Content> items = new List<Meta.Contents.Content>();
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), items);
                    return items;
                }
            }
        }




        /// <summary>
        /// 返回内容列表.
        /// </summary>
        /// <param name="contentType">类别</param>
        /// <param name="channelids">栏目</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort">是否按日期排序.</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int[] channelids, string[] tags, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Lists approved contents of one type, filtered by channels (with descendants) and
            // tags, one page at a time with the total count.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                // The state test is always present, so only approved contents are ever returned by
                // this overload.
                string where = " state = " + (int)ApproveState.Approved;
                // Channel filter: each id above -1 is expanded to itself plus descendants and the
                // pieces are comma-joined. If the array is empty or holds only negative ids, the
                // channelid < 5000 condition is used instead.
                if (channelids.Length > 0)
                {
                    string channels = "";
                    foreach (int cid in channelids)
                    {
                        if (cid > -1)
                        {
                            if (channels.Length > 0)
                                channels += ",";
                            // Example: channelids [3, -1] where channel 3 has children 8 and 9
                            // gives channels "8,9,3"; the -1 entry is skipped without adding a
                            // comma.
                            channels += GetChannelChilds(cid, true);
                        }

                    }
                    if (channels.Length > 0)
                    {
                        where += " and channelid in (" + channels + ")";
                    }
                    else
                        where += " and channelid < 5000 ";
                }
                else
                    where += " and channelid < 5000 ";
                string tagStr = "";
                // Tags are OR-ed together, each as a substring match with quotes doubled by
                // EscapeSql. For example, ["news","sport"] gives ( tags like '%news%' or tags like
                // '%sport%' ); an empty tags array adds no tag condition.
                foreach (string tag in tags)
                {
                    if (tagStr.Length > 0)
                        tagStr += " or ";
                    tagStr += " tags like '%" + EscapeSql(tag) + "%' ";
                }
                if (tagStr.Length > 0)
                {
                    // where always holds the state test at this point, so the and connector is
                    // always added before the tag group.
                    if (where.Length > 0)
                        where += " and ";
                    where += " ( " + tagStr + " ) ";
                }
                where += SqlHelper.GetSqlOrder(orderSort);
                var objects = new ObjectSet();
                int totalCount;
                // Reads one page and receives the full match count through totalCount; both end up
                // in the returned ObjectSet.
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }

        /// <summary>根据用户ID，栏目返回内容信息.</summary>
        /// <param name="contentType"></param>
        /// <param name="channelIds"></param>
        /// <param name="state"></param>
        /// <param name="userId"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int userId, int[] channelids, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            // Same channel expansion as the tag overload, but with optional user, state, keyword
            // and date filters, all AND-ed together.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> wheres = new List<string>();
                // A userId of -1 or lower means any user, so no user condition is added.
                if (userId > -1)
                    wheres.Add("userid = " + userId);
                //加入查询子栏目的代码
                if (channelids.Length > 0)
                {
                    string channels = "";
                    foreach (int cid in channelids)
                    {
                        if (cid > -1)
                        {
                            if (channels.Length > 0)
                                channels += ",";
                            channels += GetChannelChilds(cid, true);
                        }

                    }
                    if (channels.Length > 0)
                    {
                        wheres.Add("channelid in (" + channels + ")");
                    }
                    else
                        wheres.Add("channelid < 5000 ");
                }
                else
                    wheres.Add("channelid < 5000 ");

                // An ApproveState cast to -1 means every state, so only other values add a state
                // condition.
                if ((int)state != -1)
                    wheres.Add("state=" + (int)state);

                if (!string.IsNullOrEmpty(keyWord))
                {
                    // The keyword is passed through Query.CleanSqlString and then matched as a
                    // substring of subject.
                    keyWord = Query.CleanSqlString(keyWord);
                    wheres.Add("( subject like '%" + keyWord + "%')");
                }
                // A date range is applied only when both ends are set. DateTime.MinValue on either
                // side disables it, and the #...# literal uses each date's default ToString text.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    wheres.Add("dateline between #" + startDate.ToString() + "# and #" + endDate.ToString() + "#");
                }

                // Conditions are AND-ed in the order they were added. The list always holds a
                // channel condition here, so it is never empty.
                string condition = string.Join(" and ", wheres.ToArray());
                condition += SqlHelper.GetSqlOrder(sortOrder);
                SqlQuery query = new SqlQuery(condition);
                int totalCount;
                var objects=new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }

        /// <summary>根据用户ID，栏目返回内容信息.</summary>
        /// <param name="contentType"></param>
        /// <param name="channelIds"></param>
        /// <param name="state"></param>
        /// <param name="userId"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int userId, Guid parentId, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            // Variant keyed by a parent Guid instead of channels, for content types whose table
            // has a parentid column.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                bool hasParent = false;
                // Scans the table's field list for a column named parentid, ignoring case. A type
                // without it gets an empty ObjectSet and no query runs.
                foreach (var item in helper.Fields)
                {
                    if (item.Name.ToLower() == "parentid")
                    {
                        hasParent = true;
                        break;
                    }
                }
                if (!hasParent)
                    return new ObjectSet();

                List<string> wheres = new List<string>();
                if (userId > -1)
                    wheres.Add("userid = " + userId);

                // Guid.Empty means no parent filter, so all rows of the type that pass the other
                // conditions are returned.
                if (parentId != Guid.Empty)
                    wheres.Add("parentid={" + parentId.ToString() + "}");

                if ((int)state != -1)
                    wheres.Add("state=" + (int)state);
 
                if (!string.IsNullOrEmpty(keyWord))
                {
                    keyWord = Query.CleanSqlString(keyWord);
                    wheres.Add("( subject like '%" + keyWord + "%')");
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    wheres.Add("dateline between #" + startDate.ToString() + "# and #" + endDate.ToString() + "#");
                }

                // Unlike the channel variant, the list can be empty here (no user, no parent,
                // state -1, no keyword, no dates), leaving only the ordering text as the
                // condition.
                string condition = string.Join(" and ", wheres.ToArray());
                condition += SqlHelper.GetSqlOrder(sortOrder);
                SqlQuery query = new SqlQuery(condition);
                int totalCount;
                var objects = new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }

        /// <summary>根据扩展属性查询.</summary>
        /// <param name="contentType"></param>
        /// <param name="channelIds"></param>
        /// <param name="userId"></param>
        /// <param name="exts"></param>
        /// <param name="keyWord"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortOrder"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int userId, int[] channelids, string keyWord, DateTime startDate, DateTime endDate, QueryItem[] exts, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                // The extend-data table is joined only when extended-property conditions are
                // given, keeping the plain query single-table otherwise.
                if (exts.Length > 0)
                    helper.JoinTable(SqlHelper.GetTableName("Extenddata"), "OwnerId=id and DataType=channelid");
                List<string> wheres = new List<string>();
                if (userId > -1)
                    wheres.Add("userid = " + userId);
                //加入查询子栏目的代码
                if (channelids.Length > 0)
                {
                    string channels = "";
                    foreach (int cid in channelids)
                    {
                        if (cid > -1)
                        {
                            if (channels.Length > 0)
                                channels += ",";
                            channels += GetChannelChilds(cid, true);
                        }

                    }
                    if (channels.Length > 0)
                    {
                        wheres.Add("channelid in (" + channels + ")");
                    }
                    else
                        wheres.Add("channelid < 5000 ");
                }
                else
                    wheres.Add("channelid < 5000 ");

                // Always restricts to approved contents, whatever the other filters are.
                wheres.Add("state=" + (int)ApproveState.Approved);

                if (!string.IsNullOrEmpty(keyWord))
                {
                    keyWord = Query.CleanSqlString(keyWord);
                    wheres.Add("( subject like '%" + keyWord + "%')");
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    wheres.Add("dateline between #" + startDate.ToString() + "# and #" + endDate.ToString() + "#");
                }
                // Each extended condition is AND-ed in turn. Comparisons containing > or < become
                // numeric tests; everything else uses the item's own ToExpression.
                foreach (var info in exts)
                {

                    if (info.Compare.IndexOf(">") > -1 || info.Compare.IndexOf("<") > -1)
                    {
                        // Example: Field price, Compare >=, Value "12.5" gives CDbl(price)>=12.5.
                        // A value that Utils.ToFloat cannot parse falls back to 0, giving
                        // CDbl(price)>=0.
                        wheres.Add("CDbl(" + info.Field + ")" + info.Compare + Utils.ToFloat(info.Value, 0));
                    }
                    else
                        wheres.Add(info.ToExpression());
                }
                string condition = string.Join(" and ", wheres.ToArray());
                condition += SqlHelper.GetSqlOrder(sortOrder);
                SqlQuery query = new SqlQuery(condition);
                var objects = new ObjectSet();
                int totalCount;
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }
        /// <summary>返回扩展类型的完整信息.</summary>
        /// <param name="typeCode"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public override object GetExtendContent(string typeCode, Guid contentId)
        {
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(typeCode)))
            {
                OleDbDataReader reader = helper.GetDataReader(new SqlQuery("contentId={" + contentId + "}"));
                object obj = ODConvert.FillObject(reader, SqlHelper.GetType(typeCode), true);
                return obj == null ? null : obj;
            }
        }

        /// <summary>根据用户，栏目或者推荐标识和推荐排序标识返回</summary>
        /// <param name="userid"></param>
        /// <param name="channelids">栏目数组</param>
        /// <param name="recommends">推荐标识数组,数组中有-1时表示所有的推荐值</param>
        /// <param name="sortid">排序标识，-1表示按时间排序.</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int userid, int[] channelids, int[] recommends,
            int sortid, DateTime startDate, DateTime endDate, string mysql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Table names are resolved once up front because the join conditions and the qualified
            // channelid need them spelled out.
            string contentTable = SqlHelper.GetTableNameByCode(contentType);
            string extendTable = SqlHelper.GetTableName("Extenddata");
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                if (!string.IsNullOrEmpty(mysql))
                {
                    // With mysql given, two joins are added: extend data matched on channel and
                    // owner id, then channels matched on channel and extend id, so the extra SQL
                    // can refer to columns of all three tables.
                    helper.JoinTable(extendTable, contentTable + ".channelid=" + extendTable + ".Ownertype and " + extendTable + ".OwnerId=" + contentTable + ".id");
                    helper.JoinTable(SqlHelper.GetTableName("channels"), SqlHelper.GetTableName("channels") + ".channelid=" + extendTable + ".Ownertype and " + SqlHelper.GetTableName("channels") + ".extendid=" + extendTable + ".datatype");
                }
                List<string> wheres = new List<string>();
                wheres.Add("state=" + (int)ApproveState.Approved);

                if (userid > -1)
                    wheres.Add("userid=" + userid);
                if (sortid > -1)
                    wheres.Add("sortid=" + sortid);

                if (channelids.Length > 0)
                {
                    string channels = "";
                    foreach (int cid in channelids)
                    {
                        if (cid > -1)
                        {
                            if (channels.Length > 0)
                                channels += ",";
                            channels += GetChannelChilds(cid, true);
                        }
                    }
                    if (channels.Length > 0)
                    {
                        // channelid is qualified with the content table name because, once the
                        // channels table is joined, a bare channelid could refer to either table.
                        wheres.Add(contentTable + ".channelid in (" + channels + ")");
                    }
                    else
                        wheres.Add(contentTable + ".channelid < 5000 ");
                }
                else
                    wheres.Add(contentTable + ".channelid < 5000 ");

                // A recommends array of exactly [-1] means any recommendation. Otherwise each
                // value must appear between pipes, and the values are AND-ed: [2,5] requires both
                // '%|2|%' and '%|5|%'. An empty array also adds no condition.
                if (recommends.Length > 0)
                {
                    if (!(recommends.Length == 1 && recommends[0] == -1))
                    {
                        foreach (var rcd in recommends)
                            wheres.Add("recommends like '%|" + rcd + "|%'");
                    }
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    wheres.Add("dateline between #" + startDate.ToString() + "# and #" + endDate.ToString() + "#");
                }
                string condition = string.Join(" and ", wheres.ToArray());
                // mysql is appended as-is after all other conditions and before the ordering, so
                // it must be a bare condition without a leading and.
                if (!string.IsNullOrEmpty(mysql))
                {
                    condition += " and " + mysql;
                }
                condition += SqlHelper.GetSqlOrder(orderSort);

                int totalCount;
                var objects = new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(condition), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }

        /// <summary>根据用户，栏目或者推荐标识和推荐排序标识返回</summary>
        /// <param name="userid"></param>
        /// <param name="parentid">parentid</param>
        /// <param name="recommends">推荐标识数组,数组中有-1时表示所有的推荐值</param>
        /// <param name="sortid">排序标识，-1表示按时间排序.</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int userid, Guid parentId, int[] recommends,
            int sortid, DateTime startDate, DateTime endDate, string mysql, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Parent-Guid version of the recommend listing. It returns an empty ObjectSet for
            // types without a parentid column and never adds joins, so mysql may only refer to the
            // content table.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                bool hasParent = false;
                foreach (var item in helper.Fields)
                {
                    if (item.Name.ToLower() == "parentid")
                    {
                        hasParent = true;
                        break;
                    }
                }
                if (!hasParent)
                    return new ObjectSet();
                List<string> wheres = new List<string>();
                wheres.Add("state=" + (int)ApproveState.Approved);

                if (userid > -1)
                    wheres.Add("userid=" + userid);
                if (sortid > -1)
                    wheres.Add("sortid=" + sortid);

                if (parentId != Guid.Empty)
                    wheres.Add("parentid={" + parentId.ToString() + "}");
                if (recommends.Length > 0)
                {
                    if (!(recommends.Length == 1 && recommends[0] == -1))
                    {
                        foreach (var rcd in recommends)
                            wheres.Add("recommends like '%|" + rcd + "|%'");
                    }
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    wheres.Add("dateline between #" + startDate.ToString() + "# and #" + endDate.ToString() + "#");
                }
                // The approved-state test is always first in the list, so the joined condition is
                // never empty and the mysql suffix always follows a condition.
                string condition = string.Join(" and ", wheres.ToArray());
                if (!string.IsNullOrEmpty(mysql))
                {
                    condition += " and " + mysql;
                }
                condition += SqlHelper.GetSqlOrder(orderSort);

                int totalCount;
                var objects = new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(condition), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }
        /// <summary>返回某栏目下的内容列表，包含所有子栏目.可以分页和按内容状态返回结果.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="state"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, int channelid, ApproveState state, int pageIndex, int pageSize)
        {
            // Single-channel listing: a channelid above -1 is expanded to itself plus descendants,
            // otherwise the channelid < 5000 condition applies.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                List<string> wheres = new List<string>();
                if ((int)state != -1)
                    wheres.Add("state=" + (int)state);
                if (channelid > -1)
                    wheres.Add("channelid in (" + GetChannelChilds(channelid, true) + ")");
                else
                    wheres.Add("channelid < 5000 ");

                string condition = string.Join(" and ", wheres.ToArray());
                // A freshly constructed SortOrder supplies the ordering, so callers of this
                // overload cannot choose the sort.
                condition += SqlHelper.GetSqlOrder(new SortOrder());
                int totalCount;
                var objects=new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(condition), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }

        /// <summary>返回ParentId下的内容列表，可以分页和按内容状态返回结果.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="state"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public override ObjectSet GetContents(string contentType, Guid parentId, ApproveState state, int pageIndex, int pageSize)
        {
            // Lists contents under one parent Guid with optional state filter, returning an empty
            // ObjectSet when the type's table has no parentid column.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                bool hasParent = false;
                foreach (var item in helper.Fields)
                {
                    if (item.Name.ToLower() == "parentid")
                    {
                        hasParent = true;
                        break;
                    }
                }
                if (!hasParent)
                    return new ObjectSet();
                List<string> wheres = new List<string>();
                if ((int)state != -1)
                    wheres.Add("state=" + (int)state);
                if (parentId != Guid.Empty)
                    wheres.Add("parentid={" + parentId.ToString() + "}");
              
                // With state -1 and Guid.Empty the list is empty, and the query is just the
                // default ordering over the whole table.
                string condition = string.Join(" and ", wheres.ToArray());
                condition += SqlHelper.GetSqlOrder(new SortOrder());
                int totalCount;
                var objects = new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(condition), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, SqlHelper.GetType(contentType), objects.List);
                }
                return objects;
            }
        }

        /// <summary>设置栏目下所有内容的URL,当设置为0时，表示删除这些栏目下所有内容的信息，否则将URL设置为空.</summary>
        /// <param name="channelId"></param>
        /// <param name="style">0表示删除内容，1表示设置PageURL为空</param>
        public override void SetContents(string contentType, int channelId, int style)
        {
            // style 0 deletes every content of the channel and style 1 blanks their pageurl. Any
            // other value runs no statement, and only the given channel is affected, not its
            // descendants.
            string tableName = SqlHelper.GetTableNameByCode(contentType);
            using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
            {
                if (style == 0)
                {
                    helper.Execute("delete from " + tableName + " where channelId=" + channelId);
                }
                else if (style == 1)
                {
                    helper.Execute("update " + tableName + " set pageurl='' where channelId=" + channelId);
                }
            }
        }

        /// <summary>更新内容的指定属性.</summary>
        /// <param name="contentType"></param>
        /// <param name="contentId"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        public override void PropertiesUpdate(string contentType, Guid contentId, string[] properties, object[] value)
        {
            // Property names are joined with commas, e.g. ["Subject","State"] becomes
            // "Subject,State", and passed with the value array to SqlHelper.Update for the row
            // matching contentId.
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode(contentType)))
            {
                helper.Update("contentId={" + contentId + "}", string.Join(",", properties), value);
            }
        }

        /// <summary>操作内容属性.</summary>
        /// <param name="cnct"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public override int ContentAltering(Contents.Content content, ActionType action)
        {
            // Resolves the content type's configured plugin ID and takes the table name from it,
            // using the numeric overload of GetTableNameByCode.
            int pluginId=Meta.Contents.ContentConfig.GetConfig().Get(content.ContentType).ID;
            string tableName = SqlHelper.GetTableNameByCode(pluginId);
            switch (action)
            {
                case ActionType.Create:
                    // Today's date in the current culture's short date pattern is the key of the
                    // daily statistics row. Statistics rows are matched by this text, so the
                    // culture must be the same for readers and writers.
                    string today = DateTime.Today.ToString("d");
                    using (SqlDatabaseHelper daHelper = new SqlDatabaseHelper())
                    {
                        // If today's row exists its content count goes up by one. Otherwise a row
                        // is created with one content and zero onlines and users, and the content
                        // itself is stored only after this step.
                        if ((int)daHelper.Execute(string.Format("select count(*) from {1}Statistics where createddate='{0}'", today, DataHelper.Tableprefix)) > 0)
                        {
                            daHelper.Execute(string.Format("update {1}Statistics set TotaContents=TotaContents+1 where createddate='{0}'", today, DataHelper.Tableprefix));
                        }
                        else
                        {
                            // Finds the user with the latest creationdate to record as
                            // LastRegister in the new daily row; the today argument is passed but
                            // this format only uses {1}.
                            string username = daHelper.Execute(string.Format("select top 1 username from {1}users where creationdate=(select max( creationdate) from {1}users)", today, DataHelper.Tableprefix)).ToString();
                            daHelper.Execute(string.Format("insert into {1}Statistics(createddate,TotalOnlines,TotalUsers,TotaContents,LastRegister) values ('{0}',0,0,1,'" + EscapeSql(username) + "')", today, DataHelper.Tableprefix));
                        }
                    }
                    // Create returns whatever ObjectAccess yields for the insert.
                    return SqlHelper.ObjectAccess(content, tableName, ActionType.Create);
                case ActionType.Delete:
                    // Search index rows for the content are deleted before the content row itself;
                    // the method then returns 0.
                    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                    {
                        helper.Execute("delete from " + DataHelper.Tableprefix + "searchindexs where contentid={" + content.ContentId + "}");
                        helper.Execute("delete from " + tableName + " where contentid={" + content.ContentId + "}");
                    }
                    return 0;
                default:
                    // Every action other than Create and Delete, including Update, is stored as an
                    // update.
                    return SqlHelper.ObjectAccess(content, tableName, ActionType.Update);
            }
        }
        /// <summary>内容附件信息操作.</summary>
        /// <param name="att"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public override int AttAccess(Contents.Attachment att, ActionType action)
        {
            // Attachment create, update and delete all go through ObjectAccess on the attachments
            // table.
            return SqlHelper.ObjectAccess(att, DataHelper.Tableprefix + "attachments", action);
        }

        /// <summary>根据IDS返回附件列表.</summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public override List<Contents.Attachment> GetAttachments(int[] ids)
        {
            string condition;
            using (SqlHelper helper = new SqlHelper(SqlHelper.GetTableNameByCode("att")))
            {
                // Builds an IN list from the ids, e.g. [5,9] gives " id in (5,9)". The query's
                // SqlString is set directly instead of through the constructor.
                condition = " id in (";
                for (int i = 0; i < ids.Length; i++)
                {
                    if (i > 0)
                        condition += ",";
                    condition += ids[i].ToString();
                }
                condition += ")";
                SqlQuery query = new SqlQuery
                {
                    SqlString = condition
                };
                // Attachments come back newest first by createdate.
                using (OleDbDataReader reader = helper.GetDataReader(query, " createdate desc"))
                {
                    var items = new List<Contents.Attachment>();
                    ODConvert.FillCollection(reader, typeof(Contents.Attachment), items);
                    return items;
                }
            }
        }

        /// <summary>内容评论信息.</summary>
        /// <param name="comment"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public override int CommentAltering(Contents.Comment comment, ActionType action)
        {
            // Creating a comment first raises TotalReply on the content it belongs to, found
            // through the comment's own ContentType and ContentId, then inserts the comment row.
            if (action == ActionType.Create)
            {
                string sql = " update " + SqlHelper.GetTableNameByCode(comment.ContentType) + " set TotalReply=TotalReply+1 where contentid={" + comment.ContentId + "}";
                using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
                {
                    helper.Execute(sql);
                }
                return SqlHelper.ObjectAccess(comment, DataHelper.Tableprefix + "comments", ActionType.Create);
            }
            // Delete passes only the comment's Id to ObjectAccess, not the object. Every other
            // action updates the stored comment without touching the reply count.
            if (action == ActionType.Delete)
                return SqlHelper.ObjectAccess(comment.Id, DataHelper.Tableprefix + "comments", ActionType.Delete);
            return SqlHelper.ObjectAccess(comment, DataHelper.Tableprefix + "comments", ActionType.Update);
        }
        #endregion

        #region 内容设置

        /// <summary>
        /// Copies the display fields of a content into a new SpecialIndex entry linking it to the
        /// special with the given state, and inserts it.
        /// </summary>
        public override void CreateIndex(Meta.Contents.Content content, int specialId, int state)
        {
            var sp = new Meta.Contents.SpecialIndex();
            sp.Subject = content.Subject;
            sp.PageUrl = content.PageUrl;
            sp.Description = content.Description;
            sp.Dateline = content.Dateline;
            sp.ContentId = content.ContentId;
            sp.SpecialId = specialId;
            sp.State = state;
            sp.ContentType = content.ContentType;
            SqlHelper.DataInsert(sp, DataHelper.Tableprefix + "specialIndexs");
        }

        /// <summary>
        /// Sets state to 1 on one index entry, which is the state value this method treats as
        /// allowed.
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
        /// Deletes one special index row by id through DataDelete.
        /// </summary>
        public override void RemoveIndex(int id)
        {
            SqlHelper.DataDelete(id, DataHelper.Tableprefix + "specialIndexs");
        }

        /// <summary>
        /// Lists index entries of a special and of its direct sub-specials, filtered by state and
        /// newest first.
        /// </summary>
        public override ObjectSet GetSpecialIndexs(int specialId, int state, int pageIndex, int pageSize)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specialIndexs"))
            {
                // Only the first page of 100 direct children is read. Sub-specials beyond that, or
                // deeper descendants, are not included in the id list.
                ObjectSet result = this.GetSpecials(specialId, 1, 100);
                List<string> ids=new List<string>();
                foreach (Contents.Special item in result.List)
                {
                    ids.Add(item.SpecialId.ToString());
                }
                // The special's own id is added last, so the IN list is never empty even when it
                // has no children; e.g. children 12 and 13 of special 4 give "12,13,4".
                ids.Add(specialId.ToString());
                string sql = "specialid in ({0}) and state={1} order by dateline desc";
                var objects=new ObjectSet();
                int totalCount;
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(string.Format(sql, string.Join(",",ids.ToArray()), state)), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.SpecialIndex), objects.List);
                }
                return objects;
            }
        }

        /// <summary>
        /// Finds the content by Guid across all content types and returns its channel; -1 means no
        /// table held it.
        /// </summary>
        public override int GetChannelId(Guid contentId)
        {
            Contents.Content content = GetContent(contentId);
            if (content != null)
                return content.ChannelId;
            return -1;
        }
        #endregion

        #region 通用方法
        /// <summary>返回所有栏目信息列表.</summary>
        /// <returns>The channels.</returns>
        public override List<Meta.Contents.Channel> GetChannels()
        {
            // Returns every channel ordered by sortorder, with an empty SqlQuery meaning no
            // condition.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "channels"))
            {
                using (OleDbDataReader reader = helper.GetDataReader(new SqlQuery(), " sortorder"))
                {
                    List<Meta.Contents.Channel> items = new List<Meta.Contents.Channel>();
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.Channel), items);
                    return items;
                }
            }
        }
        /// <summary>返回内容子表.</summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public override List<Contents.ChildContent> GetChildContents(int channelId)
        {
            // Child content rows for a channel come back ordered by id.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childcontent"))
            {
                using (OleDbDataReader reader = helper.GetDataReader(new SqlQuery("channelId=" + channelId), "id"))
                {
                    List<Meta.Contents.ChildContent> items = new List<Meta.Contents.ChildContent>();
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.ChildContent), items);
                    return items;
                }
            }
        }



        /// <summary>根据 Id.or.channelId返回内容子表信息.</summary>
        /// <param name="id"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public override Contents.ChildContent GetChildContent(int id,bool child)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childcontent"))
            {
                // child true matches parentid, false matches the row's own id; either way only the
                // first matching row is mapped.
                string where = child ? "parentid=" + id : "id=" + id;
                using (OleDbDataReader reader = helper.GetDataReader(new SqlQuery(where)))
                {
                    return ODConvert.FillObject(reader, typeof(Meta.Contents.ChildContent), true) as Meta.Contents.ChildContent;
                }
            }
        }

        /// <summary>
        /// Returns the first child content row of the channel, or null through the as cast when
        /// none maps.
        /// </summary>
        public override Contents.ChildContent GetChildContent(int channelId)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childcontent"))
            {
                using (OleDbDataReader reader = helper.GetDataReader(new SqlQuery("channelid=" + channelId)))
                {
                    return ODConvert.FillObject(reader, typeof(Meta.Contents.ChildContent), true) as Meta.Contents.ChildContent;
                }
            }
        }

        /// <summary>操作内容的子表数据.</summary>
        /// <param name="cnct"></param>
        /// <param name="action"></param>
        public override void ChildContentAccess(Contents.ChildContent cnct, ActionType action)
        {

            // Create, Update and Delete map to DataInsert, DataUpdate and DataDelete on the child
            // content table; any other action does nothing.
            switch (action)
            {
                case ActionType.Create:
                    SqlHelper.DataInsert(cnct, DataHelper.Tableprefix + "childcontent");
                    break;
                case ActionType.Update:
                    SqlHelper.DataUpdate(cnct, DataHelper.Tableprefix + "childcontent");
                    break;
                case ActionType.Delete:
                    SqlHelper.DataDelete(cnct, DataHelper.Tableprefix + "childcontent");
                    break;
            }
        }
        /// <summary>根据评论ID返回评论信息.</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Contents.Comment GetComment(int id)
        {
            // Looks up one comment by id; a missing row gives null through the as cast.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                using (OleDbDataReader reader = helper.GetDataReader(new SqlQuery("id=" + id)))
                {
                    return ODConvert.FillObject(reader, typeof(Meta.Contents.Comment), true) as Meta.Contents.Comment;
                }
            }
        }

        /// <summary>返回某个用户发表的评论信息.</summary>
        /// <param name="userId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public override ObjectSet GetComments(int userId, int pageIndex, int pageSize)
        {
            // Pages through one user's comments and reports the total count; no ordering text is
            // added here.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                int totalCount;
                var objects = new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery("userId=" + userId), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.Comment), objects.List);
                }
                return objects;
            }
        }
        /// <summary>返回某篇内容底下的评论列表.</summary>
        /// <param name="contentId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public override ObjectSet GetComments(Guid contentId, int pageIndex, int pageSize)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "comments"))
            {
                // Guid.Empty lists all comments, where the query holds only " order by id desc"
                // (newest id first). A real Guid filters by content with no explicit ordering.
                string sql = contentId == Guid.Empty ? " order by id desc" : "contentId={" + contentId + "}";
                SqlQuery query = new SqlQuery(sql);
                int totalCount;
                var objects = new ObjectSet();
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, query, out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.Comment), objects.List);
                }
                return objects;
            }
        }

        /// <summary>返回某个父级下的子项列表.</summary>
        /// <param name="parentId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderSort"></param>
        /// <returns></returns>
        public override ObjectSet GetChilds(Guid parentId, int pageIndex, int pageSize, SortOrder orderSort)
        {
            // Pages through rows of the childs table whose parentid matches, mapping each row to
            // SpecialIndex; orderSort is not used in the query.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "childs"))
            {
                var objects = new ObjectSet();
                int totalCount;
                using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery("parentid={" + parentId.ToString() + "}"), out totalCount))
                {
                    objects.TotalCount = totalCount;
                    ODConvert.FillCollection(reader, typeof(Meta.Contents.SpecialIndex), objects.List);
                }
                return objects;
            }
        }

        /// <summary>返回当前有效期内的公告.</summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public override List<object> GetNotices(int gid)
        {
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "notice"))
            {
                List<object> items = new List<object>();
                // Returns notices whose period includes today, both ends inclusive; DateTime.Today
                // is written with its default text inside # delimiters.
                using (OleDbDataReader reader = helper.GetDataReader(new SqlQuery("BeginDate<=#" + DateTime.Today + "#   and EndDate>=#" + DateTime.Today + "# ")))
                {
                    ODConvert.FillCollection(reader, typeof(Contents.Notice), items);
                }
                return items;
            }
        }

        /// <summary>返回某栏目下所有子栏目的ID，以逗号分隔.</summary>
        /// <param name="parent"></param>
        /// <param name="include">是否包含该栏目本身</param>
        /// <returns></returns>
        public string GetChannelChilds(int parent, bool include)
        {
            // Builds the descendant list from Meta.Contents.Channels.GetChannels and adds the
            // parent last when include is true. Example: channel 1 with children 2 and 4, and 3
            // under 2, gives "2,3,4,1".
            List<Meta.Contents.Channel> channels = Meta.Contents.Channels.GetChannels();
            List<string> ids = GetChilds(channels, parent);
            if (include)
                ids.Add(parent.ToString());
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Depth-first walk over the flat list: each match is added, then its own descendants,
        /// before the scan moves on. The channel tree must have no cycles, or the recursion never
        /// ends.
        /// </summary>
        private List<string> GetChilds(List<Meta.Contents.Channel> list, int parentId)
        {
            List<string> ids = new List<string>();
            foreach (var channel in list)
            {
                if (channel.ParentId == parentId)
                {
                    ids.Add(channel.ChannelId.ToString());
                    ids.AddRange(GetChilds(list, channel.ChannelId));
                }
            }
            return ids;
        }

        /// <summary>返回某栏目的所有上级栏目ID，以逗号分隔.</summary>
        /// <param name="channelID"></param>
        /// <param name="include">是否包含该栏目本身</param>
        /// <returns></returns>
        public string GetChannelParents(int channelID, bool include)
        {
            GetChannels();
            List<string> ids = new List<string>();
            // With include true the starting channel comes first, then each ancestor nearest
            // first, e.g. 3 under 2 under 1 gives "3,2,1".
            if (include)
                ids.Add(channelID.ToString());
            Meta.Contents.Channel channel = Meta.Contents.Channels.GetChannel(channelID);
            // The walk stops at a channel whose ParentId is -1 or below, or when a parent id no
            // longer resolves to a channel.
            while (channel != null && channel.ParentId > -1)
            {
                channel = Meta.Contents.Channels.GetChannel(channel.ParentId);
                if (channel != null)
                    ids.Add(channel.ChannelId.ToString());
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; a null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region 组信息

        /// <summary>返回所有的组.
        /// </summary>
        /// <returns></returns>
        public override List<Contents.UserGroup> GetGroups()
        {
            // Returns every user group, mapping all rows of the usergroup table.
            using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "usergroup"))
            {
                OleDbDataReader reader = helper.GetDataReader();
                List<Meta.Contents.UserGroup> items = new List<Meta.Contents.UserGroup>();
                ODConvert.FillCollection(reader, typeof(Meta.Contents.UserGroup), items);
                return items;
            }
        }
        #endregion

#region  积分
/// <summary>返回某人的积分.</summary>
/// <param name="contentId"></param>
/// <returns></returns>
public override Meta.Contents.UserScore GetScore(int id)
{
    // Looks up the score row by userid, although the parameter is named id; null when no row maps.
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "userscore"))
    {
        using (OleDbDataReader reader = helper.GetDataReader("userid=" + id))
        {
            object obj = ODConvert.FillObject(reader, typeof(Meta.Contents.UserScore), true);
            return obj == null ? null : (Meta.Contents.UserScore)obj;
        }
    }
}

/// <summary>操作积分.</summary>
/// <param name="score"></param>
/// <param name="action"></param>
/// <returns></returns>
public override int ScoresAltering(object score, ActionType action)
{
    // Score create, update and delete are delegated to ObjectAccess on the userscore table with
    // the action unchanged.
    return SqlHelper.ObjectAccess(score, DataHelper.Tableprefix + "userscore", action);
}

/// <summary>返回积分记录.</summary>
/// <param name="userId"></param>
/// <param name="action"></param>
/// <param name="sdate"></param>
/// <param name="edate"></param>
/// <param name="pageIndex"></param>
/// <param name="pageSize"></param>
/// <returns></returns>
public override ObjectSet GetScoreRecords(int userId, Contents.ScoreAction action, DateTime sdate, DateTime edate, int pageIndex, int pageSize)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "scorerecord"))
    {
        var objects = new ObjectSet();
        var where = "userid=" + userId;
        // ScoreAction.All skips the action filter; any other value is compared numerically against
        // scoreaction.
        if (action != Contents.ScoreAction.All)
            where += " and scoreaction=" + (int)action;
        // The date range applies only when both dates are set, matching recorddate inclusively.
        if (sdate != DateTime.MinValue && edate != DateTime.MinValue)
            where += " and recorddate between #" + sdate.ToString() + "# and #" + edate.ToString() + "#";
        int totalCount = 0;
        // The paging overload with an ordering argument puts the newest records first.
        using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(where), out totalCount, "recordDate desc"))
        {
            objects.TotalCount = totalCount;
            ODConvert.FillCollection(reader, typeof(Contents.ScoreRecord), objects.List);
        }
        return objects;
    }
}

/// <summary>记录积分.</summary>
/// <param name="record"></param>
public override void Record(Contents.ScoreRecord record)
{
    // Score records are only ever created here, never updated.
    SqlHelper.ObjectAccess(record, DataHelper.Tableprefix + "scorerecord", ActionType.Create);
}
#endregion

#region 索引设置
/// <summary>操作索引信息.</summary>
/// <param name="words"></param>
/// <param name="content"></param>
public override void InsertIntoSearch(System.Collections.Hashtable words, Contents.Content content)
{
    // The channel is looked up to supply its ContentType for every index row. A content whose
    // channel is missing makes the insert loop throw on the first word.
    Meta.Contents.Channel channel = Meta.Contents.Channels.GetChannel(content.ChannelId);
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "searchindexs"))
    {

        //先删除此内容下的所有索引
        helper.Delete("contentid='" + content.ContentId + "'");
        // Existing index rows for the content are deleted first, so re-indexing replaces rather
        // than adds. The hashtable keys must be boxed ints, since foreach casts each key.
        foreach (int key in words.Keys)
        {
            Meta.Contents.Word word = words[key] as Meta.Contents.Word;
            // One row is written per word, pairing its name and weight with the content's display
            // fields; the trailing argument is passed as 0.
            helper.Insert(word.Name, content.ContentId, content.Subject, content.Description, content.Author, content.Dateline, content.ChannelId, channel.ContentType, content.PageUrl, word.Weight, 0);
        }
    }
}
/// <summary>设置索引页面地址.</summary>
/// <param name="contentId"></param>
/// <param name="pageUrl"></param>
public override void SetIndexPageUrl(Guid contentId, string pageUrl)
{
    // Writes the same page URL onto every index row of the content, with quotes in the URL doubled
    // and the Guid quoted as text.
    string sql = string.Format("update {0}searchindexs set pageurl='{1}' where contentid='{2}'", DataHelper.Tableprefix, EscapeSql(pageUrl), contentId);
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        helper.Execute(sql);
    }
}

/// <summary>返回按命中率排序的关健词列表.</summary>
/// <param name="count">the top count words.</param>
/// <returns>the words array order by hit rate desc</returns>
public override string[] GetWordsSortByHits(int count)
{
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // Sums hits for each word across all its index rows and returns the words with the highest
        // totals, at most count of them.
        string sql = string.Format("select distinct top {0} word,sum(hits) as hits  from {1}searchindexs  group by word order by hits desc", count, DataHelper.Tableprefix);
        List<string> items = new List<string>();
        using (OleDbDataReader reader = helper.ExecuteReader(sql))
        {
            while (reader.Read())
            {
                items.Add(reader[0].ToString());
            }
            reader.Close();
        }
        return items.ToArray();
    }
}

/// <summary>返回搜索时忽略的关键词.</summary>
/// <returns></returns>
public override Hashtable GetSearchIgnoreWords()
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "searchIgnoreWords"))
    {
        Hashtable words = new Hashtable();
        using (OleDbDataReader reader = helper.GetDataReader())
        {
            while (reader.Read())
            {
                string word = reader["Word"].ToString();
                // Words are keyed by their string hash code. A word listed twice in the table
                // makes Hashtable.Add throw ArgumentException.
                words.Add(word.GetHashCode(), word);
            }
            reader.Close();
            return words;
        }
    }
}
#endregion

#region 全文检索
/// <summary>the action of search words.</summary>
/// <param name="query"></param>
/// <returns></returns>
public override ObjectSet Search(Meta.Contents.SearchQuery query)
{
    // The free text is cleaned before any conditions are built, and the condition list starts
    // empty.
    query.QueryText = SqlQuery.CleanSqlString(query.QueryText);
    List<string> wheres=new List<string>();

    //如果选定栏目，则获取其子栏目，并加入查询条件
    if (query.ChannelsToSearch != null && query.ChannelsToSearch.Length > 0)
    {
        string channels = "";
        // Selected channels are widened to include descendants, as in the content listings. Unlike
        // those, having no usable channel adds no fallback condition.
        foreach (int cid in query.ChannelsToSearch)
        {
            if (cid > -1)
            {
                if (channels.Length > 0)
                    channels += ",";
                channels += GetChannelChilds(cid, true);
            }

        }
        if (channels.Length > 0)
        {
            wheres.Add("channelid in (" + channels + ")");
        }
    }
    //内容类型查询条件设置
    if (query.ContentsToSearch != null && query.ContentsToSearch.Length > 0)
    {
        string ctnt = "";

        foreach (int cn in query.ContentsToSearch)
        {
            // Each type id is prefixed with a comma and the first is stripped, e.g. [1,4] gives
            // ",1,4" and then "1,4".
            ctnt += "," + cn;
        }
        if (query.ContentsToSearch.Length > 0 && query.ContentsToSearch != null)
            wheres.Add(" type in (" + ctnt.Substring(1) + ")");
    }
    //用户
    if (query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
    {
        List<string> names = new List<string>();
        foreach (string name in query.UserNamesToSearch)
        {
            // Author names are quoted with EscapeSql and matched with IN.
            names.Add("'" + EscapeSql(name) + "'");
        }
        wheres.Add(" Author in (" + string.Join(",", names.ToArray()) + ")");
    }

    //在时间范围里寻找
    if (query.HasDate)
    {
        // The date bounds are formatted into quoted literals with their default text, inclusive on
        // both ends.
        wheres.Add(string.Format(" ( Dateline >= '{0}' AND Dateline <= '{1}') ", query.StartDate, query.EndDate));
    }
    string[] words = query.QueryWords;
    if (words.Length > 0)
    {
        List<string > temps = new List<string>();
        foreach (string s in words)
        {
           // Empty or null words are skipped, and the rest are OR-ed as exact word matches inside
           // one parenthesised group.
           if(!string.IsNullOrEmpty(s))
               temps.Add("word='" + EscapeSql(s) + "'");
        }
        if(temps.Count>0)
            wheres.Add("("+string.Join(" or ",temps.ToArray())+")");
    }
    // With no condition at all nothing is searched, and an empty ObjectSet is returned.
    if (wheres.Count == 0)
        return new ObjectSet();
    string condition = string.Join(" and ", wheres.ToArray());
    condition += " order by ";
    // ID sorts ascending, the two date options sort by Dateline, and anything else ranks by Weight
    // then newest Dateline.
    switch (query.SortBy)
    {
        case Contents.SearchSort.ID:
            condition += " ID ASC";
            break;
        case Contents.SearchSort.DateAsc:
            condition += " Dateline ASC";
            break;
        case Contents.SearchSort.DateDesc:
            condition += " Dateline DESC";
            break;
        default:
            condition += " Weight DESC, Dateline DESC";
            break;
    }
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "searchindexs"))
    {
        int totalCount;
        var objects = new ObjectSet();
        // The query carries its own page size and index; the full hit count is returned alongside
        // the page.
        using (OleDbDataReader reader = helper.GetDataReader(query.PageSize, query.PageIndex, new SqlQuery(condition), out totalCount))
        {
            objects.TotalCount = totalCount;
            ODConvert.FillCollection(reader, typeof(Contents.SearchItem), objects.List);
        }
        return objects;
    }
}

/// <summary>更新关键词命中率.</summary>
/// <param name="word"></param>
public override void UpdateHits(string word)
{
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // Adds one hit to every index row for the word, across all contents.
        helper.Execute("update " + DataHelper.Tableprefix + "searchindexs set hits=hits+1 where word='" + EscapeSql(word) + "'");
    }
}
#endregion

#region 统计
/// <summary>统计栏目信息</summary>
/// <param name="channelID"></param>
/// <returns></returns>
public override Meta.Contents.ChannelStatistical ToCount(int channelID)
{
    // An unknown channel returns a zeroed result without touching the database.
    var result = new Meta.Contents.ChannelStatistical();
    Meta.Contents.Channel channel = Meta.Contents.Channels.GetChannel(channelID);
    if (channel == null)
        return result;
    string tableName = SqlHelper.GetTableNameByCode(channel.ContentType);
    string where = "";
    // The channel and all descendants are counted together. The table is chosen from the channel's
    // own ContentType, so only that type is counted.
    if (channelID > -1)
        where = " channelid in (" + GetChannelChilds(channelID, true) + ")";
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // Four separate counts: all rows, then state 1 as TotalNotset, state 3 as TotalDeny and
        // state 2 as TotalAllow.
        result.TotalPost = Utils.ToInt(helper.Execute("select count(id) from " + tableName + " where " + where));
        result.TotalNotset = Utils.ToInt(helper.Execute("select count(id) from " + tableName + " where state=1 and  " + where));
        result.TotalDeny = Utils.ToInt(helper.Execute("select count(id) from " + tableName + "  where state=3 and  " + where));
        result.TotalAllow = Utils.ToInt(helper.Execute("select count(id) from " + tableName + "  where state=2 and  " + where));
        // Sums views, polls and replies in one query. Utils.ToInt with default 0 turns a null sum
        // from no matching rows into 0.
        string sql = " select sum(totalview) as tview,sum(totalpoll) as poll,sum(totalReply) as Reply from " + tableName + " where " + where;
        OleDbDataReader reader = helper.ExecuteReader(sql);
        if (reader.Read())
        {
            result.TotalPoll = Utils.ToInt(reader["Poll"], 0);
            result.TotalReply = Utils.ToInt(reader["Reply"], 0);
            result.TotalView = Utils.ToInt(reader["tview"], 0);
        }
        reader.Close();
    }
    return result;
}

/// <summary>统计用户信息</summary>
/// <param name="channelID"></param>
/// <returns></returns>
public override Meta.Contents.UserStatistical ToCountOfUser(int userID, string contentType, int channelId, DateTime start)
{
    var result = new Meta.Contents.UserStatistical();
    string tableName = SqlHelper.GetTableNameByCode(contentType);
    // The user filter is always present; the channel (with descendants) and start date narrow it
    // further.
    string where = " userid=" + userID;
    if (channelId > -1)
        where = where + " and channelid in (" + GetChannelChilds(channelId, true) + ")";
    // The start date is written as yyyy-MM-dd, so the filter does not depend on the current
    // culture's date format.
    if (start != DateTime.MinValue)
        where = where + " and dateline >='" + start.ToString("yyyy-MM-dd") + "'";
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        result.TotalPost = Utils.ToInt(helper.Execute("select count(id) from " + tableName + " where " + where));
        result.TotalNotset = Utils.ToInt(helper.Execute("select count(id) from " + tableName + " where state=1 and  " + where));
        result.TotalDeny = Utils.ToInt(helper.Execute("select count(id) from " + tableName + "  where state=3 and  " + where));
        result.TotalAllow = Utils.ToInt(helper.Execute("select count(id) from " + tableName + "  where state=2 and  " + where));
        string sql = " select sum(totalview) as tview,sum(totalpoll) as poll,sum(totalReply) as Reply from " + tableName + " where " + where;
        OleDbDataReader reader = helper.ExecuteReader(sql);
        if (reader.Read())
        {
            result.TotalPoll = Utils.ToInt(reader["Poll"], 0);
            result.TotalReply = Utils.ToInt(reader["Reply"], 0);
            result.TotalView = Utils.ToInt(reader["tview"], 0);
        }
        reader.Close();
        // For each recommendation value in the "recom" dictionary, counts this user's matching
        // contents. The count is stored as text keyed by the value's id, e.g. id 2 with 7 rows
        // gives "2" → "7".
        List<EnumItem> enums = Dictionarys.GetDDEnums("recom");
        foreach (var enumItem in enums)
        {
            string c = helper.Execute("select count(id) from " + tableName + " where " + where + " and recommends like '%|" + enumItem.Id + "|%'").ToString();
            result.TotalRecommendation.Add(enumItem.Id.ToString(), c);
        }
    }
    return result;
}


/// <summary>更新内容页的浏览数.</summary>
/// <param name="contentId"></param>
public override void UpdateTotalView(string contentType, Guid contentId)
{
    string tableName = SqlHelper.GetTableNameByCode(contentType);
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // Adds one view to the content matching the Guid in the type's table.
        helper.Execute("update  " + tableName + " set totalview=totalview+1 where contentid={" + contentId + "}");
    }
}

/// <summary>读取当天和累计的访问数据和添加数据.</summary>
public override Meta.Contents.Statistic LoadStatisticData()
{
    var result = new Meta.Contents.Statistic();
    // Today's key uses the same short date text that ContentAltering writes, so both must run
    // under the same culture to meet.
    string today = DateTime.Today.ToString("d");
    string sql = "select * from {1}statistics where CreatedDate='{0}'";
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // Reads today's online count, content count and last registered user name, leaving
        // defaults when today has no row.
        using (OleDbDataReader reader = helper.ExecuteReader(string.Format(sql, today, DataHelper.Tableprefix)))
        {
            if (reader.Read())
            {
                result.TodayOnlines = Utils.ToInt(reader["TotalOnlines"], 0);
                result.TodyContents = Utils.ToInt(reader["TotaContents"], 0);
                object lastRegister = reader["LastRegister"];
                result.NewUsername = lastRegister == null ? "" : lastRegister.ToString();
            }
            reader.Close();
        }
        // Totals are sums over every daily row, so each all-time figure is the sum of the per-day
        // counts.
        sql = "select sum(TotalUsers) as TotalUsers,sum(TotalOnlines) as TotalOnlines ,sum(TotaContents) as TotaContents from {0}statistics";
        using (OleDbDataReader reader = helper.ExecuteReader(string.Format(sql, DataHelper.Tableprefix)))
        {
            if (reader.Read())
            {
                object total = reader["TotalOnlines"];
                result.TotalOnlines = Utils.ToInt(total, 0);
                total = reader["TotaContents"];
                result.TotalContents = Utils.ToInt(total, 0);
                total = reader["TotalUsers"];
                result.TotalUsers = Utils.ToInt(total, 0);
            }
            reader.Close();
        }
    }
    return result;
}
#endregion

#region 用户信息

public override void SetUserMenu(int uid, string name, string url)
{
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // Reads the user's existing menus first to decide between update and insert; the caption
        // match is exact and case-sensitive.
        List<Meta.Contents.ShortcutMenu> menus = GetUserMenus(uid);
        bool hasCreate = false;
        foreach (var menu in menus)
        {
            if (menu.Caption == name)
            {
                hasCreate = true;
                break;
            }
        }
        if (hasCreate)
        {
            // An existing caption has its sortorder raised by one and its URL replaced, so
            // often-set shortcuts move up under the descending sort. A new caption starts at
            // sortorder 0.
            helper.Execute(string.Format(" update {0} set sortorder=sortorder+1,url='{3}' where userid={1} and caption='{2}'", DataHelper.Tableprefix + "ShortcutMenu", uid, EscapeSql(name), EscapeSql(url)));
        }
        else
            helper.Execute(string.Format(" insert into {0}(userid,caption,url,sortorder)values({1},'{2}','{3}',0)", DataHelper.Tableprefix + "ShortcutMenu", uid, EscapeSql(name), EscapeSql(url)));
    }
}

public override List<Meta.Contents.ShortcutMenu> GetUserMenus(int userId)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "ShortcutMenu"))
    {
        List<Meta.Contents.ShortcutMenu> items = new List<Meta.Contents.ShortcutMenu>();
        // Menus come back highest sortorder first.
        using (OleDbDataReader reader = helper.GetDataReader("userid=" + userId, "sortorder desc"))
        {
            ODConvert.FillCollection(reader, typeof(Meta.Contents.ShortcutMenu), items);
        }
        return items;
    }
}

#endregion

#region 内容集

public override ObjectSet GetSpecials(int channelId, Contents.DisplayStyle dispaly, int pageIndex, int pageSize)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specials"))
    {
        List<string> wheres = new List<string>();
        if (channelId > -1)
            wheres.Add("channelId=" + channelId);
        // A display of 0 means any display, a channelId of -1 means any channel, and only
        // top-level specials (parentId -1) are listed.
        if (dispaly != 0)
            wheres.Add("display=" + (int)dispaly);
        wheres.Add("parentId=-1");
        var objects = new ObjectSet();
        int totalCount;
        // Top-level specials are returned newest first by specialid.
        using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery(string.Join(" and ", wheres.ToArray())), out totalCount, " specialid desc"))
        {
            objects.TotalCount = totalCount;
            ODConvert.FillCollection(reader, typeof(Contents.Special), objects.List);
        }
        return objects;
    }
}

public override ObjectSet GetSpecials(int parentId, int pageIndex, int pageSize)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specials"))
    {
        var objects = new ObjectSet();
        // Top-level requests (negative parentId) list newest first, while children of a special
        // list in ascending specialid order.
        var order = parentId < 0 ? " specialid desc" : " specialid";
        int totalCount;
        using (OleDbDataReader reader = helper.GetDataReader(pageSize, pageIndex, new SqlQuery("parentId=" + parentId), out totalCount, order))
        {
            objects.TotalCount = totalCount;
            ODConvert.FillCollection(reader, typeof(Contents.Special), objects.List);
        }
        return objects;
    }
}

/// <summary>
/// Returns the special with the given id; FillObject's null stays null through the cast.
/// </summary>
public override Contents.Special GetSpecial(int specialId)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "specials"))
    {
        using (OleDbDataReader reader = helper.GetDataReader(string.Format("specialId={0}", specialId)))
        {
            return (Contents.Special)ODConvert.FillObject(reader, typeof(Contents.Special), true);
        }
    }
}

/// <summary>内容集存取，删除时同时删除子集和索引.</summary>
/// <param name="sp"></param>
/// <param name="action"></param>
public override void SpecialAltering(Contents.Special sp, ActionType action)
{
    if (action == ActionType.Delete)
    {
        using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
        {
            // Index rows of the special and of its direct sub-specials are removed before the
            // specials themselves. The subquery finds the children by parentid, so it must run
            // while those rows still exist.
            string sql = "delete from {0}specialIndexs where specialid={1} or specialid in ( select specialid from {0}specials where parentid={1})";
            helper.Execute(string.Format(sql, DataHelper.Tableprefix, sp.SpecialId));
            // Deletes the special and its direct children; deeper sub-specials are not reached by
            // this condition.
            sql = "delete from {0}specials where specialid={1} or parentid={1}";
            helper.Execute(string.Format(sql, DataHelper.Tableprefix, sp.SpecialId));
        }
    }
    else
        SqlHelper.ObjectAccess(sp, DataHelper.Tableprefix + "specials", action);
}
#endregion

#region  内容模板
public override Meta.Contents.TemplatePage GetTemplatePage(int id)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "template"))
    {
        using (OleDbDataReader reader = helper.GetDataReader("id=" + id))
        {
            object obj = ODConvert.FillObject(reader, typeof(Meta.Contents.TemplatePage), true);
            return obj == null ? null : (Meta.Contents.TemplatePage)obj;
        }
    }
}
/// <summary>
/// With childs false only pages of this theme are returned. With childs true the theme's dictionary
/// path id string is used as an IN list, and results come back latest ModifyDate first.
/// </summary>
public override List<Meta.Contents.TemplatePage> GetTemplatePages(int themeId, bool childs)
{
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "template"))
    {
        List<Meta.Contents.TemplatePage> items = new List<Meta.Contents.TemplatePage>();
        string where = "";
        if (childs)
        {
            var item = Dictionarys.GetDDItem(themeId);
            where = " themeId in (" + Dictionarys.GetPathIdString(item, true, ",") + ")";
        }
        else
            where = "themeId=" + themeId;
        using (OleDbDataReader reader = helper.GetDataReader(where, "ModifyDate desc"))
        {
            ODConvert.FillCollection(reader, typeof(Contents.TemplatePage), items);
        }
        return items;
    }
}

/// <summary>内容模板存取.</summary>
/// <param name="page"></param>
/// <param name="action"></param>
public override void TemplateAccess(Contents.TemplatePage page, ActionType action)
{
    // Template create, update and delete are delegated to ObjectAccess on the template table.
    SqlHelper.ObjectAccess(page, DataHelper.Tableprefix + "template", action);
}
#endregion

#region 侧边页
/// <summary>返回所有侧边页.</summary>
/// <returns></returns>
public override List<Contents.Sidepage> GetSidepages()
{
    // Returns every side page with no filter or ordering.
    using (SqlHelper helper = new SqlHelper(DataHelper.Tableprefix + "sidepages"))
    {
        using (OleDbDataReader reader = helper.GetDataReader())
        {
            var items = new List<Contents.Sidepage>();
            ODConvert.FillCollection(reader, typeof(Contents.Sidepage), items);
            return items;
        }
    }
}

/// <summary>侧边页存取.</summary>
/// <param name="page"></param>
/// <param name="action"></param>
public override void SidepageAltering(Contents.Sidepage page, ActionType action)
{
    // Side page create, update and delete are delegated to ObjectAccess on the sidepages table.
    SqlHelper.ObjectAccess(page, DataHelper.Tableprefix + "sidepages", action);
}
#endregion

#region 内容总数
public override int GetTotal(string contentType, int state)
{
    string tableName = SqlHelper.GetTableNameByCode(contentType);
    using (SqlDatabaseHelper helper = new SqlDatabaseHelper())
    {
        // A state of -1 or lower counts every row of the type; any other value counts that state
        // only.
        if (state > -1)
            return Utils.ToInt(helper.Execute("select count(id) from " + tableName + " where state=" + state));
        return Utils.ToInt(helper.Execute("select count(id) from " + tableName));
    }
}

#endregion

#region 相关内容

#region 扩展关系操作
/// <summary>设置相关内容.</summary>
/// <param name="contentId"></param>
/// <param name="rels"></param>
public override void SetRelate(Guid contentId, List<Contents.Relate> rels)
{
}

/// <summary>根据类型，扩展关系返回关联信息.</summary>
/// <param name="contentId"></param>
/// <param name="channelids"></param>
/// <param name="relateType"></param>
/// <param name="pageIndex"></param>
/// <param name="pageSize"></param>
/// <returns></returns>
public override ObjectSet GetContents(string contentType, Guid contentId, int[] channelids,
    int relateType, int pageIndex, int pageSize)
{
    return null;
}



public override ObjectSet GetContents(string contentType, int ownercId, int[] channelids, int relateType, int pageIndex, int pageSize)
{
    return null;
}

#endregion

#region 内容提供方
/// <summary>取得附加组件类型列表。</summary>
public override ObjectSet GetAttachContents(string type, Meta.Contents.Content content, int userid, int pageIndex, int pageSize, SortOrder orderSort)
{
    return null;
}
#endregion

#endregion
    }
}
