/*
 * Template control that runs a search built from the query string and shows its results. The work
 * happens in OnPreRender, not in AttachChildControls, which is empty. Results go to the "result"
 * list, and the total count goes to the "topage" pager when that pager exists.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Collections.Generic;

namespace FendeVo.Controls
{
	public class SearchResult : BaseTemplateControl
	{
		public SearchResult() : base()
		{
			this.FileUrl = Templates.GetTemplate("searchResult.ascx","~/themes/controls/searchResult.ascx");
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            MetaDataList onlines = this.FindControl("result") as MetaDataList;
            // If the template has no "result" list, the search is skipped entirely.
            if (onlines != null)
            {
                Meta.Web.CurrentContext context = MContext.Current;
                SearchQuery query = SearchIndexs.GetSearchQueryFromQueryString(context.QueryString);
                // Page 1 with size 50 is used only when the template has no "topage" pager.
                query.PageIndex = 1; query.PageSize = 50;
                Pagination pg = this.FindControl("topage") as Pagination;
                if (pg != null)
                {
                    query.PageIndex = pg.PageIndex; query.PageSize = pg.PageSize;
                }

                Meta.Web.Common.ObjectSet set = SearchIndexs.Search(query);
                if (pg != null)
                {
                    // Setting the pager's total lets it work out how many pages the result set
                    // spans.
                    pg.TotalData = set.TotalCount;
                }

                onlines.DataSource = (List<object>)set.List;
                onlines.DataBind();

            }
        }

		protected override void AttachChildControls()
		{

        }
	}
}
