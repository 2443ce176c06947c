/*
 * Brand list control that binds itself on every load, from one of two sources chosen by
 * ContentStyle. With ContentStyle 0 it asks Brands for a page of brands, using RecID as the
 * recommendation filter. Otherwise it walks up to 1000 product contents and gathers the distinct
 * brands they use, stopping once PageSize brands are found. The paging settings and both switches
 * live in view state with fixed defaults.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls; 

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Portal;
using FendeVo.Products;

namespace FendeVo.Controls
{
    public class BrandListView : MetaDataList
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

        public int RecID
        {
            get
            {
                Object o = ViewState["RecID"];
                if (o != null)
                    return (int)o;

                return -1;
            }
            set
            {
                ViewState["RecID"] = value;
            }
        }
        public int ContentStyle
        {
            get
            {
                Object o = ViewState["ContentStyle"];
                if (o != null)
                    return (int)o;

                return 0;
            }
            set
            {
                ViewState["ContentStyle"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // ContentStyle defaults to 0, so the paged Brands query is the default path.
            if (ContentStyle == 0)
            {
                // RecID fills the recommendation argument, while sort and group stay at -1. The
                // result comes through the Brands cache.
                ObjectSet os = Brands.GetBrands(-1, -1, RecID, PageIndex, PageSize);
            
                DataSource = os.List;
            }
            else
            {
                //取得调用品牌的栏目的内容
                ObjectSet os = FendeVo.Contents.GetContents("product", -1, -1, 1, 1000, new Meta.Web.Common.SortOrder());
                //定义要显示的品牌
                List<Brand> brands = new List<Brand>();
                // For example, products with brand ids 3, 3, 5, 7 and a PageSize of 2 yield brands
                // 3 and 5, and then the loop stops. The count is checked only after a product is
                // handled, so a PageSize of 0 never stops the loop early.
                foreach (Product product in os.List)
                {
                    if (!InArray(product.BrandId, brands))
                        brands.Add(Brands.GetBrand(product.BrandId));
                    if (brands.Count == PageSize)
                        break;
                }

                DataSource = brands;
 
            }

            DataBind();
        }


        /// <summary>
        /// Linear scan comparing BrandId, run once for each product in the loop above.
        /// </summary>
        private bool InArray(int id, List<Brand> bs)
        {
            foreach (Brand b in bs)
            {
                if (b.BrandId == id)
                    return true;
            }

            return false;
        }

    }
}
