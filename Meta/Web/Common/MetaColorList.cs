/*
 * Lets form code read and write this color drop-down's selection through IValue, so it can be used
 * like the other value controls.
 */
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Common
{
    public class MetaColorList : ColorDropDownList, IValue
    {
        public void SetParam(object o) { }

        #region IValue ≥…‘±
        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return SelectedValue;
            }
            set
            {
                // A null value leaves the current selection unchanged.
                if (value != null)
                    SelectedValue = value.ToString();
            }
        }
        #endregion
    }
}
