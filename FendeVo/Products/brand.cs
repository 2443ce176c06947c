/*
 * Brand record edited by BrandEditor and saved through Brands. Besides plain properties, it
 * implements IContent: ID mirrors BrandId, IsApprove is always true, and PageName is derived from
 * the id. GroupText resolves the group id to its enumeration text. The numeric sort, group, parent
 * and order fields start at -1, which BrandEditor reads as "not set" (for example ParentId > -1
 * means a child brand).
 */
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Portal.Channels;

namespace FendeVo.Products
{
    public class Brand : IContent
    {
        private int brandId;
        private string name;
        private string homepage;
        private string logofile;
        private string images;
        /// <summary>
        /// -1 marks "none"; BrandEditor overwrites sort and group from the parent for child brands.
        /// </summary>
        private int sortid = -1;
        private int groupId = -1;
        private int parentId = -1;
        private string description;
        private string color;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private string recommends = "";
        private int sortorder = -1;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public int BrandId
        {
            get { return brandId; }
            set { brandId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        public int SortId
        {
            get { return sortid; }
            set { sortid = value; }
        }

        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        public string HomePage
        {
            get { return homepage; }
            set { homepage = value; }
        }

        public string Logofile
        {
            get { return logofile; }
            set { logofile = value; }
        }

        public string Images
        {
            get { return images; }
            set { images = value; }
        }

        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }
        public string Color
        {
            get { return color; }
            set { color = value; }
        }
        public string Recommends
        {
            get { return recommends; }
            set { recommends = value; }
        }
        public int SortOrder
        {
            get { return sortorder; }
            set { sortorder = value; }
        }
        #region "IContent 成员"
        public int ID
        {
            get { return brandId; }
        }
        public bool IsApprove
        {
            // Every brand reports itself approved.
            get { return true; }
        }
        public string PageName
        {
            get
            {
                // Static page name built from the id, e.g. brandId 12 gives "brand_12.html".
                return "brand_" + brandId + ".html";
            }
        }
        private string pageUrl;

        public string PageUrl
        {
            get { return pageUrl; }
            set { pageUrl = value; }
        }

        #endregion

        public Brand()
        {
        }


        /// <summary>
        /// Passed to Permissions.AccessCheck by BrandEditor for every brand permission check.
        /// </summary>
        public static int PermissionID = 10000;

        public string GroupText
        {
            get
            {
                // Returns an empty string when no enumeration item matches groupId.
                EnumItem item = Enumerations.GetEnumItem(groupId);
                if (item != null) return item.Text;
                return "";
            }
        }
    }
}
