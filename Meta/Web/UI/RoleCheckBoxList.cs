/*
 * Check box list of all roles, bound at init with rolename as text and roleid as value. It exposes
 * the checked items as int ids or as raw strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class RoleCheckBoxList : CheckBoxList
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            DataBind();
        }

        public override void DataBind()
        {
            // Errors while loading or binding the roles are swallowed instead of failing the page.
            try
            {
                List<Role> list = Roles.GetRoles();
                this.DataSource = list;
                this.DataTextField = "rolename";
                this.DataValueField = "roleid";
                base.DataBind();
            }
            catch { }
        }

        /// <summary>
        /// The getter parses every checked value, so roleid values must be integers.
        /// </summary>
        public int[] SelectedIds
        {
            get {
                List<int> ls = new List<int>();
                foreach (ListItem item in Items)
                {
                    if (item.Selected)
                        ls.Add(int.Parse(item.Value));
                }
                return ls.ToArray();
            }
            set {
                // The setters only check matching items and never uncheck others, so assigning {2}
                // after {1} leaves both 1 and 2 checked; values with no matching item are ignored.
                foreach (int i in value)
                {
                    foreach (ListItem item in Items)
                    {
                        if (item.Value == i.ToString())
                            item.Selected = true;
                    }
                }
            }
        }

        public string[] SelectedValues
        {
            get
            {
                List<string> ls = new List<string>();
                foreach (ListItem item in Items)
                {
                    if (item.Selected)
                        ls.Add(item.Value);
                }
                return ls.ToArray();
            }
            set
            {
                // Values are compared as exact strings, whereas SelectedIds converts each int to
                // text first.
                foreach (string i in value)
                {
                    foreach (ListItem item in Items)
                    {
                        if (item.Value == i)
                            item.Selected = true;
                    }
                }
            }
        }
    }
}
