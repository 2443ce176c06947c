/*
 * A web control that renders a list data source as text by applying a format string to each item,
 * using an alternate format for every second item when one is set. DataBind calls Format, which
 * resolves the source to an IList, formats each item in two TypeFormatting passes, and stores the
 * result in the text field that RenderContents writes between BeginHtmlText and EndHtmlText.
 * Nested values are rendered by FormatChildren through a fresh MetaDataList or MetaDataView using
 * the inner text as their format. Format strings and the tag live in ViewState, but the data
 * source and rendered text do not, so DataBind must run on every request that shows data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;
using Meta.Formatting;

namespace Meta.Controls
{
    [ToolboxData("<{0}:MetaDataList runat=server></{0}:MetaDataList>")]
    [ToolboxBitmap(typeof(MetaDataList), "Resource.List.bmp")]
    public class MetaDataList : WebControl, INamingContainer
    {
        /// <summary>
        /// Output of the last Format, set only in DataBind; while null, RenderContents writes
        /// nothing for it.
        /// </summary>
        private string text;
        private object dataSrc;
        public object DataSource
        {
            get { return dataSrc; }
            set { dataSrc = value; }
        }
        protected override HtmlTextWriterTag TagKey
        {
            // The outer element comes from Tag, which is a div unless set.
            get { return Tag; }
        }
        public HtmlTextWriterTag Tag
        {
            get
            {
                object tag = ViewState["Tag"];
                if (tag != null)
                {
                    return (HtmlTextWriterTag)tag;
                }
                else
                    return HtmlTextWriterTag.Div;
            }
            set
            {
                ViewState["Tag"] = value;
            }
        }
        private IList GetSource()
        {
            // A null DataSource throws NullReferenceException here, so DataSource must be set
            // before DataBind.
            Type type = dataSrc.GetType();
            // GetInterface matches by simple name, so arrays, ArrayList and List<T> all qualify
            // through IList.
            if (type.GetInterface("IList") != null)
            {
                return (IList)dataSrc;
            }
            else if (type.GetInterface("IListSource") != null)
            {
                System.ComponentModel.IListSource source = (System.ComponentModel.IListSource)dataSrc;
                // For a source that holds lists, such as a DataSet, the first property on the
                // first entry is read, which for a DataSet is its first table.
                if (source.ContainsListCollection)
                {
                    System.Collections.IList al = source.GetList();
                    if (al.Count == 0)
                    {
                        // Checked before al[0] is read, so an empty list source gives this message
                        // rather than an index error.
                        throw new Exception("datasource is null");
                    }
                    return (IList)((ITypedList)al).GetItemProperties(new PropertyDescriptor[0])[0].GetValue(al[0]);
                }
                else
                    return source.GetList();
            }
            // Any other source, such as a single object, fails here; single objects go to
            // MetaDataView in FormatChildren.
            throw new Exception("not IList or IListSource");
        }
        internal string Format()
        {
            IList list = GetSource();
            
            // This local shadows the field; the field changes only in DataBind.
            string text = "";
            bool alternating = false;
            for (int i=0;i<list.Count;i++)
            {
                object o = list[i];
                string format = this.ItemFormatString;
                // Rows 0, 2, 4 use ItemFormatString; rows 1, 3, 5 use AlternatingItemFormatString
                // when it is not empty, else ItemFormatString.
                if (alternating)
                {
                    if (!string.IsNullOrEmpty(AlternatingItemFormatString))
                    {
                        format = AlternatingItemFormatString;
                    }
                    alternating = false;
                }
                else
                {
                    alternating = true;
                }
                // The first pass hands FormatChildren to TypeFormatting as a callback; then
                // [@rowindex] becomes the 1-based row number (i = 2 gives "3") before a second
                // pass over the same item.
                format = TypeFormatting.Format(o, format, FormatChildren);
                format = format.Replace("[@rowindex]", (i + 1).ToString());
                text += TypeFormatting.Format(o, format);
            }
            return text;
        }
        public override void DataBind()
        {
            text = Format();
            base.DataBind();
        }
        private string FormatChildren(object o,string att,string innerText)
        {
            // A nested list gets innerText as its item format only; no alternating format or begin
            // and end text are carried over.
            if (IsList(o))
            {
                MetaDataList md = new MetaDataList();
                md.ItemFormatString = innerText;
                md.DataSource = o;
                return md.Format();
            }
            else
            {
                MetaDataView mdv = new MetaDataView();
                mdv.DataSource = o;
                mdv.FormatString = innerText;
                return mdv.Format();
            }
        }
        private static bool IsList(object o)
        {
            // A null value throws NullReferenceException here.
            Type t=o.GetType();
            return t.GetInterface("IList")!=null||t.GetInterface("IListSource")!=null;
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Output order is begin text, formatted items, end text, all inside the Tag element.
            if (!string.IsNullOrEmpty(this.BeginHtmlText))
            {
                writer.Write(this.BeginHtmlText);
            }
            writer.Write(text);
            if (!string.IsNullOrEmpty(this.EndHtmlText))
            {
                writer.Write(this.EndHtmlText);
            }
        }
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        [Category("Appearance")]
        public string ItemFormatString
        {
            get
            {
                // These ViewState properties return "" when unset or set to null, so Format never
                // receives a null format from them.
                object viewState = this.ViewState["ItemFormatString"];
                if (viewState != null)
                {
                    return (string)viewState;
                }
                return "";
            }
            set
            {
                this.ViewState["ItemFormatString"] = value;
            }
        }
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        [Category("Appearance")]
        public string AlternatingItemFormatString
        {
            get
            {
                object viewState = this.ViewState["AlternatingItemFormatString"];
                if (viewState != null)
                {
                    return (string)viewState;
                }
                return "";
            }
            set
            {
                this.ViewState["AlternatingItemFormatString"] = value;
            }
        }
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        [Category("Appearance")]
        public string BeginHtmlText
        {
            get
            {
                object viewState = this.ViewState["BeginHtmlText"];
                if (viewState != null)
                {
                    return (string)viewState;
                }
                return "";
            }
            set
            {
                this.ViewState["BeginHtmlText"] = value;
            }
        }
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        [Category("Appearance")]
        public string EndHtmlText
        {
            get
            {
                object viewState = this.ViewState["EndHtmlText"];
                if (viewState != null)
                {
                    return (string)viewState;
                }
                return "";
            }
            set
            {
                this.ViewState["EndHtmlText"] = value;
            }
        }
    }
}
