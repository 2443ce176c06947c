/*
 * Data list of the products of one brand, paged by settings kept in view state. The brand id comes
 * from view state when set, else from the query string under QueryKey ("b" by default). Data is
 * fetched and bound inside Render, so the property values in place just before rendering are the
 * ones used.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Portal;
using Meta.Portal.Channels; 
using FendeVo.Products;

namespace FendeVo.Controls
{
    public class BrandProductListView : MetaDataList
    {
        public int PageIndex
        {
            get
            {
                Object o = ViewState["PageIndex"];
                if (o != null)
                    return (int)o;

                return 1;
            }
            set
            {
                ViewState["PageIndex"] = value;
            }
        }

        public int PageSize
        {
            get
            {
                Object o = ViewState["PageSize"];
                if (o != null)
                    return (int)o;

                return 1;
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }

        public string QueryKey
        {
            get
            {
                Object o = ViewState["QueryKey"];
                if (o != null)
                    return (string)o;

                return "b";
            }
            set
            {
                ViewState["QueryKey"] = value;
            }
        }

        public int BrandId
        {
            get
            {
                Object o = ViewState["BrandId"];
                if (o != null)
                    return (int)o;

                // Not stored in view state, so each access reads the query string again.
                return MContext.Current.GetIntFromQueryString(QueryKey);

            }
            set
            {
                ViewState["BrandId"] = value;
            }
        }
        public override void DataBind()
        {
            // Only the brand filter is applied: channel, sort and recommendation are passed as -1.
            // Results come through the ProductManager cache.
            ObjectSet os = ProductManager.GetProducts(-1, BrandId, -1, -1, PageIndex, PageSize, new Meta.Web.Common.SortOrder());
            DataSource = os.List;
            base.DataBind();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Binding here means the list is reloaded on every request, postbacks included, and
            // replaces any earlier binding.
            DataBind();

            base.Render(writer);
        }
    }
}
