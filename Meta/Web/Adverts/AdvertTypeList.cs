/*
 * Drop-down of the AdvertType values for the editor's IValue binding, with item texts localized
 * and the numeric enum value as the selected value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Adverts
{
	public class AdvertTypeList : EnumDropDownList , IValue
	{
	    public void SetParam(object o) { }
		protected override Type GetEnumType()
		{
			return typeof(AdvertType);
		}

        protected override void InaserItem(ListItem item)
        {
            item.Text = MContext.GetString(item.Text);
            base.InaserItem(item);
        }

		public AdvertType Type
		{
			// Parses SelectedValue back into the enum, so "1" becomes AdvertType.Html.
			get { return (AdvertType)int.Parse(SelectedValue); }
		}

        public  Control GetControl()
        {
            return this;
        }

        public  object Value
        {
            get { return int.Parse(SelectedValue); }
            set { SelectedValue = ((int)value).ToString(); }
        }
	}
}
