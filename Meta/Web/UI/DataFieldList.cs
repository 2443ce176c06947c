/*
 * A drop-down of table field names read from DataHelper.DataProvider, exposed through IValue as
 * the selected field name. Items are bound only on the first request and are carried across
 * postbacks by the list's view state.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class DataFieldList : DropDownList, IValue
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack)
            {
                DataBind();
            }
        }

        public override void DataBind()
        {
            // Any exception from reading the fields or binding is discarded, which leaves the list
            // unbound.
            try
            {
                DbFieldInfo[] fis = DataHelper.DataProvider.GetTableFields();
                List<DbFieldInfo> infos = new List<DbFieldInfo>();
                foreach (DbFieldInfo fi in fis)
                {
                    // The names are compared in lower case, so "OwnerId" is excluded as well.
                    if (fi.FieldName.ToLower() != "ownerid" &&
                        fi.FieldName.ToLower() != "datatype" &&
                        fi.FieldName.ToLower() != "ownertype")
                    {
                        infos.Add(fi);
                    }
                }

                DataSource = infos;
                DataTextField = "FieldName";
                DataValueField = "FieldName";
                base.DataBind();
            }
            catch { }
        }

        #region IValue Members

        public void SetParam(object o)
        {
        }

        public object Value
        {
            get
            {
                return SelectedValue;
            }
            set
            {
                // Null is ignored and keeps the current selection.
                if (value != null)
                {
                    SelectedValue = value.ToString();
                }
            }
        }

        #endregion
    }
}
