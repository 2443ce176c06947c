/*
 * List control that shows the signed-in user's interaction records of one data type, optionally
 * paged by a sibling Pagination control found by ID.
 */
namespace Meta.Member.Controls
{
    using System;
    using System.Collections.Generic;
    using Meta;
    using Meta.Passport;
    using Meta.Controls;

    /// <summary> 
    /// 用户活动列表
    /// </summary>
    public class ActListControl : MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The pager is looked up among the parent's children by the PageControl ID, "topage"
            // by default; when none is found, -1 is passed for both page index and page size.
            Pagination pager = Parent.FindControl(PageControl) as Pagination;
            int pageIndex = -1, pageSize = -1;
            if (pager != null)
            {
                pageIndex = pager.PageIndex;
                pageSize = pager.PageSize;
            }
            int uid = Users.CurrentUser.UserId;
            var set = Interactions.GetDataByOwnerId(DataType, uid, pageIndex, pageSize);
            if (pager != null)
                pager.TotalData = set.TotalCount;
            // Resource placeholders are replaced in the item template on every load, and the
            // result overwrites ItemFormatString before binding.
            ItemFormatString = ResourceLoader.Replace(ItemFormatString, null);
            this.DataSource = set.List;
            this.DataBind();
        }

        /// <summary>
        /// Type code passed to Interactions.GetDataByOwnerId; kept in view state and "tag" when
        /// unset.
        /// </summary>
        public string DataType
        {
            get
            {
                object v = ViewState["DataType"];
                if (v != null)
                    return (string)v;
                return "tag";
            }
            set { ViewState["DataType"] = value; }
        }
        //使用分页控件
        public string PageControl
        {
            get
            {
                object v = ViewState["PageControl"];
                if (v != null)
                    return (string)v;
                return "topage";
            }
            set { ViewState["PageControl"] = value; }
        }
    }
}
