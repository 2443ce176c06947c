using Meta.Web.Controls;

namespace Meta.Web.Common
{
    public class MetaColorList : ColorDropDownList, IValue
    {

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
                if (value != null)
                    SelectedValue = value.ToString();
            }
        }
        #endregion
    }
}
