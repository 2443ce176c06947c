/*
 * A check box exposed through IValue; Value reads and writes the Checked state, and SetParam does
 * nothing.
 */
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;

namespace Meta.Web.Common
{
    public class MetaCheckBox : CheckBox, IValue
    {
        public void SetParam(object o) { }
        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }
        public object Value
        {
            get {
                return this.Checked;
            }
            set {

                // Value must be a boxed bool; null or any other type throws on the cast.
                this.Checked = (bool)value;

            }
        }
        #endregion
    }
}
