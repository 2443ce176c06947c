/*
 * A drop-down of InputType enum members, where each member's text is replaced by its localized
 * string before the base adds it. The selected value is the member's integer, exposed as InputType
 * and through IValue.
 */
using System;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;


namespace Meta.Web.Common
{
    public class _InputTypeList : EnumDropDownList, IValue
    {
        public void SetParam(object o) { }
        protected override Type GetEnumType()
        {
            return typeof(InputType);
        }

        protected override void InaserItem(ListItem item)
        {
            item.Text = MContext.GetString(item.Text);
            base.InaserItem(item);
        }

        public InputType InputType
        {
            get {
                // An empty or non-numeric selection makes int.Parse throw.
                return (InputType)int.Parse(this.SelectedValue);
            }
            set {
                this.SelectedValue = ((int)value).ToString();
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
                return this.InputType;
            }
            set
            {
                // Value must be an InputType or its boxed integer; any other type throws on the
                // cast.
                this.InputType = (InputType)value;
            }
        }

        #endregion
    }
}
