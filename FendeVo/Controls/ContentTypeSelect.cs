/*
 * Drop-down of the content types enabled in configuration. An optional "none" entry with ID -1 can
 * come first. The list is bound once, on the first load, and Value returns the selected entry as
 * an int.
 */
using System;
using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
	public class ContentTypeSelect:DropDownList,IValue
	{
	    public void SetParam(object o) { }
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Items are bound only on the first request. On postbacks they come back from view
			// state, so the user's selection is kept.
			if(!this.Page.IsPostBack)
			{
				DataBind() ;
			}
		}

		public string NoneText
		{
			get{
				object v = ViewState["NoneText"];
				if(v!=null)
					return (string)v;
				// Defaults to the localized "selectnone" resource text.
				return MContext.GetString("selectnone");
			}
			set{
				ViewState["NoneText"]=value;
			}

		}

		public bool InsertNull
		{
			get{
				object v = ViewState["InsertNull"];
				return	v==null ? true:(bool)v;
			}
			set{
				ViewState["InsertNull"] = value;
			}

		}

		public override void DataBind()
		{
			ContentTypeCollection dataSource = new ContentTypeCollection();
			if( InsertNull )
			{
				// The placeholder uses ID -1, so Value returns -1 when nothing has been chosen.
				ContentType all = new ContentType( );
				all.ID = -1;
				all.Name = NoneText;
				dataSource.Add( all );
			}

			foreach( ContentType ty in ContentConfiguration.Current.Items )
			{
				// Disabled types are left out of the list.
				if( ty.Enable ) dataSource.Add( ty );
			}
			this.DataSource = dataSource;
			// Each item's text comes from its "GetCultureName" member and its value from "id".
			this.DataTextField = "GetCultureName";
			this.DataValueField = "id";
		
			base.DataBind ();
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
				// int.Parse throws if SelectedValue is empty or not numeric.
				return int.Parse(this.SelectedValue);
			}
			set
			{
				this.SelectedValue = value.ToString();
			}
		}

		#endregion
	}
}
