/*
 * Renders a list of data into HTML by calling a method chosen through tag attributes. ObjectInfo
 * reads the Provider and Method attributes and gets an object from ProviderManager. It finds the
 * method by name and fills the method's arguments from attributes with matching names. DataList
 * asks its ObjectProvider, an ObjectInfo by default, for the result and turns it into an IList. It
 * then appends each row, formatted with ItemFormat or AlternatingItemFormat, between BeginTag and
 * EndTag. PageItem is a plain pair of page index and URL.
 */
using System;
using Attributes = Meta.Generating.Tags.Attributes;
using IObjectProvider = Meta.Generating.IObjectProvider;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Meta.Web.Configuration;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Portal.Tags
{
    public class ObjectInfo : IObjectProvider
    {
        object _provider;
        Attributes _attributes;
        public ObjectInfo(Attributes att)
        {
            // _attributes must be set before Provider is read, because the Provider getter reads
            // it. The object resolved here is kept for GetObject.
            _attributes = att;
            _provider = ProviderManager.Instance(this.Provider);
        }
        string provider;
        public string Provider
        {
            get
            {
                // Read lazily from the Provider attribute. A null result is not cached, so the
                // attribute is read again on each call until a value is set.
                if (provider == null)
                {
                    provider = _attributes["Provider"];
                }
                return provider;
            }
            set
            {
                provider = value;
            }
        }

        string method;
        public string Method
        {
            get
            {
                if (method == null)
                {
                    method = _attributes["Method"];
                }
                return method;
            }
            set
            {
                method = value;
            }
        }
        public object GetObject()
        {
            try
            {
                Type type = _provider.GetType();
                System.Reflection.MethodInfo[] methods = type.GetMethods();
                System.Reflection.MethodInfo method = null;
                // The first public method whose name matches Method, ignoring case, is used, so
                // with overloads the one reflection lists first wins.
                foreach (System.Reflection.MethodInfo m in methods)
                {
                    if (m.Name.ToLower() == this.Method.ToLower())
                    {
                        method = m;
                        break;
                    }
                }
                if (method == null) throw new Exception("未找到方法:" + this.Method);
                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                object[] o = new object[parameters.Length];
                // Each argument comes from the attribute named like the parameter. Example:
                // GetList(int count, DateTime day, string kind) with count="5" and no other
                // attributes gets [5, DateTime.Today, ""].
                for (int i = 0; i < parameters.Length; i++)
                {
                    System.Reflection.ParameterInfo pm = parameters[i];
                    string s = _attributes[pm.Name];
                    // A missing or empty int becomes -1 and a missing date becomes today. Any
                    // other parameter type receives the raw attribute string, or an empty string
                    // when the attribute is absent.
                    if (pm.ParameterType.Equals(typeof(int)))
                    {
                        o[i] = String.IsNullOrEmpty(s)?-1:Int32.Parse(s);
                    }
                    else
                        if (pm.ParameterType.Equals(typeof(DateTime)))
                    {
                        o[i] = String.IsNullOrEmpty(s) ? DateTime.Today : DateTime.Parse(s);

                    }
                        else
                        {
                            o[i] = String.IsNullOrEmpty(s) ? "" : s;
                        }
                }
                if (method.IsStatic)
                {
                    return method.Invoke(null, o);
                }
                else
                {
                    // Instance methods run on a fresh instance created from the type's full name
                    // in its assembly, not on the object from ProviderManager, so the type needs a
                    // public parameterless constructor.
                    return method.Invoke(type.Assembly.CreateInstance(type.FullName), o);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
    public class DataList : Tag
    {
        IObjectProvider provider;
        public DataList(string expression)
            : base(expression)
        {
        }
        public DataList(string expression, string inner)
            : base(expression, inner)
        {
        }
        /// <summary>
        /// 数据来源的provider名称
        /// </summary>
        public IObjectProvider ObjectProvider
        {
            get
            {
                // Defaults lazily to an ObjectInfo over this tag's attributes. The setter can put
                // another provider in place before rendering.
                if (provider == null)
                {
                    provider = new ObjectInfo(_attributes);
                }
                return provider;
            }
            set
            {
                provider = value;
            }
        }
        /// <summary>
        /// Overridable hook, so subclasses can supply the data object some other way.
        /// </summary>
        protected virtual object GetProvider()
        {
            return ObjectProvider.GetObject();
        }
        string alte;
        public string AlternatingItemFormat
        {
            get
            {
                if (alte == null)
                {
                    alte = _attributes["AlternatingItemFormat"];
                }
                if (alte != null) return alte;
                return "";
            }
            set
            {
                alte = value;
            }
        }
        string format;
        public string ItemFormat
        {
            get
            {
                if (format == null)
                {
                    format = _attributes["ItemFormat"];
                }
                // When ItemFormat is absent or empty, the default attribute is used as the row
                // format. If both are missing, rows are formatted with an empty string.
                if (string.IsNullOrEmpty(format))
                {
                    format = _attributes.GetDefaultAttribute;
                }
                if (format != null) return format;
                return "";
            }
            set
            {
                format = value;
            }
        }
        private IList GetSource(object o)
        {
            Type t = o.GetType();

            // GetInterface matches by the non-generic name, so only implementers of
            // System.Collections.IList pass here; arrays and List<T> do.
            if (t.GetInterface("IList") != null)
            {
                return (IList)(o);
            }

            if (t.GetInterface("IListSource") != null)
            {
                IListSource ls = (IListSource)o;
                // For a list collection, the list from GetList is read and its first member list
                // is used. An empty collection throws.
                if (ls.ContainsListCollection)
                {
                    System.Collections.IList cis = ls.GetList();
                    if (cis.Count == 0)
                    {
                        throw new Exception("datasource is null");
                    }
                    // For an ITypedList, the first property of the first item holds the list. A
                    // DataSet, for example, yields a view of its first table.
                    ITypedList tl = cis as ITypedList;
                    if (tl != null)
                    {
                        PropertyDescriptorCollection pds = tl.GetItemProperties(new PropertyDescriptor[0]);
                        if (pds != null && pds.Count > 0)
                        {
                            return (System.Collections.IList)pds[0].GetValue(cis[0]);
                        }
                    }
                    return (System.Collections.IList)(cis[0]);
                }
                else
                    return ls.GetList();
            }
            throw new Exception("not IList or IListSource");
        }

        public override string ToHtmlText()
        {
            try
            {
                object o = GetProvider();
                // A null result renders the raw ItemFormat alone, without BeginTag or EndTag.
                if (o == null) return ItemFormat;
                string ss = BeginTag;

                IList ds = GetSource(o);
                // b flips after each row, so rows 1, 3 and 5 use ItemFormat and rows 2 and 4 use
                // AlternatingItemFormat when that is non-empty.
                bool b = false;
                for (int i = 0; i < ds.Count; i++)
                {
                    object rw = ds[i];
                    string formats = ItemFormat;
                    if (b)
                    {
                        if (!String.IsNullOrEmpty(AlternatingItemFormat))
                        {
                            formats = AlternatingItemFormat;
                        }
                        b = false;
                    }
                    else
                    {
                        b = true;
                    }
                    // [@rowindex] is 1-based: the third row (i = 2) gets "3".
                    formats = formats.Replace("[@rowindex]", (i + 1).ToString());

                    ss += Formatting.TypeFormatting.Format(rw, formats);


                }
                ss += EndTag;
                return ss;
            }
            catch (Exception e)
            {
                // Any failure, from the provider call through formatting, is returned as an HTML
                // comment holding the exception text rather than thrown, so the surrounding page
                // still renders.
                return "<!--" + e.ToString() + "-->";
            }

        }
            
    }

    /// <summary>
    /// Plain holder of a page number and its link, both kept as strings.
    /// </summary>
    public class PageItem
    {
        string pageIndex;
        public string PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }
        string pageUrl;
        public string PageUrl
        {
            get { return pageUrl; }
            set { pageUrl = value; }
        }
    }
}
