/*
 * Converts the text attribute to a system type named by the type attribute and, when a format is
 * given, renders it through that type's ToString(string) method. If the type cannot be resolved or
 * the text cannot be parsed, the original text is returned.
 */
using System; 
using System.Reflection;
using System.Data.Common;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Formatting;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;


namespace Meta.Contents.Tags
{
    /// <summary>
    /// 内容格式化
    /// </summary>
	public class Format : Tag
	{
        public Format():base(""){}
        public Format(string expression):base(expression){}
        public Format(string att, string par) : base(att, par) { }


        /// <summary>
        /// 解析数据并返回结果
        /// </summary>
        /// <returns>解析结果</returns>
        public override string RenderContents()
        {
            string text = Attributes["text"];
            string type = Attributes["type"];
            string format = Attributes["format"];

            // The lookup prefixes "system." and ignores case, so a type of "decimal" or "DateTime"
            // resolves. A name such as "int" resolves to nothing, and the text comes back
            // unchanged.
            Type rType = Type.GetType("system." + type, false, true);

            if (rType != null)
            {
                object o;
                try
                {
                    o = Convert.ChangeType(text, rType);
                }
                catch (FormatException)
                {
                    // Only a FormatException falls back to the raw text.
                    return text;
                }
                if (o != null)
                {
                    if (!string.IsNullOrEmpty(format))
                    {
                        // ToString(string) is found by reflection so that any convertible type can
                        // be formatted. For example, type decimal, text "3.5" and format "0.00"
                        // give "3.50". A type without that overload ignores the format.
                        MethodInfo mi = o.GetType().GetMethod("ToString", new Type[] { typeof(string) });

                        if (mi != null)
                        {
                            o = mi.Invoke(o, new object[] { format });
                        }
                    }
                    return o.ToString();
                }
            }
            return text;

        }
	}
}
