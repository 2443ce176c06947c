/*
 * Reads and writes portal channels, channel parameters, specials and sidepages in SQL Server
 * tables. ObjectConverter maps between rows and entity objects, and MetaSqlHelper runs raw update
 * and delete statements. The Operate methods share one shape: Create inserts, Update updates by
 * entity, Delete removes by id, and any other operate value does nothing. The two static helpers
 * build comma-separated id lists for a channel's subtree or ancestor chain. The subtree comes from
 * the full channel list loaded by GetChannels, and the ancestor chain from ChannelManager lookups.
 */
using System;
using System.Collections.Generic;

using Meta.Portal.DataProvider;
using Meta.Portal;
using Meta.Data;
using Meta.Data.CBO;
using System.Data.SqlClient;
using Meta.Portal.Channels;
using Operate = Meta.Portal.Operate;
using Special = Meta.Portal.Channels.Special;
using DataProvider = Meta.Data.CBO.DataProvider;
using ChannelParameter = Meta.Contents.ChannelParameter;

namespace FendeVo.SqlDataProvider
{
    /// <summary>
    /// Portal SQL SERVER 数据访问类
    /// </summary>
    public class SqlPortalDataProvider : PortalDataProvider
    {
        #region 栏目操作
        /// <summary>
        /// 获取指定栏目的所有子栏目列表
        /// </summary>
        /// <param name="parent">栏目ID</param>
        /// <param name="include">是否包含栏目本身</param>
        public static string GetChannelChilds(int parent, bool include)
        {
            // A fresh provider instance is created so the instance method GetChannels can be
            // called from this static helper.
            SqlPortalDataProvider kimp=new SqlPortalDataProvider();
            // The whole table is loaded once, in sortorder, and searched in memory, so the order
            // of the returned ids follows that sort.
            List<Channel> list = kimp.GetChannels();
            
            //获取指定栏目的子节点
            List<string> ids =GetChilds(list, parent);
            // The parent id is appended after all descendants, not before them. Example: with
            // channels 2 and 3 under 1 and channel 4 under 2, the result is "2,4,3,1". A channel
            // with no children and include false gives an empty string.
            if (include)
            {
                ids.Add(parent.ToString());
            }            
            return string.Join(",", ids.ToArray());
        }
        /// <summary>
        /// 获取指定栏目的子栏目
        /// </summary>
        private static List<string> GetChilds(List<Channel> list, int parentId)
        {
            // Works depth-first: each matching child is added, then its own descendants right
            // after it, before the next sibling. Each call scans the whole list, so the cost is
            // one full scan per visited node.
            List<string> childs = new List<string>();

            foreach (Channel c in list)
            {
                if (c.ParentId == parentId)
                {
                    childs.Add(c.ChannelId.ToString());
                    childs.AddRange(GetChilds(list, c.ChannelId));
                }
            }
            return childs;
        }
        /// <summary>
        /// 获取指定栏目的父栏目队列
        /// </summary>
        /// <param name="channelID">栏目ID</param>
        /// <param name="include">是否包含栏目本身</param>
        public static string GetChannelParents(int channelID,bool include)
        {
            SqlPortalDataProvider kimp = new SqlPortalDataProvider();
            List<Channel> list = kimp.GetChannels();
            List<string> ids = new List<string>();
            if (include)
            {
                ids.Add(channelID.ToString());
            }

            // Ancestors are resolved one at a time through ChannelManager, starting from the
            // channel itself.
            Channel cn = ChannelManager.GetChannel(channelID);
            // The loop stops once a channel's ParentId is -1 or lower, or a lookup returns null,
            // so a parent id with no matching channel ends the chain without being added. Example:
            // 4 under 2 under 1, with 1 having ParentId -1 and include true, gives "4,2,1",
            // nearest ancestor first.
            while (cn != null && cn.ParentId > -1)
            {
                cn = ChannelManager.GetChannel(cn.ParentId);
                if (cn != null)
                {
                    ids.Add(cn.ChannelId.ToString());
                }
            }
            return string.Join(",",ids.ToArray());
        }
        /// <summary>
        /// 栏目操作
        /// </summary>
        /// <param name="cn">栏目实体</param>
        /// <param name="operate">操作类型</param>
        public override Channel ChannelOperate(Channel cn, Operate operate)
        {
            switch (operate)
            {
                case Operate.Create:
                    // The id returned by the insert is written back, so the caller gets the
                    // channel with its new key.
                    cn.ChannelId = ObjectConverter.DataInsert(cn, "cms_Channels");
                    return cn;
                case Operate.Update:
                    ObjectConverter.DataUpdate(cn, "cms_Channels");
                    return cn;
                case Operate.Delete:
                    // Children are first moved up to the deleted channel's own parent, then the
                    // row is removed. Reversing the order would leave children whose ParentId
                    // names a channel that no longer exists.
                    using (MetaSqlHelper data = new MetaSqlHelper())
                    {
                        //更新子栏目的所属父栏目
                        data.Execute(" update cms_Channels set parentid =" + cn.ParentId + " where parentid=" + cn.ChannelId);
                        //删除当前栏目
                        data.Execute(" delete from cms_Channels where ChannelId=" + cn.ChannelId);
                    }
                    // Delete returns null, as does any operate value the switch does not handle.
                    return null;
            }
            return null;
        }
        /// <summary>
        /// 获取栏目集合
        /// </summary>
        public override List<Channel> GetChannels()
        {
            using (DataProvider dal = new DataProvider("cms_Channels"))
            {
                // Uses an empty filter with ordering by sortorder. Each row is advanced by the
                // loop and mapped with false as the last argument.
                SqlDataReader reader = dal.GetDataReader("", " sortorder");
                List<Channel> list = new List<Channel>();
                while (reader.Read())
                {
                    list.Add(ObjectConverter.FillObject(reader, typeof(Channel), false) as Channel);
                }
                return list;
            }
        }
        #endregion

