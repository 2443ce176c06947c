/*
 * Reflection helpers that describe a method for editing. One returns the method's parameter names
 * along with its description, and the other returns the browsable properties of what it returns,
 * each paired with its description.
 */
using System;

using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;

namespace Meta.Portal
{
    public class TypeInfo
    {
        public static string[] GetParameters(Type otype, string method,ref string description)
        {
            // GetMethod matches the name exactly and throws AmbiguousMatchException when the name
            // is overloaded.
            MethodInfo mo = otype.GetMethod(method);
            Attribute[] attrs = Attribute.GetCustomAttributes(mo, false);  
            foreach(Attribute attr in attrs) 
            {
                // Only an exact DescriptionAttribute counts. description keeps its incoming value
                // when there is none.
                if (attr.GetType() == typeof(DescriptionAttribute))
                {
                    description = ((DescriptionAttribute)attr).Description;
                    break;
                }
            }
            ParameterInfo[] parameters = mo.GetParameters();
            string[] args = new string[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Names come back in declaration order; these are the names ObjectInfo.GetObject
                // looks up among tag attributes.
                args[i] = parameters[i].Name;
            }
            return args;
        }

        public static string[] GetProperties(Type otype, string method,ref string[] description)
        {
            MethodInfo mo = otype.GetMethod(method);
            Type t = mo.ReturnType;
            
            // For a List<T> return type the element type is used.
            // 'System.Collections.Generic.List`1[[Ns.Item, Asm, ...]]' is stripped to 'Ns.Item,
            // Asm, ...' and resolved with Type.GetType.
            if (t.FullName.Length > 31 && t.FullName.Substring(0, 31) == "System.Collections.Generic.List")
            {
                string s = t.FullName;
                s = s.Replace("System.Collections.Generic.List`1[[", "");
                s = s.Replace("]]", "");
                t = Type.GetType(s);
            }
            
            List<string> list = new List<string>();
            PropertyInfo[] propertyInfos = t.GetProperties();
            bool browsable = true;
            List<string> decretions = new List<string>();

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                // Each property starts browsable with no description, and [Browsable(false)] drops
                // it. The two result arrays stay index-aligned, with "" where no description
                // exists.
                browsable = true;
                string decretion = "";
                Attribute[] attrs = Attribute.GetCustomAttributes(propertyInfo, false);
                foreach (Attribute attr in attrs)
                {
                    if (attr.GetType() == typeof(BrowsableAttribute))
                    {
                        browsable = ((BrowsableAttribute)attr).Browsable;
                    }
                    else if (attr.GetType() == typeof(DescriptionAttribute))
                    {
                        decretion = ((DescriptionAttribute)attr).Description;
                    }
                }
                if (browsable)
                {
                    list.Add(propertyInfo.Name);
                    decretions.Add(decretion);
                }
            }

            description = decretions.ToArray();
            return list.ToArray();
        }
        
    }
}
