/*
 * Builds a paged product list from the query string when the child controls are attached. A
 * category parameter "c" above -1 selects a listing by category and brand; otherwise the "w",
 * "ci", "bi", "m" and "a" parameters drive a keyword and price search. The pager supplies the page
 * index and size and receives the total count. Changing the brand dropdown redirects to the same
 * path with the current category and the chosen brand.
 */
using System;
using System.Web;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using FendeVo.Products;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
namespace FendeVo.Controls
{
    public class GoodsListControl : BaseTemplateControl
    {
        private BrandDropDownList brandList;
        private MetaDataList goodslist;
        private Pagination toPage;
        private int cnID;
        protected override void AttachChildControls()
        {
            //搜索品牌...
            brandList = this.FindControl("brandList") as BrandDropDownList;
            goodslist = this.FindControl("goodslist") as MetaDataList;
            toPage = this.FindControl("toPage") as Pagination;

            if (brandList != null)
                brandList.SelectedIndexChanged +=
                    new EventHandler(brandList_SelectedIndexChanged);
            Meta.Web.CurrentContext mc = MContext.Current;
            //商品列表
            cnID = mc.GetIntFromQueryString("c");
            ObjectSet os = null;
            // Any value above -1 counts as a category, so c=0 also takes this branch rather than
            // the search.
            if (cnID > -1)
            {
                int brandID = mc.GetIntFromQueryString("b");
                os = ProductManager.GetProducts(cnID, brandID,-1,-1,toPage.PageIndex, toPage.PageSize, new SortOrder());
                
            }
            else
            {
                //搜索商品
                string keyWord = mc.QueryString["w"];
                int cid = mc.GetIntFromQueryString("ci");
                int bid = mc.GetIntFromQueryString("bi");
                int low = mc.GetIntFromQueryString("m", 0);
                // The second argument is passed as the fallback bound for the price range: 0 for
                // "m" and 1000000 for "a".
                int high = mc.GetIntFromQueryString("a", 1000000);
                os = ProductManager.Search(cid, bid, keyWord, low, high, toPage.PageIndex, toPage.PageSize, new SortOrder());
            }
            // The pager gets the count of all matching rows, not just this page, so it can work
            // out its page links.
            toPage.TotalData = os.TotalCount;
            goodslist.DataSource = os.List;
            goodslist.DataBind();

        }
        void brandList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string url = Page.Request.Url.AbsolutePath;
            // Reuses cnID from the request that built the list and drops every other query
            // parameter, so any search terms are lost after the redirect.
            Page.Response.Redirect(url + "?c=" + cnID + "&b=" + brandList.SelectedId);
        }

    }
}
