/*
 * Maps an integer flag onto a checkbox through IValue: Value reads 1 when checked and 0 when not.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;


namespace Meta.Web.Common
{
    public class MetaIntCheckBox : CheckBox, IValue
    {
        public void SetParam(object o) { }
        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }
        public object Value
        {
            get
            {
                return this.Checked ? 1 : 0;
            }
            set
            {
                object v = value;
                // An enum is converted to its number first, so a member whose value is 1 checks
                // the box.
                if (value is Enum)
                {
                    v = Convert.ChangeType(v, typeof(int));
                }
                // Null, DBNull and any number other than 1 leave the box unchecked; for example, 2
                // gives false.
                this.Checked = (v != null && !(v is DBNull) && Convert.ToInt32(v) == 1) ? true : false;
            }
        }
        #endregion
    }
}
