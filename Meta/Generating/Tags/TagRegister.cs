/*
 * Holds one tag registration read from a configuration node. It stores the assembly name,
 * namespace and tag prefix that TagCreater joins into type names such as Namespace.Name,Assembly.
 */
using System;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Web;

namespace Meta.Generating.Tags
{
    public class TagRegister
    {
        private Assembly assem;
        private string assembly = "";

        public string Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }
        private string nameSpace = "";

        public string NameSpace
        {
            get { return nameSpace; }
            set { nameSpace = value; }
        }
        private string tagPrefix = "";

        public string TagPrefix
        {
            get { return tagPrefix; }
            set { tagPrefix = value; }
        }

        public TagRegister() { }
        public TagRegister(XmlNode node)
        {
            // If any of the three attributes is missing, the indexer returns null and the Value
            // access fails. That failure is rethrown as a generic exception.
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
        }

        public Assembly GetAssembly()
        {
            // The assembly is loaded from ~/bin once and cached. If the file is absent the result
            // is null, and the next call tries again.
            if (assem == null)
            {
                string file = MContext.MapPath("~/bin/" + Assembly + ".dll");
                if (System.IO.File.Exists(file)) assem = System.Reflection.Assembly.LoadFrom(file);
            }
            return assem;
        }
    }
}
