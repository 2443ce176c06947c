/*
 * Holds one entity definition read from XML attributes, with Code as its identity. Control and
 * Table fall back to Code when left empty. Equality and hashing both use Code alone, so two
 * entities with the same code are equal whatever their other settings. CreateInstance builds an
 * object from the type named in Assembly.
 */
using System;
using System.Xml.Serialization;

namespace Meta.Data
{
    /// <summary>
    /// 数据对象实体
    /// </summary>
	[Serializable]
    public class Entity
    {
        
        private string code = "";

        private string control;
       
        /// <summary>
        /// 控制器名称
        /// </summary>
        [XmlAttribute("Control")]
         public string Control
        {
            // Example: Code "news" with no Control attribute gives a Control of "news".
            get { return string.IsNullOrEmpty(control) ? Code : control; }
            set { control = value; }
        }

        
        private string table = "";
        [XmlAttribute("Table")]
        public string Table
        {
            get { return string.IsNullOrEmpty(table) ? code : table; }
            set { table = value; }
        }

        /// <summary>
        /// Defaults to "id", so a key column name exists even when the ID attribute is absent.
        /// </summary>
        private string id = "id";
        [XmlAttribute("ID")]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        private string name;
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute("Code")]
        public string Code
        {
            get { return code; }
            set { code = value; }
        }


        private string assembly;
        /// <summary>
        /// 程序定义
        /// </summary>
        [XmlAttribute("Assembly")]
        public string Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }


        public override bool Equals(object obj)
        {
            Entity e = obj as Entity;
            if (e == null)
            {
                return false;
            }
            return e.Code == this.Code;
        }
        public override int GetHashCode()
        {
            // A null Code hashes as the empty string, which keeps the hash in step with Equals
            // comparing codes.
            return (this.Code ?? "").GetHashCode();
            
        }

        public object CreateInstance()
        {
            if (string.IsNullOrEmpty(Assembly))
            {
                return null;
            }
            // A name Type.GetType cannot resolve gives null, and Activator.CreateInstance then
            // throws. The resolved type needs a public parameterless constructor.
            Type t = Type.GetType(Assembly);
            return Activator.CreateInstance(t);


            
        }

    }
}
