/*
 * A drop-down list filled from enumeration items: either all items of the type named by TypeCode
 * or the children of ParentId, with ParentId winning when both are set. Both settings live in view
 * state, so they must be assigned before OnLoad binds on the first request, and they survive
 * postbacks. Selection is exposed as the item id (SelectedId, Value), as the item code
 * (SelectedCode) or as the item itself, and each of these goes through an Enumerations lookup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using System.Collections.Generic;

namespace Meta.Web.Common
{
	public class EnumerationDropDownList : DropDownList,IValue
	{
	    public void SetParam(object o) { }
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Binding happens only on the first request; on postbacks the items come back from
			// view state. The none entry is inserted after DataBind because binding replaces the
			// item list, so inserting it first would lose it.
			if(!this.Page.IsPostBack)
			{
				DataBind();
				this.Items.Insert(0,new ListItem(MContext.GetString("selectnone"),"-1"));
			}
		}

        public override void DataBind()
        {
            // Any failure during lookup or binding is swallowed, leaving the previous items in
            // place.
            try
            {
                // With neither a type code nor a parent there is nothing to look up, so the list
                // keeps whatever items it already had.
                if (string.IsNullOrEmpty(TypeCode) && ParentId == -1)
                    return;
                this.DataTextField = "text";
                this.DataValueField = "id";
                List<EnumItem> items = new List<EnumItem>();
                if (ParentId == -1)
                    items = Enumerations.GetEnums(TypeCode);
                else
                    items = Enumerations.GetEnumChilds(ParentId);
                
                List<EnumItem> dataItems = new List<EnumItem>();
                foreach (EnumItem contentType in items)
                {
                    dataItems.Add(contentType);
                }
                this.DataSource = dataItems;
                base.DataBind();
            }
            catch { }
        }
		
		public string TypeCode
		{
			get
			{
				object  typeCode = ViewState["TypeCode"];
				if(typeCode!=null)
					return (string)typeCode;
				return "";
			}
			set
			{
				ViewState["TypeCode"] = value;
			}
		}

        public int ParentId
        {
            get
            {
                object parentId = ViewState["ParentId"];
                if (parentId != null)
                    return (int)parentId;
                return -1;
            }
            set
            {
                ViewState["ParentId"] = value;
            }
        }

        public int SelectedId
        {
            get
            {
                // The none entry has the value "-1", so choosing it yields -1, the same as an
                // empty selection.
                string id = SelectedValue;
                if (!string.IsNullOrEmpty(id))
                    return int.Parse(id);
                return -1;
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }

        public string SelectedCode
        {
            get
            {
                EnumItem eItem = SelectedEnumItem;
                if (eItem != null)
                    return eItem.Code;
                return "";
            }
            set
            {
                EnumItem eItem = Enumerations.GetEnumItem(value);
                if (eItem == null)
                {
                    SelectedIndex = -1;
                    return;
                }

                SelectedValue = eItem.Id.ToString();
            }
        }

        public EnumItem SelectedEnumItem
        {
            get
            {
                return Enumerations.GetEnumItem(SelectedId);
            }
            set
            {
                SelectedValue = value.Id.ToString();
            }
        }

		#region IValue ≥…‘±
		public System.Web.UI.Control GetControl()
		{
			return this;
		}

		public object Value
		{
			get
			{
				return SelectedId;
			}
			set
			{
				SelectedId = (int)value;
			}
		}
		#endregion
	}
}
