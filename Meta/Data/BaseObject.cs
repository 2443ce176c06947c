/*
 * Base for data records that return values by name through a string indexer, which tries a
 * method-call form first, then a subclass hook, then a bag of custom properties. Assigning Fields
 * parses serialized text into that bag once, and the indexer setter writes to it directly. A name
 * of the form "fun_arg1_arg2" is resolved by reflection into a call of a public instance method
 * such as I, T, R, P, F or URL. Each of those reads its value through Get, which looks in a cached
 * property list first and then in the same bag. Subclasses can override ItemValue and the
 * validation and update hooks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Web;
using System.Collections.Specialized;
using Meta;

namespace Meta.Data
{
    /// <summary>
    /// 数据对象基类
    /// </summary>
	[Serializable]
    public abstract class BaseObject
    {
       
        /// <summary>
        /// Custom values, filled from Fields through SerializationHelper and by the indexer setter,
        /// and read last by both the indexer and Get.
        /// </summary>
        protected NameValueCollection customProperties = new NameValueCollection();

        protected string fields;
        /// <summary>
        /// Set once the first non-empty Fields value is parsed, so later assignments change only
        /// the stored text, not customProperties.
        /// </summary>
        private bool isLoad = false;

        /// <summary>
        /// Property list of the runtime type, fetched on the first Get call and reused for the
        /// object's lifetime.
        /// </summary>
        private PropertyInfo[] pros;

        /// <summary>
        /// 序列化的字段
        /// </summary>
        [Property(false, false,false)]
        public virtual string Fields
        {
            get { return fields; }
            set
            {
                fields = value;
                // Parsing happens on assignment, so values from the text can be read as soon as
                // Fields is set.
                LoadFields();
            }
        }

        private void LoadFields()
        {
            // Null or empty text is not parsed and leaves isLoad false, so a later non-empty value
            // will still be read.
            if (!isLoad && !string.IsNullOrEmpty(fields))
            {
                SerializationHelper.TextPropertySerializer(fields, customProperties);
                isLoad = true;
            }

        }

        /// <summary>
        /// 获取或设置自定义属性值
        /// </summary>
        /// <param name="name">属性名称</param>
        /// <returns></returns>
        [Property(false, false, false)]
        public virtual string this[string name]
        {
            
            get
            {
                // An empty or null name yields "" rather than null.
                if (string.IsNullOrEmpty(name))
                {
                    return "";
                }
                // Lowering the name matches how Get compares against lower-cased property names
                // and how the setter stores lower-case keys.
                name = name.ToLower();
                string value = null;
                // A name with an underscore after its first character is tried as a method call,
                // e.g. "t_categoryid" calls T("categoryid"); a leading underscore skips this step.
                if (name.IndexOf('_') > 0) 
                {
                    value = ItemValueByMetahod(name);
                }
                // Only a null result falls through; an empty string from a method call or from
                // ItemValue is returned as it is.
                if ( value == null)
                {
                    value =  ItemValue(name);
                    
                }             
                if ( value == null)
                {
                    value= customProperties[name];
                    
                }
                return value;
            }
            set
            {
                // Keys are lowered here so the getter, which also lowers the name, finds them
                // whatever case the caller used.
                customProperties[name.ToLower()] = value;
            }
        }

        /// <summary>
        /// 自定义属性名称集合
        /// </summary>
        [Property(false, false, false)]
        public NameValueCollection.KeysCollection Keys
        {
            get { return customProperties.Keys; }
        }

        /// <summary>
        /// 自定义属性的键值集合
        /// </summary>
        [Property(false, false, false)]
        public NameValueCollection CustomProperties
        {
            get { return customProperties; }
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <returns></returns>
        public virtual bool Valiadate()
        {
            // The default accepts every object; subclasses can override it to add checks.
            return true;
        }


        /// <summary>
        /// The default passes and leaves message untouched.
        /// </summary>
        public virtual bool CheckValue(ref string message)
        {
            return true;
        }

        /// <summary>
        /// 设置请求参数
        /// </summary>
        /// <param name="q"></param>
        public virtual void SetParams(NameValueCollection q)
        {

        }

       

        /// <summary>
        /// 设置数据的参数
        /// </summary>
        public virtual bool Update()
        {
            // The default reports success without doing anything.
            return true;

        }
        /// <summary>
        /// 获取相关的文章内容的地址
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string I(string key,string index)
        {
            // Get expects a lower-case key, as the indexer supplies.
            object o = Get(key);
            if (o == null)
            {
                return null;
            }
            // StringHelper.MatchImg is given the value's text, and its result is indexed by
            // position.
            string[] i = StringHelper.MatchImg(o.ToString());
            if (i.Length == 0)
            {
                return "";
            }
            // index arrives as text from the indexer's underscore form; e.g. with three matches,
            // "1" returns the second, "5" returns "" and "-2" returns the first.
            int dex = TypeParse.ToInt(index, 0);
            if (dex >= i.Length)
            {
                return "";
            }

            return i[dex < 0 ? 0 : dex];
        }

        /// <summary>
        /// 获取类别查询字符串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string T(string key)
        {

            object o = Get(key);
            if (o == null)
            {
                return null;
            }
            // Boolean values become "是" or "否" instead of dictionary codes.
            if (o.GetType() == typeof(bool))
            {
                if ((bool)o)
                {
                    return "是";
                }
                return "否";
            }

            string t = o.ToString();
            // The value is read as comma-separated dictionary ids; e.g. "3,7" yields the Code of
            // item 3 and the Code of item 7, joined by a comma.
            string[] ss = t.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> result = new List<string>();
            foreach (string s in ss)
            {
                EnumItem item = Dictionarys.GetDDItem(TypeParse.ToInt(s));
                if (item != null)
                {
                    result.Add(item.Code);

                }
                else
                {
                    // A single unknown id makes the whole result null, not a partial list.
                    return null;
                }
            }
            if (result.Count > 0)
            {
                return string.Join(",", result.ToArray());
            }
            // Reached when the value holds no ids, e.g. "" or ",,".
            return null;

        }

        /// <summary>
        /// 获取资源键值翻译后的字符
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string R(string key)
        {
            object o = Get(key);
            if (o == null)
            {
                return null;
            }
            // ResourceLoader.GetString is given the value's text as the resource key.
            return ResourceLoader.GetString(o.ToString());
        }

        /// <summary>
        /// 获取父类的代码字符
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string P(string key)
        {

            object o = Get(key);
            if (o == null)
            {
                return null;
            }
            string t = o.ToString();
            string[] ss = t.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> result = new List<string>();
            foreach (string s in ss)
            {
                EnumItem item = Dictionarys.GetDDItem(TypeParse.ToInt(s));
                if (item != null)
                {
                    // Takes the Code of the first entry that Dictionarys.GetParentList returns for
                    // each id.
                    result.Add(Dictionarys.GetParentList(item)[0].Code);

                }
                else
                {
                    return null;
                }
            }
            if (result.Count > 0)
            {
                return string.Join(",", result.ToArray());
            }
            return null;
        }

        /// <summary>
        /// 获取类别的路径
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string F(string key)
        {
            // Passes a single space as the separator for GetPathString.
            return F(key, " ");
        }

        /// <summary>
        /// 获取类别的路径
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string F(string key, string s)
        {
            object o = Get(key);
            if (o == null)
            {
                return null;
            }
            string t = o.ToString();
            string[] ss = t.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> result = new List<string>();
            foreach (string sss in ss)
            {
                EnumItem item = Dictionarys.GetDDItem(TypeParse.ToInt(sss));
                if (item != null)
                {

                    // Each id becomes one path string built with separator s, and the paths of
                    // several ids are joined with commas; through the indexer, "f_cat_-" passes
                    // "_" as s because hyphens in arguments turn into underscores.
                    result.Add(Dictionarys.GetPathString(item, true, s));

                }
                else
                {
                    return null;
                }
            }
            if (result.Count > 0)
            {
                return string.Join(",", result.ToArray());
            }
            return null;

        }

      /// <summary>
      /// 返回经过编码的值
      /// </summary>
      /// <param name="key"></param>
      /// <returns></returns>
        public string URL(string key)
        {
            object o = Get(key);
            if (o == null)
            {
                return null;
            }
            // The value's text is URL-encoded with HttpUtility.UrlEncode, so a space becomes "+".
            return System.Web.HttpUtility.UrlEncode(o.ToString());
        }

      
        protected virtual string ItemValue(string key)
        {
            // Hook for subclasses; returning null passes the lookup on to custom properties.
            return null;
        }

        protected object Get(string key)
        {
            if (pros == null)
            {
                // GetProperties returns only public properties, so non-public ones are never
                // matched.
                pros = GetType().GetProperties();

            }
            PropertyInfo pi = null;
            object result = null;
            foreach (PropertyInfo p in pros)
            {
                // The comparison is exact against the lower-cased property name, so key must
                // already be lower case to match.
                if (p.Name.ToLower() == key)
                {
                    pi = p;
                    break;
                }
            }
            if (pi != null)
            {
                result = pi.GetValue(this, null);

            }
            // A missing property, or one whose value is null, falls back to custom properties; a
            // property holding a non-null value hides a custom entry with the same name.
            if (result == null)
            {
                result = customProperties[key];
            }
            return result;

        }

        protected virtual string ItemValueByMetahod(string key)
        {
            //通过对象方法解析
            string pattern = "(?<fun>[^_]+?)_(?<params>.*)";
            // fun takes everything before the first underscore and params takes the rest, e.g.
            // "i_content_2" gives fun "i" and params "content_2".
            Regex reg = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // 搜索匹配项
            Match match;
            Type mytype = this.GetType();
            for (match = reg.Match(key); match.Success; match = match.NextMatch())
            {
                string fun = match.Groups["fun"].Value;
                string methodParams = match.Groups["params"].Value;
                // Arguments are split on underscores with empty parts dropped, and are always
                // passed as strings.
                object[] invokeParams = methodParams.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < invokeParams.Length; i++)
                {
                    // Hyphens become underscores only after the split, so this is how an argument
                    // can contain an underscore.
                    invokeParams[i] = invokeParams[i].ToString().Replace("-", "_");

                }
                // Any failure of the call, such as no matching method or a wrong argument count,
                // is swallowed, and the indexer goes on to ItemValue and custom properties.
                try
                {
                    // The method name is matched case-insensitively among public instance methods,
                    // e.g. fun "i" with two arguments invokes I(key, index).
                    object re = mytype.InvokeMember(fun, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase, null, this, invokeParams);
                    // A null result does not end the search; the loop moves to the next match or
                    // ends and returns null.
                    if (re != null)
                    {
                        return re.ToString();
                    }

                }
                catch
                {
                }

               

            }
            return null;

        }

    }


}
