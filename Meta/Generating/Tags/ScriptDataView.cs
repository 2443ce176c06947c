/*
 * Renders one object from an IObjectProvider through an HTML format string. First,
 * PropertyFormating expands property tags. Next, each {js:Name} placeholder becomes a script tag
 * that points at a tag.ashx handler. Finally, TypeFormatting fills the remaining placeholders, and
 * the result is wrapped in BeginTag and EndTag. GetCallbackResult is the handler side of those
 * script tags: it reads the "get" query value and returns that property, or that indexer entry, of
 * an object from CreateInstance. Here CreateInstance returns null, so callbacks yield empty text
 * unless a subclass overrides it.
 */
using System ;
using System.Text.RegularExpressions;
namespace Meta.Generating.Tags
{
    /// <summary>
    /// 数据视图显示，用于显示单个对象的详细内容，适用于实体类的属性操作
    /// </summary>
    public class ScriptDataView : Tag, ICallback
    {
        /// <summary>
        /// Created lazily from the tag attributes by the ObjectProvider getter; assigning
        /// ObjectProvider replaces it.
        /// </summary>
        private IObjectProvider provider;
        /// <summary>
        /// 初始化一个数据视图的实例
        /// </summary>
        /// <param name="expression"></param>
        public ScriptDataView(string expression)
            : base(expression)
        {
        }
        /// <summary>
        /// 初始化数据视图的实例
        /// </summary>
        /// <param name="att">配置属性</param>
        /// <param name="par">显示属性</param>
        public ScriptDataView(string att, string par)
            : base(att, par)
        {
        }

        /// <summary>
        /// 获取或设置当前对象的提供者
        /// </summary>
        public IObjectProvider ObjectProvider
        {
            get
            {
                if (provider == null)
                {
                    provider = new Meta.Portal.Tags.ObjectInfo(_attributes);
                }
                return provider;
            }
            set
            {
                provider = value;
            }
        }
        /// <summary>
        /// 生成实现回归客户端代码的页面网址，必须使用有效的网址
        /// </summary>
        /// <returns>回归客户端代码的页面网址，必须使用有效的网址</returns>
        protected virtual string PostBackUrl()
        {
            GeneratConfig conf = GeneratConfig.GetConfig();

            if (conf.AbsolutePath)
                return "http://" + conf.SiteUrl + "/tag.ashx?tag=js";
            else
                return "tag.ashx?tag=js";
        }
        /// <summary>
        /// 获取当前对象的提供者
        /// </summary>
        /// <returns></returns>
        protected virtual object GetProvider()
        {
            return ObjectProvider.GetObject();
        }