        #region 栏目参数操作
        /// <summary>
        /// 栏目参数操作
        /// </summary>
        /// <param name="parem">参数数据实体</param>
        /// <param name="operate">操作类型</param>
        public override void ParameterOperate(ChannelParameter parem, Operate operate)
        {
            switch (operate)
            {
                case Operate.Create:
                    // Unlike ChannelOperate, the inserted id is not written back to the parameter.
                    ObjectConverter.DataInsert(parem, "cms_ChannelParams");
                    break;
                case Operate.Update:
                    ObjectConverter.DataUpdate(parem, "cms_ChannelParams");
                    break;
                case Operate.Delete:
                    using (MetaSqlHelper data = new MetaSqlHelper())
                    {
                        // Deletes by ParamId with a raw statement, rather than through
                        // ObjectConverter.DataDelete as specials and sidepages do.
                        data.Execute(" delete from cms_ChannelParams where paramid=" + parem.ParamId);
                    }
                    break;
            }
        }
        /// <summary>
        /// 获取指定栏目参数
        /// </summary>
        /// <param name="channelId">栏目ID</param>
        /// <param name="itemCode">参数代码</param>
        /// <returns></returns>
        public override ChannelParameter GetParameter(int channelId, string itemCode)
        {
            using (DataProvider dal = new DataProvider("cms_ChannelParams"))
            {
                // A null code becomes empty, and each single quote is doubled so the value stays
                // inside the quoted SQL literal; for example O'Neil becomes O''Neil.
                string code = (itemCode ?? "").Replace("'", "''");
                SqlDataReader reader = dal.GetDataReader(string.Format("channelId={0} and paramCode='{1}'", channelId, code));
                // Here the reader goes to FillObject without a prior Read call and with true as
                // the last argument. The list methods instead call Read themselves and pass false.
                // The other single-object getters follow this same pattern.
                return ObjectConverter.FillObject(reader, typeof(ChannelParameter), true) as ChannelParameter;
            }
        }
        /// <summary>
        /// 获取栏目参数列表
        /// </summary>
        /// <param name="channelId">栏目ID</param>
        public override List<ChannelParameter> GetParams(int channelId)
        {
            using (DataProvider dal = new DataProvider("cms_ChannelParams"))
            {
                // Returns every parameter of the channel; no ordering argument is given.
                SqlDataReader reader = dal.GetDataReader("channelId=" + channelId);
                List<ChannelParameter> list = new List<ChannelParameter>();
                while (reader.Read())
                {
                    list.Add(ObjectConverter.FillObject(reader, typeof(ChannelParameter), false) as ChannelParameter);
                }
                return list;
            }
        }
        /// <summary>
        /// 获取指定栏目参数
        /// </summary>
        /// <param name="itemId">参数ID</param>
        /// <returns></returns>
        public override ChannelParameter GetParameter(int itemId)
        {
            using (DataProvider dal = new DataProvider("cms_ChannelParams"))
            {
                SqlDataReader reader = dal.GetDataReader(string.Format("paramId={0}", itemId ));
                return ObjectConverter.FillObject(reader, typeof(ChannelParameter), true) as ChannelParameter;
            }
        }
        #endregion

