/*
 * Lists the products that share a suit name with one product. That product's content id comes from
 * view state when set, and otherwise from the query string under QueryKey, which defaults to "id".
 * On each render the control looks up the product, fetches the products with the same SuitName and
 * binds them, so the page does not call DataBind itself.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using FendeVo;
using FendeVo.Products;
using Meta.Web.Controls;
using Meta.Controls;
namespace FendeVo.Controls
{
    public class SuitProductListView:MetaDataList
    {
        #region  属性
        /// <summary>
        /// 当前分页
        /// </summary>
        public int PageIndex
        {
            get
            {
                // A value set on the control is kept across postbacks in view state. Until one is
                // set, the getter returns the default; the same pattern holds for every property
                // here.
                if (this.ViewState["PageIndex"] != null)
                    return (int)this.ViewState["PageIndex"];
                return 1;
            }
            set
            {
                this.ViewState["PageIndex"] = value;
            }
        }
        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize
        {
            get
            {
                if (this.ViewState["PageSize"] != null)
                    return (int)this.ViewState["PageSize"];
                return 1;
            }
            set
            {
                this.ViewState["PageSize"] = value;
            }
        }
        /// <summary>
        /// URL查询字符串
        /// </summary>
        public string QueryKey
        {
            get
            {
                if (this.ViewState["QueryKey"] != null)
                    return (string)this.ViewState["QueryKey"];
                return "id";
            }
            set
            {
                this.ViewState["QueryKey"] = value;
            }
        }
        /// <summary>
        /// 内容ID
        /// </summary>
        public Guid ContentID
        {
            get
            {
                if (this.ViewState["ContentID"] != null)
                    return (Guid)this.ViewState["ContentID"];
                // Parses the Guid from the query parameter named by QueryKey, so ?id=<guid>
                // selects the product whose suit is listed.
                return MContext.Current.GetGuidFromQueryString(QueryKey);
            }
            set
            {
                this.ViewState["ContentID"] = value;
            }
        }
        #endregion
        public override void DataBind()
        {
            Product p = Contents.GetContent("product", ContentID) as Product;
            // If the id matches no content, or the content is not a Product, nothing is bound and
            // the list keeps whatever data source it already had.
            if (p != null)
            {
                List<Product> tempList=ProductManager.GetProducts(p.SuitName);
                this.DataSource = tempList;
                base.DataBind();
            }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            // Binding inside Render means the list uses the id as it stands at render time,
            // including any value set during the page's event handlers.
            DataBind();
            base.Render(writer);
        }
    }
}
