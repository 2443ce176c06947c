using System;
using Meta;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
	public class MetaIntCheckBox : CheckBox, IValue
	{
		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			Text = ResourceLoader.Replace(Text);
			base.Render(writer);
		}
		#region IValue Members

		/// <summary>
		/// 获取或设置控件的默认值
		/// </summary>
		public new object Value
		{
			get
			{
				return this.Checked ? 1 : 0;
			}
			set
			{
				object v = value;
				// Enum values are converted to their underlying int first, because unboxing an
				// enum straight to int throws.
				if (value is Enum) v = Convert.ChangeType(v, typeof(int));
				// Only exactly 1 checks the box; 0, 2 or -1 all clear it, and a value that
				// cannot be converted to an int throws.
				this.Checked = Convert.ToInt32(v) == 1 ? true : false;
			}
		}

		public void SetParam(object o)
		{
		}

		#endregion
	}
}
