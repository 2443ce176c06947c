/*
 * Drop-down over the PageParamType enum, with its items supplied by EnumDropDownList through
 * GetEnumType. The selection is read and written as the enum's integer value, and Value exposes it
 * as the enum.
 */
using Meta.Controls;
using Meta.Contents;
namespace Meta.Web.UI
{
    public class PageParamTypeList : EnumDropDownList,IValue
    {
        protected override global::System.Type GetEnumType()
        {

            return typeof(PageParamType);
        }
        #region IPropertyValue ≥…‘±
        public PageParamType PageParamType
        {
            get { return (PageParamType)global::System.Int32.Parse(SelectedValue); }
            set { SelectedValue = ((int)value).ToString(); }
        }
        public void SetParam(object o)
        {

        }

        public object Value
        {
            get
            {
                return PageParamType;
            }
            set
            {
                PageParamType = (PageParamType)value;
            }
        }
        #endregion
    }
}
