/*
 * Drop-down of user groups, showing GroupName and posting GroupId. It binds in OnInit on every
 * request, before postback data is applied, so the posted selection is matched against freshly
 * loaded groups. SelectedId and Value give the chosen group id as an int, with -1 when the
 * selection is empty.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta;
using Meta.Contents;




namespace Meta.Web.UI
{
    /// <summary>
    ///  用户组选择控件 
    /// </summary>
    public class UserGroupDropDownList : DropDownList, Meta.Controls.IValue
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            DataTextField = "GroupName";
            DataValueField = "GroupId";
            DataSource = UserGroups.GetGroups();
            DataBind();

        }

        /// <summary>
        /// 获取或设置所选栏目
        /// </summary>
        public int SelectedId
        {
            get
            {
                string t = SelectedValue;
                if (!string.IsNullOrEmpty(t))
                {
                    // Parses the GroupId posted as the item value.
                    return int.Parse(t);
                }
                return -1;
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }

        public void SetParam(object o)
        {

        }

        #region IValue 成员

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                // The cast needs a boxed int, and setting an id not in the list is rejected by the
                // DropDownList.
                SelectedId = (int)value;
            }
        }

        #endregion
    }
}
