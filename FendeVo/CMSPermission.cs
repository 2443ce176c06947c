/*
 * Permission record that pairs a name with a numeric id; XML serialization writes these as the
 * Name and PermId attributes through the public properties.
 */
using System;
using System.Xml;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal;
using System.Web;
using System.Xml.Serialization;
using System.Security.Permissions;


namespace FendeVo
{
    /// <summary>
    /// CMS权限定义
    /// </summary>
    [Serializable]
    public class CMSPermission : IPermission
    {
        /// <summary>
        /// 权限名称
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        string name;
        /// <summary>
        /// Backs PermId; the XML attribute names come from the properties, not from these field
        /// names.
        /// </summary>
        int id;
        /// <summary>
        /// 构造方法
        /// </summary>
        public CMSPermission(string n, int pid)
        {
            // The argument order is name first, then id.
            id = pid;
            name = n;
        }

        /// <summary>
        /// 空构造方法
        /// </summary>
        public CMSPermission()
        {
        }
        /// <summary>
        /// 权限Id
        /// </summary>
        [XmlAttribute("PermId")]
        public int PermId
        {
            get { return id; }
            set { id = value; }
        }
    }


}
