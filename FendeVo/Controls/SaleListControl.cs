/*
 * Lists discounted products in a data list, one page at a time. Size and PageControl are kept in
 * ViewState. DataBind looks up a Pagination control by the PageControl ID in the parent, takes its
 * page index and size, and gives it back the total count. OnPreRender binds on every request.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using FendeVo.Products;
using Meta.Web.Configuration;
using Meta;
using FendeVo;
using Meta.UC;
using Meta.Web;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Controls{
	/// <summary>
	/// 折扣产品列表控件,说明：
	/// Size -> 数量
	/// </summary>
	public class SaleListControl : Meta.Controls.MetaDataList {
        #region 属性

        /// <summary>
        /// 列表条数
        /// </summary>
        public int Size {
            // Defaults to 10 rows. A pager found in DataBind overrides this.
            get {
                object size = this.ViewState["Size"];
                if (size != null) {
                    return (int)size;
                }
                return 10;
            }
            set {
                this.ViewState["Size"] = value;
            }
        }

        /// <summary>
        /// 分页控件
        /// </summary>
        public string PageControl {
            // ID of a Pagination control found in the same parent. An empty ID means no paging:
            // page 1 of Size rows.
            get {
                object c = this.ViewState["PageControl"];
                if (c != null) {
                    return (string)c;
                }
                return "";
            }
            set {
                this.ViewState["PageControl"] = value;
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 绑定数据
        /// </summary>
        public override void DataBind() {
            int pageindex = 1;
            int pagesize = Size;

            Meta.Controls.Pagination c = null;
            if (!string.IsNullOrEmpty(this.PageControl)) {
                c = this.Parent.FindControl(this.PageControl) as Meta.Controls.Pagination;
                // The pager's page size replaces Size whenever the pager is found.
                if (c != null) {
                    pageindex = c.PageIndex;
                    pagesize = c.PageSize;
                }
            }
            // Passes -1 for both brand and sort, and an empty SortOrder.
            Meta.Web.Common.ObjectSet os = FendeVo.Products.ProductManager.GetPromotionProducts(-1, -1, pageindex, pagesize, new Meta.Web.Common.SortOrder());
            if (c != null) {
                // Giving the pager the total row count lets it work out its page count.
                c.TotalData = os.TotalCount;
            }
            this.DataSource = os.List;
            base.DataBind();
        }

        /// <summary>
        /// 预加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e) {
            // Binding after the page's events means a page change made on postback is shown on the
            // same request.
            base.OnPreRender(e);
            this.DataBind();
        }

        #endregion


    }
}
