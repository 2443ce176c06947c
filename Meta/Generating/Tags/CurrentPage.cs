/*
 * Holds paging state for one rendered list: the links to the first, previous, next and last pages,
 * the page count, the current index, the total and a list of PageItem entries. The first and last
 * links default to "#", previous and next default to null, and the numbers start at zero. Pages is
 * created once; callers add to the list rather than replacing it.
 */
using System.Collections.Generic;

namespace Meta.Generating.Tags
{
	/// <summary>
	/// 当前页
	/// </summary>
	public class CurrentPage
	{
		string nextpage = null;


		string lastpage = "#";
		string firstpage = "#";
		string prepage = null;

		int pageCount = 0;
		int pageIndex = 0;
		int total = 0;

		public string Nextpage
		{
			get { return nextpage; }
			set { nextpage = value; }
		}

        public string Prepage
		{
			get { return prepage; }
			set { prepage = value; }
		}

        public string Lastpage
		{
			get { return lastpage; }
			set { lastpage = value; }
		}

        public string Firstpage
		{
			get { return firstpage; }
			set { firstpage = value; }
		}

        /// <summary>
        /// 页数
        /// </summary>
        public int PageCount
		{
			get { return pageCount; }
			set { pageCount = value; }
		}

        /// <summary>
        /// Exposes the pageIndex field.
        /// </summary>
        public int CurrentIndex
		{
			get { return pageIndex; }
			set { pageIndex = value; }
		}

        public int Total
		{
			get { return total; }
			set { total = value; }
		}

		List<PageItem> pages = new List<PageItem>();

        public List<PageItem> Pages
		{
			get { return pages; }

		}


	}
}
