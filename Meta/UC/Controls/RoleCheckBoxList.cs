/*
 * A check box list of all roles, bound on the first load with role names as text and role ids as
 * values. SelectedIds and SelectedValues read the checked items in list order. Their setters check
 * the matching items without clearing any that are already checked.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Security;
using Meta.Passport;

using Meta.Web;
using Meta;

namespace Meta.UC.Controls
{
    public class RoleCheckBoxList : CheckBoxList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack)
                DataBind();
        }
        public override void DataBind()
        {
            // Any failure while loading or binding roles is swallowed, so the list keeps whatever
            // items it had.
            try {
                List<Role> userRoles = Roles.GetRoles();
                DataSource = userRoles;
                DataTextField = "rolename";
                DataValueField = "roleid";
                base.DataBind();
            }
            catch { }
        }

        public int[] SelectedIds
        {
            get {
                List<int> ids = new List<int>();
                foreach (ListItem item in this.Items)
                {
                    // int.Parse expects each value to be a numeric role id, as DataBind sets them.
                    if (item.Selected)
                        ids.Add(int.Parse(item.Value));
                }
                return ids.ToArray();  
            }
            set {
                // Example: setting {2, 5} checks the items whose values are "2" and "5"; ids with
                // no matching item are ignored.
                foreach (int i in value)
                {
                    foreach (ListItem item in this.Items)
                    {
                        if (item.Value == i.ToString())
                            item.Selected = true;
                    }
                }
            }
        }
        public string[] SelectedValues
        {
            get {
                List<string> ids = new List<string>();
                foreach (ListItem item in this.Items)
                {
                    if (item.Selected)
                        ids.Add(item.Value);
                }
                return ids.ToArray();
            }
            set {
                foreach (string i in value)
                {
                    foreach (ListItem item in this.Items)
                    {
                        if (item.Value == i)
                            item.Selected = true;
                    }
                }
            }
        }

    }
}
