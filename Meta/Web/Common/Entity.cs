/*
 * Describes one configured entity: its code, display name, table, form control, permission id and
 * the "Type,AssemblyFile" string used to load its type. The properties map to XML attributes for
 * EntityConfig's deserializer. Identity rests on Code alone, and GetAssemblyType resolves and
 * caches the type.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace Meta.Web.Common
{
    [Serializable]
    public class Entity
    {
        [XmlAttribute("Control")]
        public string Control
        {
            // Falls back to Code when no Control attribute is set, so an entity whose form is
            // named after its code needs no Control value.
            get { 
                if( !string.IsNullOrEmpty(control))
                {
                    return control;
                }
                return code;
            }
            set { control = value; }
        }

        [XmlAttribute("Table")]
        public string Table
        {
            get { return table; }
            set { table = value; }
        }
	

        [XmlAttribute("Code")]
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        [XmlAttribute("Assembly")]
        public string Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string code = "";
        private string name = "";
        private string table = "";
        private string assembly;

        private string control;

        private int permissionId;

         [XmlAttribute("PermissionId")]
        public int PermissionId
        {
            get { return permissionId; }
            set { permissionId = value; }
        }
	
        public override bool Equals(object obj)
        {
            Entity entity = obj as Entity;
            if (entity == null)
            {
                return false;
            }

            // The comparison is case-sensitive here, unlike EntityConfig.FindNode, which
            // lower-cases both sides.
            return entity.Code == Code;
        }

        public override int GetHashCode()
        {
            // Hashes Code, which matches Equals; a null Code hashes as the empty string.
            return (Code ?? "").GetHashCode();
        }

        public Type GetAssemblyType()
        {
            if (string.IsNullOrEmpty(Assembly))
            {
                return null;
            }

            // The resolved Type is cached under the whole Assembly string, so later calls with the
            // same string are served from MCache while the entry remains.
            Type result = MCache.Get(Assembly) as Type;
            if (result == null)
            {
                // Assembly holds "TypeName,FileName": "A.B,Lib" loads ~/bin/Lib.dll and asks it
                // for type A.B, and any parts after the second are ignored.
                string[] items = Assembly.Split(new char[] { ',' });
                if (items == null || items.Length < 2)
                {
                    throw new Exception("Assembly配置错误!");
                }

                try
                {
                    System.Reflection.Assembly assemblyObj = System.Reflection.Assembly.LoadFrom(MContext.Current.MapPath("~/bin/" + items[1] + ".dll"));
                    result = assemblyObj.GetType(items[0]);
                    MCache.Max(Assembly, result);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return result;
        }
    }
}
