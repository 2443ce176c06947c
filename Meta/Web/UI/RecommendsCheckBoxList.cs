/*
 * A horizontal check-box list of recommendation enum items whose Value is a pipe-delimited id
 * string such as "|3|7|". Bind fills the items from the enum type of the channel in query "cid",
 * or from TypeCode, and shows items the user may not set as disabled. SelectedValues reads and
 * checks items by id, and Value converts between those ids and the delimited string.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class RecommendsCheckBoxList : CheckBoxList, IValue
    {
        public string TypeCode
        {
            get
            {
                object obj = this.ViewState["TypeCode"];
                return (obj == null) ? "" : (string)obj;
            }
            set
            {
                this.ViewState["TypeCode"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Items are added in OnInit on every request except callbacks, before posted check
            // states are applied to them.
            if (!this.Page.IsCallback)
            {
                Bind();
            }
            this.RepeatDirection = RepeatDirection.Horizontal;
            this.RepeatLayout = RepeatLayout.Flow;
        }

        public void Bind()
        {
            int id = MContext.GetIntFromQueryString("cid");
            Channel channel = id > 0 ? Channels.GetChannel(id) : null;

            string code = this.TypeCode;
            // A channel's GetRemType replaces TypeCode.
            if (channel != null && !string.IsNullOrEmpty(channel.GetRemType))
            {
                code = channel.GetRemType;
            }

            List<EnumItem> items = Dictionarys.GetDDEnums(code);
            EnumType type = Dictionarys.GetDDType(code);
            
            foreach (EnumItem item in items)
            {
                // The permission key is the type ID plus 20000 with the item id; items without it
                // stay visible but cannot be checked.
                if (Permissions.Validate(type.ID + 20000, item.Id))
                {
                    this.Items.Add(new ListItem(item.Code, item.Id.ToString()));
                }
                else
                {
                    ListItem cbItem = new ListItem(item.Code, item.Id.ToString());
                    cbItem.Enabled = false;
                    this.Items.Add(cbItem);
                }
            }        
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
                // Only matching items are checked; items already checked stay checked.
                foreach (string selectedValue in value)
                {
                    foreach (ListItem item in this.Items)
                    {
                        if (item.Value == selectedValue)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
        }

        #region IValue 成员

        public void SetParam(object o)
        {
        }

        public object Value
        {
            get
            {
                if (this.SelectedValues.Length > 0)
                {
                    // Ids "3" and "7" give "|3|7|"; with none checked the value is an empty
                    // string.
                    return "|" + string.Join("|", this.SelectedValues) + "|";
                }
                return "";
            }
            set
            {
                if (value != null)
                {
                    string code = value.ToString();
                    // One leading and one trailing pipe are stripped before splitting, so "|3|7|"
                    // gives "3" and "7"; an empty value gives one empty id, which matches no item.
                    if (code.StartsWith("|"))
                    {
                        code = code.Substring(1);
                    }
                    if ((code.Length > 0) && code.EndsWith("|"))
                    {
                        code = code.Substring(0, code.Length - 1);
                    }
                    this.SelectedValues = code.Split(new char[] { '|' });
                }
                else
                {
                    this.SelectedValues = new string[0];
                }
            }
        }
        #endregion
    }
}
