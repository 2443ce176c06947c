/*
 * Renders a bound collection as text. Render turns the current data into an IList through
 * GetSource, writes the source formatted with BeginTag, then renders each item through a child
 * tag, then writes the source formatted with EndTag. Each item's format is ItemFormat,
 * AlternatingItemFormat or EndItemFormat. Those properties read tag attributes on first use and
 * keep what they find in private fields, so a value given to a setter wins over the attribute.
 * Rows can be limited by the start and max attributes, numbered through the [@rowindex] token and
 * joined by the sep attribute. Any failure is logged and rendered as a short error text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using Meta.Diagnostics;
using Meta.Formatting;


namespace Meta.Generating.Tags
{
    /// <summary>
    /// 数据列表
    /// </summary>
    public class DataList : InnerTag
    {
        /// <summary>
        /// Cache for AlternatingItemFormat; it stays null while the attribute is missing, so the
        /// attribute is read again on each access.
        /// </summary>
        private string alte;
        private string format;
        /// <summary>
        /// Cache for EndItemFormat, filled the same way as alte.
        /// </summary>
        private string end;
        /// <summary>
        /// When set, GetTagTypeForChildObject returns it for every item, whatever the item's type.
        /// </summary>
        internal Type _ChildType;

        public DataList(string expression) : base(expression) { }

        public DataList(string expression, string inner) : base(expression, inner) { }

        /// <summary>
        /// 交替项格式
        /// </summary>
        public string AlternatingItemFormat
        {
            get
            {
                if (alte == null)
                    alte = _attributes["AlternatingItemFormat"];
                if (alte != null)
                    return alte;
                return "";
            }
            set { alte = value; }

        }
        /// <summary>
        /// 项格式化
        /// </summary>
        public string ItemFormat
        {
            get
            {
                // The cache is refilled whenever it is empty, not only when it is null. A missing
                // or empty ItemFormat attribute falls back to the tag's default attribute.
                if (string.IsNullOrEmpty(format))
                {
                    format = _attributes["ItemFormat"];
                }

                if (string.IsNullOrEmpty(format))
                    format = _attributes.GetDefaultAttribute;

                if (format != null)
                    return format;
                return "";
            }
            set
            {
                format = value;
            }
        }

        public string EndItemFormat
        {
            get
            {
                if (end == null)
                    end = _attributes["EndItemFormat"];
                if (end != null)
                    return end;
                return "";
            }
            set { end = value; }

        }

        /// <summary>
        /// 分隔符
        /// </summary>
        public string Separator
        {
            // Read from the attribute on every access and never cached; null or empty means no
            // separator.
            get { return _attributes["sep"]; }
        }

        /// <summary>
        /// Accepts an IList as it is. For an IListSource whose ContainsListCollection is true,
        /// GetList returns a list of lists and the first member list is used; if that outer list is
        /// an ITypedList, its first item property is read from the first element to get the list.
        /// Any other source throws, and the exception ends in Render's catch.
        /// </summary>
        private IList GetSource(object o)
        {
            Type type = o.GetType();
            if (type.GetInterface("IList") != null)
                return o as IList;
            else if (type.GetInterface("IListSource") != null)
            {
                IListSource s = o as IListSource;
                if (s.ContainsListCollection)
                {
                    IList tables = s.GetList();
                    // An IListSource holding no lists at all is reported as a missing data source.
                    if (tables.Count == 0)
                        throw new Exception("datasource is null");

                    ITypedList tl = tables as ITypedList;
                    if (tl != null)
                        return (IList)tl.GetItemProperties(new PropertyDescriptor[0])[0].GetValue(tables[0]);
                    return (IList)tables[0];
                }

                return s.GetList();
            }

            throw new Exception("not IList or IListSource");

        }

        public override string Render()
        {
            // This must run before the format properties below are read, because they all read
            // from _attributes.
            _attributes.AppendInner(_innerText);

            // The +1 makes [@rowindex] one-based by default. With baseindex 0 the row at index 0
            // shows 1; with start 2 the first rendered row shows 3.
            int baseindex = this.Attributes.GetInt("baseindex", 0) + 1;
            // For tags always start at index 0 and ignore the start attribute.
            int start = this is For ? 0 : this.Attributes.GetInt("start", 0);

            try
            {
                // A positive max caps the row count. For 12 items and max 5, count is 5; a max of
                // zero or less means all items. The start attribute is an index inside that range,
                // so start 2 with max 5 renders indexes 2 to 4.
                int count = this.Attributes.GetInt("max");

                object provider = CurrentData;

                // Empty data renders nothing: it returns an empty string, not NoneText.
                if (provider == null)
                    return "";

                IList source = GetSource(provider);

                if (count > 0)
                {
                    count = source.Count > count ? count : source.Count;
                }
                else
                {
                    count = source.Count;
                }

                // BeginTag and EndTag are formatted against the whole source, not against any
                // single item.
                string content = TypeFormatting.Format(source, BeginTag);


                // Alternation counts rendered rows from start. The first row gets ItemFormat, the
                // second gets AlternatingItemFormat when that is non-empty, and so on.
                bool alt = false;

                int i;
                for (i = start; i < count; i++)
                {
                    object item = source[i];

                    string itemFormat = ItemFormat;

                    if (alt)
                    {
                        if (!String.IsNullOrEmpty(AlternatingItemFormat))
                            itemFormat = AlternatingItemFormat;
                        alt = false;
                    }
                    else alt = true;

                    // The last row's format replaces both ItemFormat and AlternatingItemFormat
                    // when EndItemFormat is set.
                    if (!string.IsNullOrEmpty(EndItemFormat) && i == count - 1)
                        itemFormat = EndItemFormat;

                    Tag itemTag = CreateTag(item, "", itemFormat);

                    string itemContent = itemTag.Render();

                    // The token is replaced only in the rendered output of this item's tag.
                    itemContent = itemContent.Replace("[@rowindex]", (i + baseindex).ToString());

                    content += itemContent;

                    // The separator goes between rows only, never after the last row.
                    if (i < count - 1 && !string.IsNullOrEmpty(Separator))
                        content += Separator;
                }


                content += TypeFormatting.Format(source, EndTag);

                provider = null;
                // Show the NoneText if content is empty
                if (String.IsNullOrEmpty(content))
                {
                    content = NoneText;
                }
                return content;
            }
            catch (Exception ex)
            {
                // Errors are logged in full, while the page only gets the message inside an HTML
                // comment.
                Log.WriteErrorX(ex.ToString());
                return "数据错误<!--" + ex.Message + "-->";
            }
        }


        /// <summary>
        /// An explicit _ChildType takes priority. Otherwise list-like children get a nested
        /// DataList and all other objects get a DataView.
        /// </summary>
        protected override Type GetTagTypeForChildObject(object o)
        {
            if (_ChildType != null)
                return _ChildType;
            if (TypeInfo.IsList(o))
                return typeof (DataList);

            return typeof (DataView);
        }

    }
}
