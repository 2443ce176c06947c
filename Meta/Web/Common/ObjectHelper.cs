/*
 * Reads the view and find attributes declared directly on a property, supplying defaults when none
 * is present, and converts loosely typed values to integers.
 */
using System;
using System.Reflection;

namespace Meta.Web.Common
{
    public class ObjectHelper
    {
        public static ViewAttribute GetView(PropertyInfo info)
        {
            Attribute[] attributes = Attribute.GetCustomAttributes(info, false);
            foreach (Attribute attribute in attributes)
            {
                // Only the exact ViewAttribute type matches, so subclasses are skipped. With no
                // match, a ViewAttribute built from true, the property name and an empty string is
                // returned.
                if (attribute.GetType() == typeof(ViewAttribute))
                {
                    return attribute as ViewAttribute;
                }
            }
            return new ViewAttribute(true, info.Name, "");
        }

        public static FindAttribute GetFind(PropertyInfo info)
        {
            Attribute[] attributes = Attribute.GetCustomAttributes(info, false);
            foreach (Attribute attribute in attributes)
            {
                if (attribute.GetType() == typeof(FindAttribute))
                {
                    return attribute as FindAttribute;
                }
            }
            return new FindAttribute(false);
        }

        /// <summary>
        /// Converts Datatype to Int32
        /// </summary>
        /// <param name="o"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public static int ToInt(object o, int defvalue)
        {
            try
            {
                // Parses the value's string form: "42" gives 42, while null, "4.2" or an
                // out-of-range number gives defvalue.
                if (o == null)
                    return defvalue;
                return int.Parse(o.ToString());
            }
            catch
            {
                return defvalue;
            }
        }

        public static int ToInt(object o)
        {
            // Uses -1 as the default when conversion fails.
            return ObjectHelper.ToInt(o, -1);
        }
    }
}
