/*
 * Data-bound list of content items of one ContentType, filtered by a sort id and a recommend value
 * and optionally paged. DataBind reads the page index and size from a sibling Pagination control
 * named by PageControl, when one is found. It then queries Contents.GetContents with the ordering
 * flags and writes the total count back to that pager. Binding happens in OnPreRender so the
 * pager's state from earlier events is used.
 */
using System;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Configuration;

namespace FendeVo.Controls
{
    public class ContentListControl : MetaDataList
    {
        public int SortId
        {
            get
            {
                // A value set on the control wins here; the query string, keyed by QueryKey, is
                // used only when none was set.
                object obj = ViewState["sortid"];
                if (obj == null)
                {
                     // -1 when the query value is missing or can't be read.
                     return GetIntFromQueryString(QueryKey);
                }
                return (int)obj;
            }
            set
            {
                ViewState["sortid"] = value;
            }
        }

        public int Reccommend
        {
            get
            {
                object o = ViewState["Reccommend"];
                if (o != null)
                {
                    return (int)o;
                }
                return -1;
            }
            set
            {
                ViewState["Reccommend"] = value;
            }
        }

        public bool Ordering
        {
            get
            {
                object o = ViewState["Ordering"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["Ordering"] = value;
            }
        }

        public bool SortOrderByTotalView
        {
            get
            {
                object o = ViewState["SortOrderByTotalView"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["SortOrderByTotalView"] = value;
            }
        }
        public int Size
        {
            get
            {
                object o = ViewState["Size"];
                if (o != null)
                {
                    return (int)o;
                }
                // Page size used when no pager is found.
                return 10;
            }
            set
            {
                ViewState["Size"] = value;
            }
        }

        public string PageControl
        {
            get
            {
                object o = ViewState["PageControl"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["PageControl"] = value;
            }
        }

        public string QueryKey
        {
            get
            {
                object o = ViewState["QueryKey"];
                if (o != null)
                {
                    return (string)o;
                }
                return "sortId";
            }
            set
            {
                ViewState["QueryKey"] = value;
            }
        }

        public virtual string ContentType
        {
            get
            {
                object o = ViewState["ContentType"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["ContentType"] = value;
            }
        }

        /// <summary>
        /// Wraps the context lookup so that any exception becomes -1.
        /// </summary>
        public int GetIntFromQueryString(string key)
        {
            try
            {
                Meta.Web.CurrentContext context = MContext.Current;
                return context.GetIntFromQueryString(key);
            }
            catch { return -1; }
        }

        public override void DataBind()
        {
            // Defaults are the first page with Size items, so Size 10 gives items 1 to 10.
            int pageIndex = 1;
            int pageSize = Size;
            Pagination pagination = null;
            if (!string.IsNullOrEmpty(PageControl))
            {
				// Looked up through Parent, so the pager must be in the same naming container as
				// this control.
				pagination = Parent.FindControl(PageControl) as Pagination;
				if (pagination != null)
				{
					pageIndex = pagination.PageIndex;
					pageSize = pagination.PageSize;
				}
            }
            // Both flags can be combined with |=; with neither set, the order carries no flags.
            SortOrder order = new SortOrder();
            if (Ordering)
				order.OrderSortFlags |= SortOrderFlags.SortOrder;
			if (SortOrderByTotalView)
				order.OrderSortFlags |= SortOrderFlags.TotalView;
            ObjectSet os = Contents.GetContents(ContentType, SortId, Reccommend, pageIndex, pageSize, order);
            if (pagination != null)
            {
                // Lets the pager compute its page count from all matching items rather than from
                // this page's count.
                pagination.TotalData = os.TotalCount;
            }
            DataSource = os.List;
            base.DataBind();
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ((System.Web.UI.Control)this).DataBind();
        }
    }
}
