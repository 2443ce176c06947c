/*
 * Drop-down listing the OrderState enum values with localized item texts. The selection is exposed
 * as an OrderState through State, and through the IValue interface as a boxed object.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

using FendeVo.Products;

namespace FendeVo.Controls
{
	public class OrderStateDropDownList : EnumDropDownList, IValue
	{
		public void SetParam(object o) { }
		public OrderStateDropDownList()
		{
		}

		protected override Type GetEnumType()
		{
			return typeof(OrderState);
		}

		/// <summary>
		/// Each item's text is swapped for its localized string before the base class adds the
		/// item.
		/// </summary>
		protected override void InaserItem(ListItem item)
		{
			item.Text = MContext.GetString(item.Text);
			base.InaserItem(item);
		}

		public OrderState State
		{
			// SelectedValue holds the enum's integer value; int.Parse throws if it is empty or not
			// a number.
			get { return (OrderState)int.Parse(SelectedValue); }
			set { SelectedValue = ((int)value).ToString(); }
		}

		#region IValue 成员

		public System.Web.UI.Control GetControl()
		{
			return this;
		}

		public object Value
		{
			get
			{
				return State;
			}
			set
			{
				// The value must be a boxed OrderState (or its underlying int), otherwise the cast
				// throws.
				State = (OrderState)value;
			}
		}

		#endregion
	}
}
