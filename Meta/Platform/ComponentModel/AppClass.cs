/*
 * Holds a numeric identifier and a name for a system project record in two plain get/set
 * properties; a new instance starts with Id 0 and Name null.
 */
namespace Meta.Platform.ComponentModel
{
    /// <summary>
    /// 系统项目信息
    /// </summary>
    public class AppClass
    {
        private int id;
        /// <summary>
        /// 编号
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public AppClass()
        {
        }
    }
}
