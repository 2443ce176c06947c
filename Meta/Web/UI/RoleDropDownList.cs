/*
 * Wraps a drop-down list of roles that fills itself once per page and exposes the chosen role as
 * an integer id, through both a typed property and the untyped IValue property.
 */
namespace Meta.Web.UI
{
	using System;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using Meta.Controls;
	using Meta.Passport;

	public class RoleDropDownList : System.Web.UI.WebControls.DropDownList, IValue
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Binds only on the first request; on postbacks the items come back from view state,
			// so the posted selection is not reset.
			if ( !Page.IsPostBack )
			{
				DataTextField = "roleName";
				DataValueField = "roleId";
				DataSource = Meta.Passport.Roles.GetRoles();
				DataBind();
			}
		}

		public int SelectedId
		{
			get
			{
				// An empty selection yields -1; a value that is not an integer makes int.Parse
				// throw.
				string selected = SelectedValue;

				if ( !string.IsNullOrEmpty(selected) )
				{
					return int.Parse(selected);
				}

				return -1;
			}
			set
			{
				SelectedValue = value.ToString();
			}
		}

		public void SetParam(object o)
		{
		}

		public object Value
		{
			get
			{
				return SelectedId;
			}
			set
			{
				// The unboxing cast throws InvalidCastException unless the object is a boxed int.
				SelectedId = (int) value;
			}
		}
	}
}
