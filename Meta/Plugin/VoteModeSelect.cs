/*
 * A drop-down editor over the VoteMode enum that relabels its items and exposes the selection as a
 * VoteMode through IValue.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Controls;
namespace Meta.Plugin
{
    	/// <summary>
    	/// VoteModeSelect 的摘要说明
    	/// </summary>
    	public class VoteModeSelect:EnumDropDownList,IValue 
        {

            protected override Type GetEnumType()
            {
                return typeof(VoteMode);
            }
            protected override void InaserItem(ListItem item)
            {
                // Any enum name ending in Radio is shown as 单选, and every other name as 多选.
                item.Text = item.Text.EndsWith("Radio") ? "单选" : "多选";
                base.InaserItem(item);
            }
            public VoteMode SelectType
            {
                // int.Parse throws when nothing is selected or the selected value isn't numeric.
                get { return (VoteMode)int.Parse(SelectedValue); }
            }
            

            #region IValue 成员

            public void SetParam(object o)
            {
            }

            public new object Value
            {
                get
                {
                    return SelectType;
                }
                set
                {
                    // value is unboxed as int, so null or a value that does not unbox to int
                    // throws.
                    SelectedValue = ((int)value).ToString();
                }
            }

            #endregion
        }
}
