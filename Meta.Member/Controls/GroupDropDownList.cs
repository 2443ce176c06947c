/*
 * Drop-down of the current user's groups of one GroupType, headed by an "All" entry whose value is
 * -1. GroupType lives in ViewState and can be set from a URL-style parameter string through
 * SetParam. It must be set before the first OnLoad, because the items are filled only on the
 * first, non-postback load and come back from view state afterwards. SelectedId and Value expose
 * the selection as an int.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Controls;

namespace Meta.Member.Controls
{
    public class GroupDropDownList:DropDownList,IValue
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.Page.IsPostBack)
            {
                List<Group> gs=GroupAccess.GetGroups(Meta.Passport.Users.CurrentUser.UserId, this.GroupType);
                foreach (Group g in gs)
                {
                    this.Items.Add(new ListItem(g.Name, g.GroupId.ToString()));
                }
                // Inserted after the groups are added, at index 0, so it always appears first.
                this.Items.Insert(0,new ListItem(ResourceLoader.GetString("All"), "-1"));
            }
        }
        public GroupType GroupType
        {
            set { this.ViewState["GroupType"] = value; }
            get{
                Object o=this.ViewState["GroupType"];
                if(o!=null)
                    return (GroupType)o;
                // Friend is used when GroupType was never set.
                return GroupType.Friend;
            
            }
                
        }
        #region IValue 成员

        public int SelectedId
        {
            set
            {
                // Assigning a value that is not in the list throws, which is swallowed and leaves
                // the selection unchanged.
                try
                {
                    this.SelectedValue = value.ToString();
                }
                catch { }
            }
            get {
                // Both an empty selection and the "All" entry yield -1.
                if (this.SelectedIndex != -1)
                    return int.Parse(this.SelectedValue);
                return -1;
            }
        }

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                // The cast requires a boxed int, and any other type throws.
                this.SelectedId = (int)value;
            }
        }

     
        public void SetParam(object o)
        {
            if (o == null) return;
            UrlParams p = new UrlParams(o.ToString());
            string gt = p["GroupType"];
            if (!string.IsNullOrEmpty(gt))
                this.GroupType = (GroupType)Enum.Parse(typeof(GroupType),gt) ;
        }
        #endregion
    }
}
