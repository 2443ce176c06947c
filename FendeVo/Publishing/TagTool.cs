/*
 * Helpers over the tag configuration: they list the registered TagRegister entries, find
 * interpreter types in a namespace of an assembly, and check whether a tag prefix is registered.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Portal;
using Meta.Portal.Tags;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.UI;


namespace FendeVo.Publishing
{
    public class TagTool
    {
        /// <summary>
        /// Collects the values of the TagConfig hashtable in hashtable order; a value that is not a
        /// TagRegister becomes a null entry because of the "as" cast.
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

        internal static Type[] GetTagTypes(Assembly a, string nameSpace)
        {
            List<Type> lst = new List<Type>();
            Type[] tyies = a.GetTypes();
            foreach (Type ty in tyies)
            {
                // The namespace match ignores case, and the type must implement an interface whose
                // full name is that of IInterpreter.
                if (ty.Namespace.ToLower() == nameSpace.ToLower() && ty.GetInterface(typeof(IInterpreter).FullName) != null)
                {
                    lst.Add(ty);
                }
            }
            return lst.ToArray();
        }

        internal static bool TagExist(string tgPrefix)
        {
            // A null or empty prefix is never registered; the comparison ignores case, so "CMS"
            // matches "cms", and entries without a prefix are skipped.
            if (string.IsNullOrEmpty(tgPrefix)) return false;
            TagRegister[] trs =GetTagAssemblys();
            foreach (TagRegister tr in trs)
            {
                if ( !string.IsNullOrEmpty(tr.TagPrefix) && tr.TagPrefix.ToLower() == tgPrefix.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
