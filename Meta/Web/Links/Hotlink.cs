/*
 * Holds one link's data as plain get/set properties with no checks: its id, name, target URL,
 * description, owning group, sort value and approval state. HotlinkAccess passes instances to and
 * from the data provider, HotlinkEditor edits them, and HotlinkList binds them to a grid.
 */
using Meta.Web.Common;

namespace Meta.Web.Links
{
    /// <summary>
    /// 热门链接
    /// </summary>
    public class Hotlink
    {
        /// <summary>
        /// Permission id that HotlinkEditor and HotlinkList pass to Permissions.AccessCheck
        /// together with Read, Add, Modify or Delete access.
        /// </summary>
        public static int PermissionID = 11002;

        int id;
        string name;
        string url;
        string description;
        /// <summary>
        /// Compared against group enum item ids: GroupLinks queries by the Id of each sys_linkgroup
        /// item, and HotlinkList by the "g" query value.
        /// </summary>
        int groupId;
        int orderSort;
        /// <summary>
        /// New links from HotlinkEditor start as NotSet, and GroupLinks lists only links in the
        /// Allow state.
        /// </summary>
        ApproveState state;

        /// <summary>
        /// 标识ID
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }

        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// 链接
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// 组ID
        /// </summary>
        public int GroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                groupId = value;
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public int OrderSort
        {
            get
            {
                return orderSort;
            }
            set
            {
                orderSort = value;
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public ApproveState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
    }

}
