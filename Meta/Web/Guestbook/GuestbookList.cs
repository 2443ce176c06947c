/*
 * Public list of guestbook entries that are marked for display, bound only on first load. Paging
 * comes from a named sibling Pagination control when PageControl is set, and otherwise from this
 * control's own PageIndex and PageSize.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Guestbook
{
	public class GuestbookList : Meta.Controls.MetaDataList
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Postbacks keep the items bound on first load; nothing is fetched again.
			if(!Page.IsPostBack)
			{
                if (!string.IsNullOrEmpty(PageControl))
                {
                    // The pager is looked up among the parent's children, so it must sit in the
                    // same naming container.
                    Pagination pagination = this.Parent.FindControl(PageControl) as Pagination;
                    // If the named pager is not found no DataSource is set, yet DataBind still
                    // runs below.
                    if (pagination != null)
                    {
                        // -1 for type asks for all types, and true for display limits the list to
                        // displayed entries; the pager receives the total count so it can show the
                        // page count.
                        ObjectSet data = GuestbookAccess.GetGuestbooks(-1, true, pagination.PageIndex, pagination.PageSize);
                        pagination.TotalData = data.TotalCount;
                        DataSource = data.List;
                    }
                }
                else
                {
                    ObjectSet data = GuestbookAccess.GetGuestbooks(-1, true, this.PageIndex, this.PageSize);
                    DataSource = data.List;
                }
				
                DataBind();
			}
		}

		
        /// <summary>
        /// Kept in ViewState so a value set in markup or code survives postbacks; unset, it is page
        /// 1.
        /// </summary>
        public int PageIndex
        {
            get
            {
                object obj = ViewState["pageindex"];
                if (obj != null)
                {
                    return (int)obj;
                }

                return 1;
            }
            set
            {
                ViewState["pageindex"] = value;
            }
        }

        /// <summary>
        /// Unset, the page size is 1, so without a pager or an explicit size each page shows a
        /// single entry.
        /// </summary>
        public int PageSize
        {
            get
            {
                object obj = ViewState["PageSize"];
                if (obj != null)
                {
                    return (int)obj;
                }

                return 1;
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }
		public string PageControl
		{
			get
			{
				object obj = ViewState["PageControl"];
				if (obj != null)
				{
					return (string)obj;
				}

				return "";
			}
			set
			{
				ViewState["PageControl"] = value;
			}
		}
	}
}
