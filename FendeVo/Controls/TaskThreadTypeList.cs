/*
 * Drop-down over the TaskThreadType enum, which it hands to the EnumDropDownList base through
 * GetEnumType. Before the base adds each item, its text is replaced by the localized string for
 * Thread_ plus the original text. The selection converts between the enum and its integer value.
 */
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Tasking;
using Meta.Web.Common;

namespace FendeVo.Controls
{
    public class TaskThreadTypeList : EnumDropDownList, IValue
    {
        public void SetParam(object o) { }
        protected override Type GetEnumType()
        {
            return typeof(TaskThreadType);
        }
        protected override void InaserItem(ListItem item)
        {
            // An item with text X gets the localized string for the key Thread_X.
            item.Text = MContext.GetString("Thread_" + item.Text);
            base.InaserItem(item);
        }

        public Meta.Tasking.TaskThreadType ThreadType
        {
            get
            {
                // The selected value holds the enum's integer value as a string.
                return (Meta.Tasking.TaskThreadType)int.Parse(SelectedValue);
            }
            set
            {
                SelectedValue = ((int)value).ToString();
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
                return ThreadType;
            }
            set
            {
                // value must be a boxed TaskThreadType; any other type throws on the cast.
                ThreadType = (Meta.Tasking.TaskThreadType)value;
            }
        }

        #endregion
    }
}
