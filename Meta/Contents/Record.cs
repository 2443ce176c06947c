/*
 * Plain data for one search record: an id, the keyword, a sort order and a type string. It has no
 * logic; each property reads and writes its backing field directly.
 */
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 搜索记录
    /// </summary>
    public class Record
    {
        private int recordid;
        public int RecordId
        {
            get { return recordid; }
            set { recordid = value; }
        }

        private string keyword;
        /// <summary>
        ///关键词
        /// </summary>
        public string KeyWord
        {
            get { return keyword; }
            set { keyword = value; }
        }

        private int hotorder;
        /// <summary>
        /// 排序
        /// </summary>
        public int HotOrder
        {
            get { return hotorder; }
            set { hotorder = value; }
        }

        /// <summary>
        /// The backing field is named type, but it is exposed as RecType.
        /// </summary>
        private string type;
        /// <summary>
        /// 类型
        /// </summary>
        public string RecType
        {
            get { return type; }
            set { type = value; }
        }

        
    }
}
