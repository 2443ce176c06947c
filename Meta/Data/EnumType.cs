/*
 * Dictionary item record with an id, a code, a name, a child flag, an access flag and a
 * description. As a BaseObject it also serves the indexer's method forms, e.g. "url_code" returns
 * Code URL-encoded, because Get finds these properties by their lower-cased names. A plain name
 * such as "code" does not reach these properties through the indexer, which checks only ItemValue
 * and custom properties for it.
 */
using System.Xml.Serialization;
using Meta;
using System.Web;

namespace Meta.Data
{
    /// <summary>
    /// 枚举
    /// </summary>
    public class EnumType : BaseObject
    {
        private int id;

       
        /// <summary>
        /// 获取或设置ID
        /// </summary>
        [Property(false, true, "")]
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        private string code;
        /// <summary>
        /// 获取或设置Code
        /// </summary>
        /// <value>The code.</value>
        [Property(true, false, "")]
        public string Code
        {
            get { return this.code; }
            set { this.code = value; }
        }

       
        private string name;

        /// <summary>
        /// 获取或设置db_Name
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

       
        private bool hasChild;
        public bool HasChild
        {
            get { return hasChild; }
            set { hasChild = value; }
        }

       
        /// <summary>
        /// Starts false until it is set.
        /// </summary>
        private bool access = false;
       
    
        public bool Access
        {
            get {  return access; }
            set { access = value; }
        }


        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }


        
    }
}
