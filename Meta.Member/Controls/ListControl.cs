/*
 * Data list that loads itself in OnLoad. It builds a Query for DataType, takes paging from a
 * sibling Pagination control named by PageControl or else uses its own PageSize, and appends the
 * SqlCommand text and sort entries. It then fetches the page, reports the total to the pager and
 * binds. All settings are kept in ViewState with defaults.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using Meta.Member;
namespace Meta.Member.Controls
{
	public class ListControl : MetaDataList
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Pagination p = this.Parent.FindControl(PageControl) as Pagination;
			// Without a sibling pager, the index stays -1 and the size comes from PageSize.
			int index = -1;
			int size = PageSize;
			if (p != null)
			{
				index = p.PageIndex;
				size = p.PageSize;
			}
			Query query = new Query(DataType);
			query.PageIndex = index;
			query.PageSize = size;
			if (!string.IsNullOrEmpty(SqlCommand))
			{
				query.AppedQuery(SqlCommand);
			}
			if (!string.IsNullOrEmpty(SortOrder))
			{
				// SortOrder is a comma list. An entry over four characters ending in desc sorts
				// descending on what precedes it, so "dateline desc" gives "dateline " with its
				// trailing space. A bare "desc" is treated as a field name.
				string[] sods = this.SortOrder.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string s in sods)
				{
					if (s.Length > 4 && s.EndsWith("desc"))
					{
						query.AddSort(s.Substring(0, s.Length - 4), true);
					}
					else
					{
						query.AddSort(s);
					}
				}
			}
			ObjectSet set = DataHelper.GetList(query);
			if (p != null)
			{
				// The total lets the pager compute its page count for the next request.
				p.TotalData = set.TotalCount;
			}

			this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString, null);
			this.DataSource = set.List;
			this.DataBind();
			
		}
		/// <summary>
		/// Defaults: PageSize 20, DataType "tag", PageControl "topage", empty SqlCommand and
		/// SortOrder.
		/// </summary>
		public int PageSize
		{
			get
			{
				if (ViewState["PageSize"] != null)
				{
					return (int)ViewState["PageSize"];
				}
				return 20;
			}
			set
			{
				ViewState["PageSize"] = value;
			}
		}
		public string SqlCommand
		{
			get
			{
				if (ViewState["SqlCommand"] != null)
				{
					return (string)ViewState["SqlCommand"];
				}
				return string.Empty;
			}
			set
			{
				ViewState["SqlCommand"] = value;
			}
		}
		public string SortOrder
		{
			get
			{
				if (ViewState["SortOrder"] != null)
				{
					return (string)ViewState["SortOrder"];
				}
				return "";
			}
			set
			{
				ViewState["SortOrder"] = value;
			}
		}
		public string DataType
		{
			get
			{
				if (ViewState["DataType"] != null)
				{
					return (string)ViewState["DataType"];
				}
				return "tag";
			}
			set
			{
				ViewState["DataType"] = value;
			}
		}
		public string PageControl
		{
			get
			{
				if (ViewState["PageControl"] != null)
				{
					return (string)ViewState["PageControl"];
				}
				return "topage";
			}
			set
			{
				ViewState["PageControl"] = value;
			}
		}
	}
}
