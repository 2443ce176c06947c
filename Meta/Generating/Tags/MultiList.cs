/*
 * Renders grouped lists from provider entries. Each entry is an object array: its first element is
 * the group and its second is adapted to an IList whose items are formatted one by one. The group
 * is formatted with BeginTag, EndTag and the separator. The item, alternating-item and separator
 * formats come from properties that fall back to tag attributes. RenderContents drives the whole
 * path, and GetSource adapts each entry's second element.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

using Meta.Formatting;

namespace Meta.Generating.Tags
{
    public class MultiList : Tag
    {
        public MultiList(string expression)
            : base(expression)
        {
        }
        public MultiList(string expression, string inner)
            : base(expression, inner)
        {
        }
        /// <summary>
        /// Returns null here, so RenderContents on this class alone outputs ItemFormat unformatted;
        /// subclasses supply the entries.
        /// </summary>
        protected virtual object[] GetProvider()
        {
            return null;
        }

        private string alte = null;
        /// <summary>
        /// When the attribute lookup gives null, the getter returns "" and repeats the lookup on
        /// the next get, since alte stays null.
        /// </summary>
        public string AlternatingItemFormat
        {
            get {
                if (alte == null)
                    alte = _attributes["AlternatingItemFormat"];
                return (alte == null)? "": alte;
            }
            set {
                alte = value;
            }
        }
        private string format = null;
        /// <summary>
        /// Falls back to the default attribute when ItemFormat is null or empty; because the result
        /// is cached in format, a value of "" set here also triggers that fallback.
        /// </summary>
        public string ItemFormat
        {
            get {
                if(format == null)
                    format = _attributes["ItemFormat"];
                if (string.IsNullOrEmpty(format))
                {
                    format = _attributes.GetDefaultAttribute;
                }
                return (format == null) ? "" : format;
            }
            set
            {
                format = value;
            }
        }
        private string separator = null;
        /// <summary>
        /// Tries SeparatorFormat first, then SepFormat when that is null or empty, and caches
        /// whichever was found.
        /// </summary>
        public string SeparatorFormat
        {
            get
            {
                if (separator == null)
                    separator = _attributes["SeparatorFormat"];
                if (string.IsNullOrEmpty(separator))
                {
                    separator = _attributes["SepFormat"];
                }
                return (separator == null) ? "" : separator;
            }
            set
            {
                separator = value;
            }
        }

        /// <summary>
        /// Accepts an IList directly or unwraps an IListSource; anything else throws, which
        /// RenderContents turns into returned text.
        /// </summary>
        private IList GetSource(object o)
        {
            Type t = o.GetType();
            if (t.GetInterface("IList") != null)
                return (IList)o;
            else
            {   
                if (t.GetInterface("IListSource") != null)
                {
                    IListSource ls = (IListSource)o;
                    // When the source holds a collection of lists, the list from GetList is read and
                    // its first member list is the item list. An empty one throws.
                    if (ls.ContainsListCollection)
                    {
                        IList list = ls.GetList();
                        if (list.Count == 0)
                            throw new Exception("datasource is null");
                        ITypedList tl = list as ITypedList;
                        // For an ITypedList, the first item property is read from the list's first
                        // element to get the nested item list.
                        if (tl != null)
                            return (IList)tl.GetItemProperties(new PropertyDescriptor[0])[0].GetValue(list[0]);
                        return (IList)list[0];
                    }
                    return ls.GetList();
                }
                else
                    throw new Exception("not IList or IListSource");
            }
        }


        public override string RenderContents()
        {
            try
            {
                Object[] o = GetProvider();
                if (o == null)
                    return ItemFormat;

                string result = "";
                bool first = true;
                foreach (Object d in o)
                {
                    // Each entry must itself be an object array; any other type makes the cast
                    // throw, and the catch below returns that exception.
                    Object[] c = (Object[])d;
                    // Short entries add no group or items; from the second entry on, each adds the
                    // separator and ItemFormat as raw text without formatting.
                    if (c.Length < 2)
                    {
                        if (!first)
                            result = result + SeparatorFormat + ItemFormat;
                    }
                    else
                    {

                        Object group = c[0];
                        if (!first)
                            result += TypeFormatting.Format(group, SeparatorFormat);

                        IList alist = GetSource(c[1]);
                        bool alternating = false;
                        result += TypeFormatting.Format(group, BeginTag);

                        for (int i = 0; i < alist.Count; i++)
                        {
                            Object a = alist[i];
                            string finalFormat = ItemFormat;
                            // Alternation restarts per group: for items 0, 1 and 2, item 1 uses
                            // AlternatingItemFormat when it is non-empty, while items 0 and 2 use
                            // ItemFormat.
                            if (alternating)
                            {
                                if (!string.IsNullOrEmpty(AlternatingItemFormat))
                                    finalFormat = AlternatingItemFormat;
                                alternating = false;
                            }
                            else
                            {
                                alternating = true;
                            }
                            result += TypeFormatting.Format(a, finalFormat);
                        }
                        result += TypeFormatting.Format(group, EndTag);
                    }
                    first = false;
                }
                return result;
            }
            catch (Exception e)
            {
                // Any failure yields the exception text as the rendered output instead of
                // propagating to the caller.
                return e.ToString();
            }
        }
    }
}
