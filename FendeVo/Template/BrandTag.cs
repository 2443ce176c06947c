/*
 * Template tag that looks up a brand from its "ID" attribute and returns it as the data provider.
 * Before returning, it copies the brand's name into the template's attributes and view state.
 */
using System;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal;
using Meta.Portal.Tags;
using FendeVo.Products; 

namespace FendeVo.Template
{
    public class BrandTag : DataView
    {
        public BrandTag(string expression)
            : base(expression)
        {
        }

        public BrandTag(string att, string par)
            : base(att, par)
        {
        }

        protected override object GetProvider()
        {
            try
            {
                string categoryID = Template.Attributes["ID"];

                // A missing or empty ID returns null without any lookup.
                if (!String.IsNullOrEmpty(categoryID))
                {
                    // A non-numeric ID makes int.Parse throw, and a null brand fails at
                    // brand.Name. Both land in the empty catch, and the method returns null.
                    int id = int.Parse(categoryID);
                    Brand brand = Brands.GetBrand(id);

                    Template.Attributes["name"] = brand.Name;
                    // The original ID text is kept under "brandID" alongside the name.
                    Template.Attributes["brandID"] = categoryID;
                    Template.ViewState["__name"] = brand.Name;

                    return brand;
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
