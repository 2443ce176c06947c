/*
 * Binds a drop-down to the dictionary entries (EnumItem) of TypeCode, or to the children of
 * ParentId within it, and exposes the selected id as an int through IValue. OnLoad binds only on
 * the first request and then inserts a "noselected" item with value "-1" at index 0, after binding
 * so that the item survives. SetParam reads the type code from a URL parameter string, so it has
 * to be called before OnLoad binds to have any effect.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Meta.Controls;
using Meta.Data;

namespace Meta.Web.UI
{
    public class DDropDownList : global::System.Web.UI.WebControls.DropDownList, IValue
    {

        protected override void OnLoad(global::System.EventArgs e)
        {
            base.OnLoad(e);
            if (this.Page.IsPostBack)
                return;

            DataBind();
            this.Items.Insert(0, new global::System.Web.UI.WebControls.ListItem(ResourceLoader.GetString("noselected"), "-1"));
        }

        public override void DataBind()
        {
            try
            {
                // TypeCode falls back to the control's ID. With that empty and no parent, nothing
                // is bound and the list keeps only the none item.
                if (string.IsNullOrEmpty(TypeCode) && ParentId == -1)
                    return;
                this.DataTextField = "code";
                this.DataValueField = "id";
                List<Data.EnumItem> list = new List<EnumItem>();
                if (ParentId == -1)
                    list = Meta.Data.Dictionarys.GetDDEnums(TypeCode);
                else
                    list = Meta.Data.Dictionarys.GetChilds(TypeCode, ParentId);

                List<EnumItem> Source = new List<EnumItem>();
                foreach (Meta.Data.EnumItem item in list)
                {
                    Source.Add(item);
                }
                this.DataSource = Source;
                base.DataBind();           
            }
            catch { }
        }

        public string TypeCode
        {
            get
            {
                object o = this.ViewState["TypeCode"];
                if (o != null)
                    return (string)o;
                else
                    return this.ID;
            }
            set { this.ViewState["TypeCode"] = value; }
        }
        public int ParentId
        {
            get
            {
                object o = this.ViewState["ParentId"];
                if (o != null)
                    return (int)o;
                else
                    return -1;
            }
            set { this.ViewState["ParentId"] = value; }
        }
        /// <summary>
        /// An empty selection gives -1, the same value as the inserted none item, so callers see -1
        /// for "nothing chosen" either way.
        /// </summary>
        public int SelectedId
        {
            get
            {
                string selectedValue = this.SelectedValue;
                if (!string.IsNullOrEmpty(selectedValue))
                    return global::System.Int32.Parse(selectedValue);
                return -1;
            }
            set { this.SelectedValue = value.ToString(); }
        }

        public Data.EnumItem SelectedEnumItem
        {
            // The item is looked up by SelectedId, so with nothing selected the lookup is for -1.
            get { return Meta.Data.Dictionarys.GetDDItem(this.SelectedId); }
            set { this.SelectedValue = value.Id.ToString(); }
        }

        #region IValue ≥…‘±

        public void SetParam(object o)
        {
            // o is parsed as a URL parameter string, and only its typecode key is used. For
            // example "typecode=abc" sets TypeCode to "abc".
            UrlParams p = new UrlParams(o.ToString());
            this.TypeCode = p["typecode"];
        }

        public object Value
        {
            get { return this.SelectedId; }
            // The incoming object is converted with TypeParse.ToInt, and the setter then selects
            // the item whose value is that number.
            set { this.SelectedId = Meta.TypeParse.ToInt(value); }
        }

        #endregion
    }
}