        private string format;
        /// <summary>
        /// 用于控制数据显示外观的Html格式字符串
        /// </summary>
        /// <example>
        ///   &lt;div style=&quot;float:left;display:block;border:solid 1px blue&quot;&gt;
        ///   &lt;h4 class='daset_title'&gt;{News_Subject}&lt;/h4&gt;
        ///   &lt;hr/&gt;
        ///   &lt;div class="data_content"&gt;{News_Content}&lt;/div&gt;
        ///   &lt;div class="dataset_time"&gt;{News_AddTime}&lt;/div&gt;
        ///   &lt;/div&gt;
        /// </example>
        public string Format
        {
            get
            {
                // The "format" attribute is read first, and the default attribute is used when
                // that is null or empty. A remaining null is returned as "", so callers never see
                // null.
                if (format == null)
                {
                    format = _attributes["format"];
                }
                if (string.IsNullOrEmpty(format))
                {
                    format = _attributes.GetDefaultAttribute;
                }
                if (format != null)
                    return format;
                else
                    return "";
            }
            set
            {
                format = value;
            }
        }
        /// <summary>
        /// 反馈数据视图
        /// </summary>
        /// <returns></returns>
        public override string RenderContents()
        {
            try
            {
                object provider = GetProvider();//获取数据提供对象
                // With no data object, the raw format is returned without BeginTag or EndTag.
                if (provider == null) return Format;

                // Property tags are expanded first, and the result is stored back into Format, so
                // the placeholder scan below works on the expanded text.
                Format = new PropertyFormating(this, GetProvider(), Format).ToString();
                string content = BeginTag;

                // A placeholder is braces whose content starts with a character from the listed
                // ranges. The lazy match ends at the first "}".
                string pt2 = "\\{(?<value>[一-龥A-Za-z_]+?.*?)\\}";
                Regex reg = new Regex(pt2, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                Match filed = reg.Match(format);
                string val, postUrl, src;
                string newformat = Format;
                for (; filed.Success; filed = filed.NextMatch())
                {
                    val = filed.Groups["value"].Value;
                    // Only content longer than three characters that starts with "js:", ignoring
                    // case, is handled here. For example, "{js:Title}" gives val "js:Title" and
                    // get=Title. Other placeholders are left for TypeFormatting.
                    if (val.Length > 3 && val.Substring(0, 3).ToLower() == "js:")
                    {
                        postUrl = PostBackUrl();
                        // A "?" anywhere after the first character means "&" is appended,
                        // otherwise "?". Both URLs built in this class contain "?", so they get
                        // "&". An override that returns one character or fewer gets no separator
                        // at all.
                        if (postUrl.Length > 1)
                        {
                            if (postUrl.IndexOf("?") > 0)
                            {
                                postUrl += "&";
                            }
                            else
                            {
                                postUrl += "?";
                            }
                        }
                        // The key parameter carries this type's assembly-qualified name, encoded
                        // by DynamicCreater.DESEncode, and get carries the name after "js:".
                        // Replace swaps every copy of the same placeholder text.
                        src = "<script src='" + postUrl + "key=" + DynamicCreater.DESEncode(this.GetType().AssemblyQualifiedName) + "&get=" + val.Substring(3) + "' type='text/javascript'></script>";
                        newformat = newformat.Replace(filed.Value, src);
                    }
                }
                content += Meta.Formatting.TypeFormatting.Format(provider, newformat);
                content += EndTag;
                // Because BeginTag and EndTag are always added, NoneText is used only when all
                // three parts are empty.
                if (string.IsNullOrEmpty(content))
                    content = NoneText;
                return content;
            }
            catch (System.Exception ex)
            {
                // Any failure is returned as an HTML comment that holds the exception text, so the
                // page still renders.
                return "<!--" + ex.ToString() + "-->";
            }
        }
        /// <summary>
        /// 返回回归请求的结果
        /// </summary>
        /// <returns></returns>
        public string GetCallbackResult(System.Web.HttpRequest request)
        {
            // The lookup order is as follows. First comes a public instance property named by
            // "get", ignoring case, returned as its ToString, or "" when its value is null. Next
            // comes a public "Item" indexer called with the key as a string. An exception from
            // that indexer returns the key itself, and a missing indexer returns null. A null
            // instance or an empty key returns "".
            string result = "";
            object instance = CreateInstance(request);
            string key = request.QueryString["get"];
            if (instance != null && !string.IsNullOrEmpty(key))
            {
                System.Type t = instance.GetType();
                System.Reflection.PropertyInfo property = t.GetProperty(key, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance);
                if (property != null)
                {
                    object value = property.GetValue(instance, null);
                    if (value != null)
                        return value.ToString();
                }
                else
                {
                    property = t.GetProperty("Item", System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance);
                    if (property != null)
                    {
                        try
                        {
                            object value = property.GetValue(instance, new object[] { key });
                            if (value != null)
                                return value.ToString();
                        }
                        catch
                        {
                            return key;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 使用编译缓存功能时，用于创建视图需要实例化的对象
        /// </summary>
        /// <returns></returns>
        protected virtual object CreateInstance(System.Web.HttpRequest request)
        {
            // Subclasses override this to supply the object whose members GetCallbackResult reads.
            return null;
        }
    }
}
