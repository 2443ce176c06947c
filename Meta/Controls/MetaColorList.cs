/*
 * Exposes the colour drop-down's selection as an object Value; reading returns the selected value
 * string, and writing null leaves the selection unchanged.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta;

namespace Meta.Controls
{
	public class MetaColorList : ColorDropDownList,IValue
	{
		public new object Value
		{
			get
			{
				return this.SelectedValue;
			}
			set
			{
				if (value != null)
				{
					this.SelectedValue = value.ToString();
				}
			}
		}

		public void SetParam(object o)
		{ }
	}
}