        #region 专题操作
        /// <summary>
        /// 获取专题实体
        /// </summary>
        /// <param name="specialId">专题ID</param>
        public override Special GetSpecial(int specialId)
        {
            using (DataProvider dal = new DataProvider("cms_Specials"))
            {
                SqlDataReader reader = dal.GetDataReader(string.Format("specialId={0}",specialId));
                return ObjectConverter.FillObject(reader, typeof(Special), true) as Special;
            }
        }
        /// <summary>
        /// 获取指定栏目的专题列表
        /// </summary>
        /// <param name="channelId">栏目ID，设置为-1时不启用</param>
        /// <param name="dispaly">显示类型,All-全部</param>
        public override List<Special> GetSpecials(int channelId, DisplayStyle dispaly)
        {
            using (DataProvider dal = new DataProvider("cms_Specials"))
            {
                string strWhere = "";
                // A channelId of -1 or lower leaves out the channel condition, so specials of
                // every channel are returned.
                if (channelId > -1) strWhere = "channelId="+channelId;
                // Hidden maps to display=0 and Visible to display=1. Any other style, such as None,
                // adds no display filter. " and " is inserted only when a channel condition
                // already exists.
                if (dispaly == DisplayStyle.Hidden) { if (strWhere.Length > 0)strWhere += " and "; strWhere += " display=0"; }
                else if (dispaly == DisplayStyle.Visible) { if (strWhere.Length > 0)strWhere += " and "; strWhere += " display=1"; }
                // The ordering is appended to the where text itself, so with no filter the string
                // begins with it. Example: channelId 5 with Visible gives "channelId=5 and
                // display=1 order by sortorder", while channelId -1 with any other style gives
                // only " order by sortorder".
                strWhere += " order by sortorder"; 
                SqlDataReader reader = dal.GetDataReader(strWhere);
                List<Special> list = new List<Special>();
                while (reader.Read())
                {
                    list.Add(ObjectConverter.FillObject(reader, typeof(Special), false) as Special);
                }
                return list;
            }
        }
        /// <summary>
        /// 专题操作
        /// </summary>
        /// <param name="sp">专题实体</param>
        /// <param name="operate">操作类型</param>
        public override void SpecialOperate(Special sp, Operate operate)
        {
            switch (operate)
            {
                case Operate.Create:
                    // The new SpecialId is not copied back to sp after the insert.
                    ObjectConverter.DataInsert(sp, "cms_Specials");
                    break;
                case Operate.Update:
                    ObjectConverter.DataUpdate(sp, "cms_Specials");
                    break;
                case Operate.Delete:
                    // Only the id is passed to ObjectConverter.DataDelete; the rest of the entity
                    // is not used.
                    ObjectConverter.DataDelete(sp.SpecialId, "cms_Specials");
                    break;
            }
        }
        #endregion

        #region 边栏管理接口

        /// <summary>
        /// 获取边栏集合
        /// </summary>
        public override List<Sidepage> GetSidepages()
        {
            using (DataProvider dal = new DataProvider("cms_Sidepages"))
            {
                // Returns all sidepages, with no filter or ordering argument.
                SqlDataReader reader = dal.GetDataReader();
                List<Sidepage> list = new List<Sidepage>();
                while (reader.Read())
                {
                    list.Add(ObjectConverter.FillObject(reader, typeof(Sidepage), false) as Sidepage);
                }
                return list;
            }
        }
        /// <summary>
        /// 边栏操作
        /// </summary>
        /// <param name="page">边栏实体</param>
        /// <param name="operate">操作类型</param>
        public override Sidepage SidepageAccess(Sidepage page, Operate operate)
        {
            switch (operate)
            {
                case Operate.Create:
                    // As with channels, the key returned by the insert is stored in PageID before
                    // the page is returned.
                    page.PageID = ObjectConverter.DataInsert(page, "cms_Sidepages");
                    return page;
                case Operate.Update:
                    ObjectConverter.DataUpdate(page, "cms_Sidepages");
                    return page;
                case Operate.Delete:
                    ObjectConverter.DataDelete(page.PageID, "cms_Sidepages");
                    // Delete and unhandled operate values return null, so the return value is only
                    // meaningful after Create or Update.
                    return null;
            }
            return null;
        }
        #endregion
    }
}
