/*
 * Drop-down of the InputType enum values with localized labels. Value reads and writes the
 * selection as an InputType.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using InputType = Meta.Web.Common.InputType;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for InputTypeList.
	/// </summary>
	public class InputTypeList:EnumDropDownList,IValue
	{
	    public void SetParam(object o) { }
		#region IValue 成员
		public object Value
		{
			get
			{
				return this.InputType;
			}
			set
			{
				this.InputType = (InputType)value;
			}
		}
		#endregion

		#region IValue 成员

		public System.Web.UI.Control GetControl()
		{
			return this;
		}

		#endregion

		public InputType InputType
		{
			get
			{
				// Items store the enum's integer value as a string. For example, "2" is parsed and
				// cast to (InputType)2.
				return (InputType)int.Parse(this.SelectedValue );
			}
			set
			{
				this.SelectedValue = ((int)value).ToString();
			}
		}
	
		protected override Type GetEnumType()
		{
			return typeof(InputType);
		}

		protected override void InaserItem(System.Web.UI.WebControls.ListItem item)
		{
			
			// Each item's text is treated as a resource key and replaced with the localized string
			// before the base adds the item.
			item.Text = MContext.GetString( item.Text);
			base.InaserItem (item);
		}
	}
}
