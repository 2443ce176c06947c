/*
 * A check-box list filled from the Enumerations store, with either the items of TypeCode or, when
 * ParentCode is set, the children of that parent. It binds itself on the first load unless
 * DataBind has already run. It exposes the checked items as integer ids, as strings, or as a
 * comma-joined Value for the IValue form framework.
 */
using System;
using System.Collections.Generic;

namespace Meta.Web.Common
{
    public class EnumerationCheckBoxList : System.Web.UI.WebControls.CheckBoxList, Meta.Controls.IValue
    {
        public void SetParam(object o) { }
        /// <summary>
        /// Kept in ViewState so the bind source survives postbacks; an unset value reads as the
        /// empty string.
        /// </summary>
        public string TypeCode
        {
            get
            {
                object obj = ViewState["TypeCode"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set
            {
                ViewState["TypeCode"] = value;
            }
        }

        public string ParentCode
        {
            get
            {
                object obj = ViewState["ParentCode"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set
            {
                ViewState["ParentCode"] = value;
            }
        }

        bool dataBind = false;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // dataBind is already true when code called DataBind before OnLoad, which stops the
            // list from being bound twice.
            if (!this.Page.IsPostBack && !dataBind)
            {
                DataBind();
            }
        }

        public override void DataBind()
        {
            // Any failure in the lookup or the binding is swallowed, which leaves the list as it
            // was and dataBind false.
            try
            {
                List<EnumItem> items = null;
                if (string.IsNullOrEmpty(ParentCode))
                {
                    items = Enumerations.GetEnums(TypeCode);
                }
                else
                {
                    items = Enumerations.GetEnumChilds(ParentCode);
                }
                DataSource = items;
                DataTextField = "text";
                DataValueField = "id";
                base.DataBind();
                dataBind = true;
            }
            catch
            {
            }
        }

        public int[] SelectedIds
        {
            get
            {
                List<int> result = new List<int>();
                foreach (System.Web.UI.WebControls.ListItem item in Items)
                {
                    if (item.Selected)
                    {
                        // int.Parse throws if a checked item's value is not an integer.
                        result.Add(int.Parse(item.Value));
                    }
                }
                return result.ToArray();
            }
            set
            {
                // Both setters only check matching items and never clear items already checked; an
                // id with no matching item is ignored.
                foreach (int id in value)
                {
                    foreach (System.Web.UI.WebControls.ListItem item in this.Items)
                    {
                        if (item.Value == id.ToString())
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
        }

        public string[] SelectedValues
        {
            get
            {
                List<string> result = new List<string>();
                foreach (System.Web.UI.WebControls.ListItem item in Items)
                {
                    if (item.Selected)
                    {
                        result.Add(item.Value);
                    }
                }

                return result.ToArray();
            }
            set
            {
                foreach (string id in value)
                {
                    foreach (System.Web.UI.WebControls.ListItem item in this.Items)
                    {
                        if (item.Value == id)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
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
                // Example: checked values 3 and 7 give "3,7", and nothing checked gives an empty
                // string.
                return string.Join(",", this.SelectedValues);
            }
            set
            {
                // Splits on commas and checks each match, so "3,7" checks items 3 and 7 on top of
                // any items already checked.
                this.SelectedValues = value.ToString().Split(',');
            }
        }

        #endregion
    }
}
