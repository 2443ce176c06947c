/*
 * Holds one tag-prefix registration read from an XML configuration node: the assembly name, the
 * namespace and the prefix. GetAssembly loads that assembly from the web application's bin folder
 * on its first call and reuses it afterwards.
 */
using System;
using System.Reflection;

namespace Meta.Portal.Tags
{
    public class TagRegister
    {
        private string assembly = "";

        private string nameSpace = "";

        private string tagPrefix = "";

        private Assembly assem;

        public TagRegister()
        {
        }

        public TagRegister(System.Xml.XmlNode node)
        {
            #region init

            // Attribute names are case-sensitive. A node missing Assembly, Namespace or TagPrefix
            // makes the indexer return null, and the .Value call then throws, which is replaced by
            // a generic exception.
            try
            {
                assembly = node.Attributes["Assembly"].Value;
                nameSpace = node.Attributes["Namespace"].Value;
                tagPrefix = node.Attributes["TagPrefix"].Value;
            }
            catch
            {
                throw new Exception("confogfile error");
            }

            #endregion
        }

        public string Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }

        public string NameSpace
        {
            get { return nameSpace; }
            set { nameSpace = value; }
        }

        public string TagPrefix
        {
            get { return tagPrefix; }
            set { tagPrefix = value; }
        }

        public Assembly GetAssembly()
        {
            // The path is built from the Assembly name: Assembly Foo.Tags loads
            // ~/bin/Foo.Tags.dll.
            if (assem == null)
                assem = System.Reflection.Assembly.LoadFrom(Meta.MContext.Current.MapPath("~/bin/" + Assembly + ".dll"));
            return assem;
        }
    }
}
