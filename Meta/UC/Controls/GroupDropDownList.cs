/*
 * Drop-down of the signed-in user's groups, filtered by GroupType, with an extra first entry of
 * value -1 that stands for all groups. It binds itself in OnLoad only on the first request and
 * relies on view state afterwards. It exposes the selection as an int through SelectedId and
 * through IValue.Value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;

namespace Meta.UC.Controls
{
    public class GroupDropDownList : DropDownList, IValue
    {
        public void SetParam(object o) { }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.Page.IsPostBack)
            {
                this.DataBind();
                // Inserted after DataBind because binding replaces the item list; SelectedId
                // reports this entry as -1.
                this.Items.Insert(0, new ListItem("全部", "-1"));
            }
        }

        public GroupType GroupType
        {
            get
            {
                // Falls back to GroupType.All when view state holds nothing.
                object color = this.ViewState["GroupType"];
                if (color != null)
                {
                    return (GroupType)color;
                }
                return GroupType.All;
            }
            set
            {
                this.ViewState["GroupType"] = value;
            }
        }

        public override void DataBind()
        {
            int currentUserId = MContext.Current.User.UserId;
            List<Group> groups = new List<Group>();

            foreach (Group g in Groups.GetGroups(currentUserId, this.GroupType))
            {
                groups.Add(g);
            }

            this.DataSource = groups;

            this.DataTextField = "Name";
            // Item text comes from each Group's Name and the item value from groupID; SelectedId
            // parses that value back with int.Parse.
            this.DataValueField = "groupID";
            base.DataBind();
        }

        public int SelectedId
        {
            get
            {
                // Returns -1 both when nothing is selected and when the all entry is selected.
                if (this.SelectedIndex != -1)
                {
                    return int.Parse(this.SelectedValue);
                }
                return -1;
            }
            set
            {
                // When the list has items but none has this value, setting SelectedValue throws;
                // the empty catch swallows that, so an unknown id is ignored.
                try
                {
                    this.SelectedValue = value.ToString();
                }
                catch { }
            }
        }

        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public object Value
        {
            get
            {
                return this.SelectedId;
            }
            set
            {
                // The value must be a boxed int, otherwise the cast throws.
                this.SelectedId = (int)value;
            }
        }

        #endregion
    }
}
