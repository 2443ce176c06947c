/*
 * Holds one link record (title, address, image, description, group, sort position, traffic count
 * and enabled flag) as a Data.BaseObject whose properties carry Data.Property attributes.
 * Valiadate decides whether an operation on it is allowed by asking Meta.Passport.Permissions
 * about the plugin's permission ID together with the shared static OperateId.
 */
namespace Meta.Plugin
{
    /// <summary>
    /// 链接类
    /// </summary>
    public class Link : Data.BaseObject
    {
        
        /// <summary>
        /// 操作编号
        /// </summary>
        public static int OperateId = 1;

        /// <summary>
        /// EntityCode is a public static field rather than a constant, so any caller can reassign
        /// it for every Link at once; OperateId above behaves the same way, and Valiadate reads it
        /// on every call.
        /// </summary>
        public static string EntityCode = "link";

        private int id;
        private string title;
        private string url;
        private string imageUrl;
        private string description;
        private int groupId;
        private int sortOrder;
        private int traffic;
        private bool enable;


        ///<summary>
        ///ID
        ///</summary>
        [Data.Property(true, true, "ID")]
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        ///<summary>
        ///$Title
        ///</summary>
        [Data.Property("$Title", true, "", 120)]
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        ///<summary>
        ///URL
        ///</summary>
        [Data.Property("URL", true, "", 180)]
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        /// <summary>
        /// ImageUrl, Description, SortOrder and Traffic use the three-boolean form of
        /// Data.Property, unlike the titled properties, which pass a label, a flag, a string and a
        /// number.
        /// </summary>
        [Data.Property(false, false, true)]
        public string ImageUrl
        {
            get { return this.imageUrl; }
            set { this.imageUrl = value; }
        }

        [Data.Property(false, false, true)]
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        ///<summary>
        ///$Group
        ///</summary>
        [Data.Property("$Group", true, "linkgroup", 80)]
        public int GroupId
        {
            // Of the titled properties, GroupId is the only one whose attribute passes a non-empty
            // third argument ("linkgroup").
            get { return this.groupId; }
            set { this.groupId = value; }
        }

        [Data.Property(false, false, true)]
        public int SortOrder
        {
            get { return this.sortOrder; }
            set { this.sortOrder = value; }
        }

        [Data.Property(false, false, true)]
        public int Traffic
        {
            get { return this.traffic; }
            set { this.traffic = value; }
        }

        ///<summary>
        ///$Enabled
        ///</summary>
        [Data.Property("$Enabled", true, "", 30)]
        public bool Enable
        {
            get { return this.enable; }
            set { this.enable = value; }
        }


        /// <summary>
        /// 检验权限
        /// </summary>
        public override bool Valiadate()
        {
            // The result depends only on the static OperateId and PluginHelper.PermissionID, never
            // on this instance's field values.
            return Meta.Passport.Permissions.Validate(Meta.Plugin.PluginHelper.PermissionID, Link.OperateId);
        }
    }
}
