/*
 * Holds paging state for a list tag: links to the first, previous, next and last pages, the page
 * count, current index, total record count and a list of page items.
 */
using System.Collections.Generic;
using Meta.Web;
using Meta;

namespace Meta.Portal.Tags
{
	public class CurrentPage
	{
		/// <summary>
		/// The first and last links default to "#", while the previous and next links start as
		/// null.
		/// </summary>
		private string lastpage = "#";
		public string Lastpage
		{
			get { return lastpage; }
			set { lastpage = value; }
		}
		private string nextpage;
		public string Nextpage
		{
			get { return nextpage; }
			set { nextpage = value; }
		}
		private string prepage;
		public string Prepage
		{
			get { return prepage; }
			set { prepage = value; }
		}
		private string firstpage = "#";
		public string Firstpage
		{
			get { return firstpage; }
			set { firstpage = value; }
		}

		private int pageCount;
		public int PageCount
		{
			get { return pageCount; }
			set { pageCount = value; }
		}

		private int pageIndex;
		public int CurrentIndex
		{
			get { return pageIndex; }
			set { pageIndex = value; }
		}

		private int total;
		/// <summary>
		/// 总记录数
		/// </summary>
		public int Total
		{
			get { return total; }
			set { total = value; }
		}

		/// <summary>
		/// Created once and exposed without a setter, so callers fill this list rather than replace
		/// it.
		/// </summary>
		private List<PageItem> pages = new  List<PageItem>();
		public List<PageItem> Pages
		{
			get { return pages; }
		}
	}
}
