/*
 * Plain data holder for one shortcut menu entry of an admin account: its id, owner user id,
 * caption, link URL and sort position. It has no behaviour of its own. The numeric fields start at
 * zero and the strings at null until set, so a new entry has no caption or link.
 */
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace FendeVo
{
    /// <summary>
    /// 快捷菜单.
    /// </summary>
    public class ShortcutMenu
    {
        private int id;
        private int userId;
        private string caption;
        private string url;
        private int sortOrder;

        /// <summary>
        /// 菜单ID.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 管理员帐户ID.
        /// </summary>
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        /// <summary>
        /// 菜单标题.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// 菜单连接地址.
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        /// <summary>
        /// 排序顺序.
        /// </summary>
        public int SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
    }
}
