/*
 * Binds a page of content to a list control, reading the page index and size from a named
 * Pagination control when one is found. Sorting is built from the control's flags, and binding
 * runs again on every PreRender.
 */
namespace FendeVo.Controls
{
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Meta.Portal.Channels;
    using Meta.Web.Common;
    using Meta.Web.Controls;
    using Meta.Controls;

    /// <summary>
    /// 文章列表控件
    /// </summary>
    public class ArticleListControl : ContentListControl 
    {
        #region Public Method

        public override void DataBind()
        {
            int index = 1;
            int size = Size;
            Pagination pager = null;

            // If PageControl is empty or names no Pagination, the list shows page 1 with the
            // control's own Size.
            if (!string.IsNullOrEmpty(PageControl))
            {
                pager = Parent.FindControl(PageControl) as Pagination;
                if (pager != null)
                {
                    index = pager.PageIndex;
                    size = pager.PageSize;
                }
            }

            SortOrder order = new SortOrder();
            // The flags are OR'd together, so Ordering and SortOrderByTotalView can both apply.
            if (Ordering)
                order.OrderSortFlags |= SortOrderFlags.SortOrder;
            if (SortOrderByTotalView)
                order.OrderSortFlags |= SortOrderFlags.TotalViewDesc;


            ObjectSet contents = Contents.GetContents(this.ContentType, SortId, this.Reccommend, index, size, order); 
            // The pager gets the full count so it can work out its number of pages.
            if (pager != null)
                pager.TotalData = contents.TotalCount;

            DataSource = contents.List;
            base.DataBind();
           
        }
        #endregion

        #region Protected

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after base.OnPreRender on every request, so it replaces any earlier binding.
            this.DataBind();
        }

        #endregion
    }
}
