/*
 * Drop-down of theme names, filled on the first load, with each key used as both text and value.
 * An optional "System" item with an empty value can be placed first.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta;

namespace FendeVo.Controls
{
	public class ThemeDropDownList:DropDownList,IValue 
	{
	    public void SetParam(object o) { }
		public ThemeDropDownList()
		{}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if(!Page.IsPostBack)
			{
				System.Collections.Specialized.NameValueCollection themes = Themes.ThemeCollection;
		
				// Only the collection keys are shown; the values stored under them are not used.
				foreach( string key in themes.Keys)
				{
					this.Items.Add(new ListItem( key,key) );
				}

				if(this.SelectedValueNone) 
				{
					this.Items.Insert(0,new ListItem("System","") );
				}
			}
		}

		#region IValue 成员

		public object Value
		{
			get
			{
				return this.SelectedValue;
			}
			set
			{
				this.SelectedValue = value.ToString();
			}
		}
		#endregion

		#region IValue 成员

		public System.Web.UI.Control GetControl()
		{
			return this;
		}

		#endregion

		public bool SelectedValueNone
		{
			get
			{
				object v = ViewState["SelectedValueNone"];
				// False unless it has been set explicitly.
				return v!=null && (bool)v;
			}
			set{
				ViewState["SelectedValueNone"]=value;
			}
		}
	}
}
