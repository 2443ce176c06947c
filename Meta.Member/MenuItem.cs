/*
 * Menu entry read from or written to XML by XmlSerializer. Name, Url, ImageUrl, Enabled and
 * UserGroup map to attributes, and Apps maps to an Apps array element. NavigateUrl is read-only,
 * so it is not serialized; it resolves Url through Urls.ResolveUrl on every read.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Xml.Serialization;
using Meta.Passport;

namespace Meta.Member
{
    /// <summary>
    /// 菜单项
    /// </summary>
    [Serializable]
    public class MenuItem
    {

        /// <summary>
        /// Name and Url default to empty strings, while ImageUrl, UserGroup and Apps stay null when
        /// their attribute or element is absent.
        /// </summary>
        private string name = "";

        /// <summary>
        /// 显示名称
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string url = "";
        /// <summary>
        /// 链接
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        private string imageUrl;
        /// <summary>
        /// 图标
        /// </summary>
        [XmlAttribute("ImageUrl")]
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
        /// <summary>
        /// False when the Enabled attribute is missing.
        /// </summary>
        bool enable;
        [XmlAttribute("Enabled")]
        public bool Enabled
        {
            get { return enable; }
            set { enable = value; }
        }
        string ugtype;
        /// <summary>
        /// 可访问的用户组
        /// </summary>
        [XmlAttribute("UserGroup")]
        public string UserGroup
        {
            get { return ugtype; }
            set { ugtype = value; }
        }

        public string NavigateUrl
        {
            get {
                return Urls.ResolveUrl(Url);
            }
        }
        List<AppGroup> apps;
        /// <summary>
        /// 关联的应用
        /// </summary>
        [XmlArray("Apps")]
        public List<AppGroup> Apps
        {
            get { return apps; }
            set { apps = value; }
        }
    }
}
