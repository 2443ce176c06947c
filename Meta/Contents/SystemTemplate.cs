/*
 * Renders a template string against a state object, then strips HTML comments from the output. The
 * Template is built by reflection through its non-public static New method.
 */
using System;
using Meta;
using System.Text.RegularExpressions;


namespace Meta.Contents
{
    public class SystemTemplate
    {
        /// <summary>
        /// 系统解析器
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public static string Parser(string temp, object state)
        {
            Type t = typeof(Meta.Generating.Template);
            // The order follows New's parameters: an empty string first, then the template text.
            object[] args = new object[] { "", temp };
            System.Reflection.BindingFlags binding = System.Reflection.BindingFlags.InvokeMethod |
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly |
            System.Reflection.BindingFlags.NonPublic;
            Meta.Generating.Template tpl = (Meta.Generating.Template)t.InvokeMember("New", binding, null, null, args);
            tpl.CurrentData = state;
            string result = tpl.Render();
            if (!string.IsNullOrEmpty(result))
            {
                // Singleline lets the dot cross newlines, so multi-line comments are removed. The
                // lazy .*? stops at the first "-->", so "<!--a-->x<!--b-->" leaves "x".
                result = Regex.Replace(result, "<!--.*?-->", "", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
            }
            return result;
        }
    }
}
