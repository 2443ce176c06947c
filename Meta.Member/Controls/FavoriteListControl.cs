/*
 * Data list that shows the current user's favorites of one content type, one page at a time.
 * OnLoad looks up a Pagination control in the parent by the PageControl id and takes the page
 * index and size from it. Without one it uses page 1 and its own PageSize. It then fetches through
 * ProfileAccess.GetFavorites, reports the total back to the pager and binds. PageSize, ContentType
 * and PageControl live in ViewState with defaults of 20, 1000 and "topage".
 */
using System;
using System.Collections.Generic;

using Meta;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;
using Meta.Generating.Tags;
using Meta.Controls;
using Meta.Formatting;

namespace Meta.Member.Controls
{
    public class FavoriteListControl : MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Pagination pg = Parent.FindControl(this.PageControl) as Pagination;
            int pageIndex = 1;
            int pageSize = this.PageSize;
            if (pg != null)
            {
                pageIndex = pg.PageIndex;
                pageSize = pg.PageSize;
            }   

            int userId = Users.CurrentUser.UserId;
            ObjectSet ret = ProfileAccess.GetFavorites(userId, ContentType, pageIndex, pageSize);
            if (pg != null)
            {
                // Only set when a pager was found; without one just the first page is shown and
                // the total goes nowhere.
                pg.TotalData = ret.TotalCount;
            } 

            // The item template is passed through ResourceLoader.Replace before DataBind, so every
            // item is formatted with the replaced string.
            this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString);
            
            this.DataSource = ret.List;

            this.DataBind();

        }

        public int PageSize
        {
            get {
                object obj = this.ViewState["PageSize"];
                if (obj != null)
                {
                    return (int)obj;
                }
                return 20;
            }
            set { this.ViewState["PageSize"] = value; }
        }

        public int ContentType
        {
            get
            {
                object obj = this.ViewState["ContentType"];
                if (obj != null)
                {
                    return (int)obj;
                }
                return 1000;
            }
            set { this.ViewState["ContentType"] = value; }
        }

        public string PageControl
        {
            get
            {
                object obj = this.ViewState["PageControl"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "topage";
            }
            set { this.ViewState["PageControl"] = value; }
        }

    }
}
