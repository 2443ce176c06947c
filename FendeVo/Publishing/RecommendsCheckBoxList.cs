/*
 * Check box list of enumeration items for the TypeCode, where items the user may not manage are
 * shown but disabled. It binds itself on the first load, and on postbacks relies on the items kept
 * in view state. Selections are read and written through Value as a pipe-delimited string.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Publishing
{
    public class RecommendsCheckBoxList : CheckBoxList, IValue
    {
        public string TypeCode
        {
            get
            {
                object o = ViewState["TypeCode"];
                if (o != null) return (string)o;
                // With no TypeCode set, the "sys_recommendation" enumeration is used.
                return "sys_recommendation";
            }
            set { ViewState["TypeCode"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.RepeatDirection = RepeatDirection.Horizontal;
            this.RepeatLayout = RepeatLayout.Flow;
            // Binds only on a first load that hasn't already been bound by an explicit DataBind
            // call.
            if (!Page.IsPostBack && !dataBind)
            {
                this.DataBind();
            }
        }

        bool dataBind = false;

        /// <summary>
        /// Replaces the base binding. Each item's permission id is its Id plus EnumFactor, checked
        /// for Management access. Items are appended without clearing. Any exception is swallowed,
        /// which leaves dataBind false.
        /// </summary>
        public override void DataBind()
        {
            try
            {
                List<Web.Common.EnumItem> items = Web.Common.Enumerations.GetEnums(TypeCode);
                ListItem li;
                foreach (Web.Common.EnumItem item in items)
                {
                    if (Web.Security.Permissions.Validate(item.Id + ConsolePermissions.EnumFactor, Web.Security.PermissionAccess.Management))
                    {
                        this.Items.Add(new ListItem(item.Text, item.Id.ToString()));
                    }
                    else
                    {
                        li = new ListItem(item.Text, item.Id.ToString());
                        li.Enabled = false;
                        this.Items.Add(li);
                    }
                }
                dataBind = true;
            }
            catch { }
        }

        public string[] SelectedValues
        {
            get
            {
                List<string> values = new List<string>();
                foreach (ListItem item in this.Items)
                {
                    if (item.Selected)
                    {
                        values.Add(item.Value);
                    }
                }
                return values.ToArray();
            }
            set
            {
                // Only selects matching items; items already selected stay selected, and values
                // with no matching item are ignored.
                foreach (string s in value)
                {
                    foreach (ListItem item in this.Items)
                    {
                        if (item.Value == s) item.Selected = true;
                    }
                }
            }
        }

        #region IValue 成员

        public Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                // Selected values 3 and 7 give "|3|7|"; no selection gives an empty string.
                if (this.SelectedValues.Length > 0)
                {
                    return "|" + string.Join("|", this.SelectedValues) + "|";
                }
                else return "";
            }
            set
            {
                if (value != null)
                {
                    string s = value.ToString();
                    // Strips one leading and one trailing pipe, then splits: "|3|7|" becomes
                    // ["3","7"]. An empty string splits to [""], which selects nothing.
                    if (s.StartsWith("|")) s = s.Substring(1);
                    if (s.Length > 0 && s.EndsWith("|")) s = s.Substring(0, s.Length - 1);
                    this.SelectedValues = s.Split('|');
                }
                else this.SelectedValues = new string[0];
            }
        }
        #endregion
    }
}
