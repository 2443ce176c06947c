/*
 * Data holder for one shortcut menu entry: its id, the user it belongs to, its caption, its target
 * url and its sort position.
 */
namespace Meta.Contents
{
    /// <summary>
    /// 快捷菜单
    /// </summary>
    public class ShortcutMenu
    {
        /// <summary>
        /// Fields start at 0 or null; the properties store and return values without any checks.
        /// </summary>
        private int id;
        private int userId;
        private string caption;
        private string url;
        private int sortOrder;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        public int SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
    }
}
