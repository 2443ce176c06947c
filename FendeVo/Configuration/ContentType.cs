/*
 * Describes one content model read from XML configuration: its code, display name, entry URL,
 * implementing assembly and namespace, owned controls and pages, permissions and content menu. Two
 * entries are equal when their Code matches. GetCultureName turns a "$"-prefixed name into a
 * localized resource string, and Type resolves the implementing class by combining Namespace, Code
 * and Assembly.
 */
using System;
using System.Text;
using System.Reflection;
using System.Xml.Serialization;

using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace FendeVo.Configuration
{
    /// <summary>
    /// 模型.
    /// </summary>
    [Serializable]
    public class ContentType
    {
        /// <summary>
        /// String fields start empty rather than null so the getters and GetCultureName can read
        /// them before any value is set. Enable starts true, so an entry whose XML omits the
        /// attribute is enabled.
        /// </summary>
        private string code = "";
        private string name = "";
        private string url = "";
        private string assembly = "";
        private string space = "";
        private string controls = "";
        private string pages = "";
        private bool enable = true;
        private int id;
        private CMSPermission[] permissions;
        private CommandItemCollection contentMenu;
        /// <summary>
        /// 是否可用
        /// </summary>
        [XmlAttribute("Enable")]
        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        /// <summary>
        /// 类别ID标识.不能与系统内部功能模块标识重复
        /// </summary>
        [XmlAttribute("ID")]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 模块名称.如果要显示为本地资源,请在前面加上字符"$"
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 系统控件.使用"|"分割.如"controls/ad.ascx|controls/poll.ascx"
        /// </summary>
        [XmlAttribute("Controls")]
        public string Controls
        {
            get { return controls; }
            set { controls = value; }
        }
        /// <summary>
        /// 系统页面.使用"|"分割.如"backstage/default.aspx|backstage/main.aspx"
        /// </summary>
        [XmlAttribute("Pages")]
        public string Pages
        {
            get { return pages; }
            set { pages = value; }
        }
        /// <summary>
        /// 模块代码.
        /// </summary>
        [XmlAttribute("Code")]
        public string Code
        {
            get { return code; }
            set { code = value; }
        }


        /// <summary>
        /// 模型连接地址.使用"~/"起头.如:"~/module/default.aspx".
        /// 一般默认连接到模块的default.aspx文件.
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            // A "^" in the stored value stands for "&", so a query string can sit in the XML
            // attribute. For example, "~/m/list.aspx?a=1^b=2" comes back as
            // "~/m/list.aspx?a=1&b=2". Null or empty gives "".
            get 
            {
                if (string.IsNullOrEmpty(url))
                {
                    return "";
                }
                return url.Replace("^", "&"); 
            }
            set { url = value; }
        }
        /// <summary>
        /// 模型程序集.如果模块需要通过外部接口来实现功能,需要指定程序集.!
        /// </summary>
        [XmlAttribute("Assembly")]
        public string Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }
        /// <summary>
        /// 命名空间.
        /// </summary>
        [XmlAttribute("Namespace")]
        public string Namespace
        {
            get { return space; }
            set { space = value; }
        }

        [XmlArray("Permissions")]
        public CMSPermission[] Permissions
        {
            get { return permissions; }
            set { permissions = value; }
        }

        [XmlArray("ContentMenu")]
        public CommandItemCollection ContentMenu
        {
            get { return contentMenu; }
            set { contentMenu = value; }
        }

        /// <summary>
        /// 获得本地化的名字.
        /// </summary>
        public string GetCultureName
        {
            get
            {
                // Only a leading "$" marks a resource key: "$ArticleName" is looked up as
                // "ArticleName", while any other name is returned unchanged. Name must not be set
                // to null, or Length throws here.
                if (name.Length > 0 && name[0] == '$')
                {
                    return MContext.GetString(name.Substring(1));
                }
                return name;
            }
        }

        public bool HasMenu
        {
            // True only when a menu collection exists and holds at least one item.
            get { return ContentMenu != null && ContentMenu.Count > 0; }
        }

        /// <summary>
        /// Equality uses Code alone, so entries with different names or URLs but the same code
        /// compare equal; null or a non-ContentType argument is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ContentType m = obj as ContentType;
            if (m == null)
            {
                return false;
            }
            return m.Code == Code;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Builds an assembly-qualified name: Namespace "A.B", Code "Article" and Assembly "A.B"
        /// give "A.B.Article,A.B". Type.GetType returns null when that type can't be found.
        /// </summary>
        public Type Type
        {
            get
            {
                string typeName = Namespace + "." + Code;
                string p = typeName + "," + Assembly;
                return Type.GetType(p);
            }
        }
    }
}
