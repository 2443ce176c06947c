using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// The tag libraries registered in tags.config and the tag types each one holds.
    /// </summary>
    public class TagTool
    {
        /// <summary>
        /// Returns every registered tag library. The order follows Hashtable enumeration, not
        /// registration order.
        /// </summary>
        internal static TagRegister[] GetTagAssemblys()
        {
            Hashtable ht = TagConfig.GetConfig;
            List<TagRegister> tagregs = new List<TagRegister>();
            foreach (string s in ht.Keys)
            {
                tagregs.Add(ht[s] as TagRegister);
            }
            return tagregs.ToArray();
        }

        /// <summary>
        /// The types of the namespace (ignoring case) that implement IInterpreter.
        /// </summary>
        internal static Type[] GetTagTypes(Assembly a, string nameSpace)
        {
            List<Type> lst = new List<Type>();
            foreach (Type ty in a.GetTypes())
            {
                if (ty.Namespace != null && ty.Namespace.ToLower() == nameSpace.ToLower() && ty.GetInterface(typeof(IInterpreter).FullName) != null)
                {
                    lst.Add(ty);
                }
            }
            return lst.ToArray();
        }
    }
}
