/*
 * Binds a page of "Picture" contents to the list, filtered by SortId and Reccommend. It binds
 * during OnPreRender. When PageControl names a sibling Pagination control, that control supplies
 * the page index and size and gets the total count back.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Controls
{
    public class PictureListControl : ContentListControl
    {
        #region DataBind
        public override void DataBind()
        {
            // The defaults are the first page with Size items, used when no pagination control is
            // named or found.
            int pageIndex = 1;
            int pageSize = Size;

            Pagination pagination = null;

            if (!string.IsNullOrEmpty(PageControl))
            {
                // Only the parent's children are searched, so the pagination control must be a
                // sibling of this list.
                pagination = Parent.FindControl(PageControl) as Pagination;
                if (pagination != null)
                {
                    pageIndex = pagination.PageIndex;
                    pageSize = pagination.PageSize;
                }
            }

            SortOrder sortOrder = new SortOrder();
            if (Ordering)
            {
                // The flags are OR-ed, so enabling both options asks for manual order plus
                // descending view count in one request.
                sortOrder.OrderSortFlags |= SortOrderFlags.SortOrder;
            }
            if (SortOrderByTotalView)
            {
                sortOrder.OrderSortFlags |= SortOrderFlags.TotalViewDesc;
            }

            ObjectSet objectSet =
                Contents.GetContents(
                    "Picture", SortId,Reccommend, pageIndex,
                    pageSize,sortOrder);

            if (pagination != null)
            {
                // Writing TotalData back lets the pager work out its page links from the same
                // query.
                pagination.TotalData = objectSet.TotalCount;
            }
            this.DataSource = objectSet.List;
            //绑定数据
            base.DataBind();
        }
        #endregion

        #region OnPreRender
        /// <summary>
        /// 重载OnPreRender
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.DataBind();
        }
        #endregion
    }
}
