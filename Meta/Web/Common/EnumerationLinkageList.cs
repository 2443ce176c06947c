/*
 * A cascading list bound to one enumeration type: on load it gives the base LinkageList a
 * LinkageListDataSource for TypeCode, with text and id as the display and value fields. Reading
 * Value gives the id of the deepest selected entry. Setting Value rebuilds the comma-separated
 * chain of ancestor ids from the cached enumeration tree, so every level can be preselected.
 */
using System;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;



namespace Meta.Web.Common
{
    public class EnumerationLinkageList : LinkageList,IValue
    {
        public void SetParam(object o) { }
        protected override void OnLoad(EventArgs e)
        {
            LinkageListDataSource ds = new LinkageListDataSource();
            ds.Code = this.TypeCode;
            this.DataSource = ds;
            this.DataTextField = "text";
            this.DataValueField = "id";
            base.OnLoad(e);
        }

        public string TypeCode
        {
            get
            {
                // Kept in ViewState so the type survives postbacks; when it is unset the getter
                // returns an empty string.
                object o = this.ViewState["TypeCode"];
                if (o != null)
                {
                    return (string)o;                
                }
                return "";
            }
            set { this.ViewState["TypeCode"] = value; }
        }

        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                string itemValue = base.GetValue();
                if (string.IsNullOrEmpty(itemValue))
                {
                    return -1;
                }
                // The stored value lists ids from root to leaf, e.g. "3,17,42", so the last id,
                // 42, is the selected one.
                string[] items = itemValue.Split(',');
                return items.Length > 0 ? int.Parse(items[items.Length - 1]) : -1;
            }
            set
            {           
                string item="-1";
                if (value != null)
                {
                    item = value.ToString();
                    if (item == "")
                    {
                        item = "-1";
                    }
                }
                // Null, empty and -1 all mean nothing is selected.
                if (item == "-1")
                {
                    this.DefaultValue = item;
                    return;
                }
                int id = int.Parse(item);
                EnumItem enumItem = Enumerations.GetEnumItem(id);
                // Climbs parents and prepends each id: for 42 under 17 under root 3 the value
                // becomes "3,17,42". The loop stops at a parent of -1 or at a missing entry.
                while (enumItem != null && enumItem.Parent > -1)
                {
                    enumItem = Enumerations.GetEnumItem(enumItem.Parent);
                    if (enumItem != null)
                    {
                        item = enumItem.Id + "," + item;
                    }
                }
                this.DefaultValue = item;
            }
        }
        #endregion
    }
}
