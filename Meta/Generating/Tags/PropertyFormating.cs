/*
 * Expands segments of the form <name>fmt</name> inside a format string against one data object.
 * Format runs a regex replace, and PropertyFormat decides each match. A name that matches a public
 * property of the data object, ignoring case, has that property's value rendered as a nested
 * DataList or DataView, with the inner text as its format. A name with an underscore after its
 * first character is tried as a method call with arguments. Any other name keeps its tag, and its
 * inner text is formatted again against the same object. The property lookup table is built on
 * first use and reused by every later match.
 */
using System ;
using System.Collections ;
using Meta.Formatting;

using System.Text.RegularExpressions;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 属性格式化器等
    /// </summary>
    public class PropertyFormating
    {
    #region 所有属性以<name></name>方式包含的属性进行反射调用
        private object dataSource;
        private string formatString;
        private Tag owner;
        /// <summary>
        /// The closing tag must repeat the captured name (\1). The lazy value with Singleline can
        /// span lines and ends at the first matching close tag, so
        /// "&lt;a&gt;&lt;a&gt;x&lt;/a&gt;&lt;/a&gt;" pairs the outer open tag with the inner close
        /// tag.
        /// </summary>
        const string pattern = @"<(?<name>[\w_-]+?)>(?<value>.*?)</\1>";
        private Hashtable propertys;
        public PropertyFormating(Tag tag, object src, string format)
        {
            this.owner = tag;
            this.dataSource = src;
            this.formatString = format;
        }

        /// <summary>
        /// Keys are lowercased property names, so lookups ignore case. A null data source leaves
        /// the table empty, so every name falls through to the method or tag forms.
        /// </summary>
        private Hashtable GetProperties
        {
            get
            {
                if (propertys == null)
                {
                    propertys = new Hashtable();
                    object data = this.dataSource;
                    if (data != null)
                    {
                        System.Reflection.PropertyInfo[] ps = data.GetType().GetProperties();
                        for (int i = 0, k = ps.Length; i < k; i++)
                        {
                            propertys.Add(ps[i].Name.ToLower(), ps[i]);
                        }
                    }
                }
                return propertys;
            }
        }

        private bool InProperties(string name)
        {
            return GetProperties[name.ToLower()] != null;
        }

        /// <summary>
        /// Splits the key at its first underscore into a method name and underscore-separated
        /// arguments, dropping empty parts. For example, "Show_ID_0" calls Show("ID", "0"), and a
        /// hyphen inside an argument becomes an underscore, so "a-b" passes "a_b". Arguments are
        /// always strings, and the method is looked up as a public instance method ignoring case.
        /// </summary>
        private object MetahodValue(string key)
        {
            string pt = @"(?<fun>[^_]+?)_(?<params>.*)";
            Type t = this.dataSource.GetType();
            Match m = Regex.Match(key, pt, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (m.Success)
            {
                string funname = m.Groups["fun"].Value;
                string parm = m.Groups["params"].Value;
                object[] paramvalue = parm.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < paramvalue.Length; i++)
                {
                    paramvalue[i] = paramvalue[i].ToString().Replace("-", "_");
                }
                try
                {
                    return t.InvokeMember(funname, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance, null, this.dataSource, paramvalue);
                }
                catch (Exception ex)
                {
                    // A failed call returns the exception text instead of null, so the caller
                    // renders that text as a view.
                    return ex.ToString();
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A value that TypeInfo.IsList accepts becomes a DataList; any other value becomes a
        /// DataView, with fmt as its format. Each nesting level appends one "@" to the owner's
        /// KeyPrefix, so a child of prefix "x" gets "x@".
        /// </summary>
        private Tag CreateTag(object o, string fmt)
        {
            Tag tag = null;
            if (Meta.Generating.TypeInfo.IsList(o))
            {
                DataList list = new DataList("", fmt);
                list.CurrentData = o;
                tag = list;
            }
            else
            {
                DataView view = new DataView("", fmt);
                view.CurrentData = o;
                tag = view;
            }
            tag.KeyPrefix = owner.KeyPrefix + "@";
            return tag;
        }

        private string PropertyFormat(Match match)
        {
            string name = match.Groups["name"].Value;
            string fmt = match.Groups["value"].Value;
            // A property match is checked before the method form, so a property named like a call
            // wins.
            if (InProperties(name))
            {
                //替换为先替换普通的属性列表
                System.Reflection.PropertyInfo pinfo = GetProperties[name.ToLower()] as System.Reflection.PropertyInfo;
                object o = pinfo.GetValue(dataSource, null);
                Tag tag = CreateTag(o, fmt);
                return tag.Render();
            }
            else
            {
                if (name.IndexOf(":") < 0)
                {
                    //message<Show_ID_0>content</message>
                    if (name.IndexOf('_') > 0)
                    {
                        object o = MetahodValue(name);
                        // When the call returns null, the code falls through to the tag form
                        // below.
                        if (o != null)
                        {
                            Tag tag = CreateTag(o, fmt);
                            return tag.Render();
                        }
                    }
                    //标签式
                    string value = Format(match.Groups["value"].Value);
                    return "<" + name + ">" + value + "</" + name + ">";
                }
                else
                {
                    return match.Value;
                }
            }
        }
        /// <summary>
        /// 格式化指定的值
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string Format(string input)
        {
            try
            {
                // Any exception during replacement, including one thrown from a property getter or
                // a nested render, returns the input unchanged.
                return Regex.Replace(input, pattern, new MatchEvaluator(PropertyFormat), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
            catch
            {
                return input;
            }
        }
        /// <summary>
        /// 返回格式化后的字符串
        /// </summary>
        /// <returns></returns>
        public string Format()
        {
            return Format(formatString);
        }

        public override string ToString()
        {
            return this.Format();
        }
    }
#endregion
}
