/*
 * Drop-down that lists the AdvertDisplayStyle values and is exposed through IValue, with the
 * enum's numeric value as the selected value.
 */
using System;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.Adverts
{
    public class AdvertDisplayStyleList : EnumDropDownList, IValue
    {
        public void SetParam(object o) { }
        protected override Type GetEnumType()
        {
            return typeof(AdvertDisplayStyle);
        }

        /// <summary>
        /// Replaces each item's text with its localized string before the base class adds the item.
        /// </summary>
        protected override void InaserItem(ListItem item)
        {
            item.Text = MContext.GetString(item.Text);
            base.InaserItem(item);
        }

        public AdvertDisplayStyle DisplayStyle
        {
            // SelectedValue holds the numeric enum value, for example "1" for Fixed.
            get { return (AdvertDisplayStyle)int.Parse(SelectedValue); }
        }

        #region IValue 成员

        public Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get { return int.Parse(SelectedValue); }
            set { SelectedValue = ((int)value).ToString(); }
        }
        #endregion
    }

    
}
