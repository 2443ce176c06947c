/*
 * Drop-down of brands that binds its items only on the first request; on postbacks view state
 * restores them. The brands come from Brands, filtered by a channel id. That id is set on the
 * control or, failing that, read from the query string. A "-1" placeholder is put at the top after
 * binding. SelectedId and the IValue members expose the chosen brand id as an int, with -1 meaning
 * nothing is chosen.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using FendeVo.Products;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
    public class BrandDropDownList : DropDownList,IValue
    {
        public void SetParam(object o) { }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Binding runs only on the first request. On a postback the items, including the
            // placeholder, come back from view state, and rebinding here would replace them.
            if (!this.Page.IsPostBack)
            {
                DataBind();

                // Inserted after DataBind because binding rebuilds the item list. The value "-1"
                // is what SelectedId returns for this entry.
                this.Items.Insert(0, new ListItem(MContext.GetString("selectnone"), "-1"));
            }
        }

        public override void DataBind()
        {
            List<Brand> brands = null;
            // A ChannelId of zero or more selects brands through GetBrandsForSortF; otherwise
            // GetBrandsForSort(-1) is used. For example, a query string of "c=5" with nothing in
            // view state gives GetBrandsForSortF(5).
            if (ChannelId > -1)
            {
                brands = Brands.GetBrandsForSortF(ChannelId);
            }
            else
            {
                brands = Brands.GetBrandsForSort(-1);
            }


            // Binds a new list holding the same Brand objects, not the list instance returned from
            // Brands.
            List<Brand> brand = new List<Brand>();
 
                foreach (Brand b in brands)
                {
                    brand.Add(b);
                }

            // Each Brand supplies "name" as the item text and "brandid" as the item value.
            DataTextField = "name";
            DataValueField = "brandid";
            DataSource =brand;
            base.DataBind();
        }

        public string RequstKey
        {
            get
            {
                Object o = ViewState["RequstKey"];
                if (o != null)
                    return (string)o;
                return "c";
            }
            set
            {
                ViewState["RequstKey"] = value;
            }
        }

        public int ChannelId
        {
            get
            {
                Object o = ViewState["ChannelId"];
                if (o != null)
                    return (int)o;

                // Falls back to the query-string value under RequstKey, which is "c" unless set.
                // The value is not stored, so each access reads the query string again.
                return MContext.Current.GetIntFromQueryString(RequstKey);

            }
            set
            {
                ViewState["ChannelId"] = value;
            }
        }

        public int SelectedId
        {
            get
            {
                string value = SelectedValue;

                // An empty selection gives -1; a non-numeric value makes int.Parse throw.
                if (!String.IsNullOrEmpty(value))
                    return int.Parse(value);
                return -1;
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }

        #region IValue Members

        public Control GetControl()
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
                // The value must be a boxed int, or the cast throws.
                SelectedId = (int)value;
            }
        }

        #endregion
    }
}
