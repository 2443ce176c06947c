/*
 * Describes one system module read from XML configuration: code, display name, link URL,
 * permission settings, commands, and the controls, pages and assembly it brings. It mirrors
 * ContentType, but it returns Url exactly as stored and adds ShowPermission and PermissionID.
 * Equality is by Code, and a "$"-prefixed name is looked up as a localized resource.
 */
using System;
using System.Xml.Serialization;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace FendeVo.Configuration
{
    [Serializable]
    public class Module
    {
        /// <summary>
        /// String fields default to empty, so GetCultureName and the getters work on a freshly
        /// created or partly deserialized entry.
        /// </summary>
        private string code = "";
        private string name = "";
        private string url = "";
        private string assembly = "";
        private string controls = "";
        private string pages = "";
        /// <summary>
        /// XmlSerializer keeps these initial values for missing attributes, so an entry without
        /// ShowPermission or Enable in its XML is shown and enabled.
        /// </summary>
        private bool showPermission = true;
        private int permissionID;
        private bool enable = true;
        private CMSPermission[] permissions;
        private CommandItemCollection commands;

        /// <summary>
        /// 是否显示权限
        /// </summary>
        [XmlAttribute("ShowPermission")]
        public bool ShowPermission
        {
            get { return showPermission; }
            set { showPermission = value; }
        }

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
        /// 模块代码.
        /// </summary>
        [XmlAttribute("Code")]
        public string Code
        {
            get { return code; }
            set { code = value; }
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
        /// 模块链接地址.使用"~/"起头.如:"~/module/default.aspx".
        /// 一般默认连接到模块的default.aspx文件.
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        [XmlAttribute("PermissionID")]
        public int PermissionID
        {
            get { return permissionID; }
            set { permissionID = value; }
        }


        [XmlArray("Permissions")]
        public CMSPermission[] Permissions
        {
            get { return permissions; }
            set { permissions = value; }
        }

        [XmlArray("Commands")]
        public CommandItemCollection Commands
        {
            get { return commands; }
            set { commands = value; }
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
        /// 模块接口.如果模块需要通过外部接口来实现功能,需要指定模块接口.
        /// </summary>
        [XmlAttribute("Assembly")]
        public string Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }
        /// <summary>
        /// 获得本地化的模块名字.
        /// </summary>
        public string GetCultureName
        {
            get
            {
                // "$Poll" is resolved through MContext.GetString("Poll"); a name without a leading
                // "$" is returned unchanged, and a null Name would throw.
                if (name.Length > 0 && name[0] == '$')
                {
                    return MContext.GetString(name.Substring(1));
                }
                return name;
            }
        }

        /// <summary>
        /// True only when a command collection is present and holds at least one entry.
        /// </summary>
        public bool HasCommand
        {
            get { return Commands != null && Commands.Count > 0; }
        }

        /// <summary>
        /// Compares Code only, so two entries with the same code but different URLs or assemblies
        /// are equal; any non-Module argument, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            Module m = obj as Module;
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
    }
}
