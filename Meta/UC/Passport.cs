/*
 * Describes one third-party login provider as an XML-serializable entry (Name, Type, Assembly,
 * Enable) and loads its implementation by reflection. GetPassportType loads "~/bin/{Assembly}.dll"
 * through MContext.Current.MapPath and finds the Type name in it. GetAssembly creates an instance
 * of that type and returns it as IPassport, or null when the object does not implement the
 * interface.
 */
using Meta.Contents;
using System;
using System.Xml.Serialization;
using System.Reflection;
using Meta.Web;
using Meta;

namespace Meta.UC
{
    [Serializable()]  
    public class Passport
    {
        private string name = "";
        private string type = "";
        private string assembly = "";
        /// <summary>
        /// Enable starts as true, so an entry without the Enable attribute counts as enabled.
        /// </summary>
        private bool enable = true;

        /// <summary>
        /// 第三方登录域名
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        /// <summary>
        /// 第三方登录类型
        /// </summary>
        [XmlAttribute("Type")]
        public string Type
        {
            set { type = value; }
            get { return type; }
        }

        /// <summary>
        /// 第三方登录程序集
        /// </summary>
        [XmlAttribute("Assembly")]
        public string Assembly
        {
            set { assembly = value; }
            get { return assembly; }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        [XmlAttribute("Enable")]
        public bool Enable
        {
            set { enable = value; }
            get { return enable; }
        }

        public Type GetPassportType
        {
            get
            {
                // Each read calls Assembly.LoadFrom and GetType again, and GetType returns null
                // when the type name is not found in the assembly.
                Assembly assembly = System.Reflection.Assembly.LoadFrom(MContext.Current.MapPath("~/bin/" + Assembly + ".dll"));
                return assembly.GetType(Type);
            }
        }

        public IPassport GetAssembly
        {
            get
            {
                return GetPassportType.Assembly.CreateInstance(GetPassportType.FullName) as IPassport;
            }
        }
    }
}
