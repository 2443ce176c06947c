/*
 * A drop-down of TaskThreadType values with localized labels. It exposes the selection as the
 * enum, both through ThreadType and through IValue.
 */
using System;
using System.Text;
using Meta.Tasking;
using Meta.Controls;
using Meta.Data;
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
    public class TaskThreadTypeList : EnumDropDownList, IValue
    {
        protected override Type GetEnumType()
        {
            return typeof(TaskThreadType);
        }

        /// <summary>
        /// Each item's text is replaced by its resource string before the base class inserts it.
        /// </summary>
        protected override void InaserItem(ListItem item)
        {
            item.Text = ResourceLoader.GetString(item.Text);
            base.InaserItem(item);
        }

        /// <summary>
        /// Item values are the numeric enum values. The setter writes a value of 2 as "2", and the
        /// getter parses it back. int.Parse throws if the selected value is empty or not a number.
        /// </summary>
        public TaskThreadType ThreadType
        {
            get
            {
                return (TaskThreadType)int.Parse(SelectedValue);
            }
            set
            {
                SelectedValue = ((int)value).ToString();
            }
        }

        #region IValue Members

        public void SetParam(object o)
        {
        }

        public object Value
        {
            get
            {
                return ThreadType;
            }
            set
            {
                // Expects a TaskThreadType; a value of another type fails the cast.
                ThreadType = (TaskThreadType)value;
            }
        }

        #endregion
    }
}
