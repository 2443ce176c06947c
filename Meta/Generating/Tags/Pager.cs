/*
 * Renders a numbered pager for a generated list page. It reads the page count, current page,
 * totals and URL patterns from the template's attributes and from its own, then picks a window of
 * page numbers around the current page. It fills a CurrentPage object with one PageItem per
 * number, plus first, previous, next and last links. Each URL pattern holds a {0} slot that
 * string.Format fills with "" for page 1 or "-n" for page n. Most settings are parsed on first
 * read and cached in fields, and the HTML text is assembled by TypeFormatting from the Describe,
 * BeginTag, Pages and EndTag templates.
 */
using System;
using Meta.Formatting;
using System.IO;

namespace Meta.Generating.Tags
{
	public class Pager : Tag
	{
		public Pager(string expression)
			: base(expression)
		{ }
		public Pager(string att, string par)
			: base(att, par)
		{ }


		protected override int GetIndex
		{
			get
			{
				int i = this.Attributes.GetInt("index");
				if (i <= -1) return 999;  //对就页面名称只能在最后运行  
				return i;
			}
		}

		public virtual string Describe
		{
			get
			{
				string res = this.Attributes["Describe"];
				if (!string.IsNullOrEmpty(res)) return res;
				return "";
			}
		}

		

		/// <summary>
		/// -1 marks "not read yet". The template's pagecount is parsed on first access and defaults
		/// to 1 when absent; int.Parse throws on a non-numeric value. GetPagePath sends page
		/// numbers above this count to MorePageUrlFormat.
		/// </summary>
		int _pageCount = -1;
		private int PageCount
		{
			get
			{
				if (_pageCount == -1)
				{
					string p = this.Template.Attributes["pagecount"];
					if (string.IsNullOrEmpty(p))
						_pageCount = 1;
					else
						_pageCount = int.Parse(p);
				}
				return _pageCount;
			}

		}

        private int PageIndex
        {
            get
            {
                return this.Template.PageIndex;
            }

        }


        string pageUrlFormat;
        public string PageUrlFormat
		{
			get
			{
				if (pageUrlFormat == null)
				{
					// A template-supplied __pageurl wins. FormatPath turns each dot of its file
					// name into "{0}.", so "list.html" becomes "list{0}.html", which yields
					// "list.html" for page 1 and "list-3.html" for page 3. If FormatPath throws,
					// the raw value is kept.
					pageUrlFormat = this.Template.Attributes["__pageurl"];
					if (!string.IsNullOrEmpty(pageUrlFormat))
					{
						try
						{
							pageUrlFormat = FormatPath(pageUrlFormat, "{0}.");
						}
						catch { }
					}
					else
					{
						string v = _attributes["pageUrlFormat"];
						// Otherwise the tag's own pageUrlFormat is prefixed. A value IsAbsoluteUrl
						// rejects, with AbsolutePath on, gets the configured SiteUrl; every other
						// case, including an absolute value, gets ApplicationPath.
						if (!StringHelper.IsAbsoluteUrl(v) && GeneratConfig.GetConfig().AbsolutePath)
						{
							pageUrlFormat = GeneratConfig.GetConfig().SiteUrl + v;
						}
						else
						{
							pageUrlFormat = MContext.ApplicationPath + v;
						}
					}
				}
				return pageUrlFormat;
			}
			
		}

		string morePageUrlFormat;
		public string MorePageUrlFormat
		{
			get
			{
				if (morePageUrlFormat == null)
				{
					// Resolved the same way as PageUrlFormat, from __morepageurl and the
					// MorePageUrlFormat attribute; this pattern serves page numbers above
					// PageCount.
					morePageUrlFormat = this.Template.Attributes["__morepageurl"];
					if (!string.IsNullOrEmpty(morePageUrlFormat))
					{
						try
						{
							morePageUrlFormat = FormatPath(morePageUrlFormat, "{0}.");
						}
						catch { }
					}
					else
					{
						string v = _attributes["MorePageUrlFormat"];
						if (!StringHelper.IsAbsoluteUrl(v) && GeneratConfig.GetConfig().AbsolutePath)
						{
                            morePageUrlFormat = GeneratConfig.GetConfig().SiteUrl + v;
						}
						else
						{
							morePageUrlFormat = MContext.ApplicationPath + v;
						}
					}
				}
				return morePageUrlFormat;
			}
			
		}

		int pageButtonCount = -1;
		public  int PageButtonCount
		{
			get
			{
				if (pageButtonCount == -1)
				{
					string v = _attributes["pageButtonCount"];
					if (string.IsNullOrEmpty(v ))
					{
						pageButtonCount = 10;
					}
					else
					{
						pageButtonCount = int.Parse(v);
					}
				}
				return pageButtonCount;
			}

		}


		int totalCount = -1;
		public  int TotalCount
		{
			get
			{
				if (totalCount == -1)
				{
					string c = this.Template.Attributes["total"];
					if (string.IsNullOrEmpty(c))
					{
						totalCount = 1;
					}
					else
					{
						totalCount = int.Parse(c);
					}
				}
				return totalCount;
			}

		}


		public int TempIndex
		{
			get
			{
				return TypeParse.ToInt(this.Template.Attributes["__tempindex"], 0);
			}
		}

		public int AllPage
		{
			get
			{
				// pageall may exceed pagecount, and the pages in between are linked through
				// MorePageUrlFormat; PageCount is the fallback handed to TypeParse.ToInt.
				return TypeParse.ToInt(this.Template.Attributes["pageall"], this.PageCount);
			}
		}

        string selectedNumberColor;

		public string SelectedNumberColor
		{
			get
			{
				if (selectedNumberColor == null)
				{
					string data = _attributes["selectedNumberColor"];
					if (string.IsNullOrEmpty(data))
					{
						selectedNumberColor = "#ff0000";
					}
					else
					{
						selectedNumberColor = data;
					}
				}
				return selectedNumberColor;
			}
			
		}


        string format;
		public string Pages
		{
			get
			{
				if (format == null)
				{
					format = _attributes["Pages"]; 
				}
				if (format != null) return format;
				return "";
			}
			
		}

        private string FormatPath(string src, string des)
		{
            // Every dot in the file name is replaced, so "a.b.html" becomes "a{0}.b{0}.html". The
            // rewritten name then replaces each occurrence of the old name anywhere in src.
            string fileName = System.IO.Path.GetFileName(src);
			return src.Replace(fileName, fileName.Replace(".", des));
		}

		public override string RenderContents()
		{
			string slect = this.Attributes["htmlbegin"];
			// With one page or fewer, only htmlbegin and htmlend are emitted.
			if (AllPage > 1)
			{
				int first = 1;
                
				// Traced with AllPage 20 and PageButtonCount 10: the default window is 1..10,
				// since last is exclusive. For PageIndex 8, round is 6, so last becomes 14 and
				// first 4, showing 4..13. For PageIndex 19, last 25 is capped to 21 and first
				// becomes 11, showing 11..20. Pages up to 6 keep 1..10.
				int last = AllPage > PageButtonCount ? PageButtonCount + 1 : AllPage + 1;
				int round = PageButtonCount / 2 + 1;
				if (PageIndex > round)
				{
					last = PageIndex + round;
					if (last <= PageButtonCount) last = PageButtonCount + 1;
					if (AllPage < last) last = AllPage + 1;
					first = last - PageButtonCount;
					// When AllPage is below the button count, last - PageButtonCount drops under 1
					// and is clamped.
					first = first < 1 ? 1 : first;
				}
				CurrentPage page = new CurrentPage();
				page.PageCount = this.AllPage;
				page.CurrentIndex = this.PageIndex;
				page.Total = this.TotalCount;
				String pageUrl;
				for (var i = first; i < last; i++)
				{
					PageItem item = new PageItem();
					
					// The current page is rendered as coloured text with a no-op link, so it
					// cannot be followed.
					if (i == PageIndex)
					{
					    item.PageIndex = "<font color='" + SelectedNumberColor + "'>" + i.ToString() + "</font>";
						item.PageUrl = "javascript:void(0);";
					}
					else
					{
						item.PageIndex = i.ToString();
						
                        pageUrl = GetPagePath(i);
						// Page 1 gets an empty suffix so its URL is the bare file name; every
						// other page gets "-n".
						if (i == 1)
						{
							item.PageUrl = string.Format(pageUrl, "");
						}
						else
						{
                            item.PageUrl = string.Format(pageUrl, "-" + i);
						}
					}
					page.Pages.Add(item);
				}
				// Firstpage is set only when not on page 1, and it always uses PageUrlFormat.
				if (PageIndex > 1)
				{
					page.Firstpage = string.Format(PageUrlFormat, "");
				}
				
				if (PageIndex < AllPage)
					page.Lastpage = string.Format(GetPagePath(AllPage),"-" + AllPage);
				
				if (PageIndex < AllPage)
					page.Nextpage = string.Format(GetPagePath(PageIndex + 1), "-" + (PageIndex + 1));
				else
					page.Nextpage = page.Lastpage;

				// Previous from page 2 targets page 1, so it uses the empty suffix, like the
				// numbered link.
				if (PageIndex > 1)
					page.Prepage = string.Format(GetPagePath(PageIndex - 1), PageIndex - 1 == 1 ? "" : "-" + (PageIndex - 1));
				else
					page.Prepage = page.Firstpage;
				
				// Output order: htmlbegin, Describe, BeginTag (omitted on page 1), one Pages block
				// per number, EndTag (omitted on the last page), htmlend.
				slect += TypeFormatting.Format(page, this.Describe);
				if (PageIndex > 1) slect += TypeFormatting.Format(page, this.BeginTag);
                for (int i = 0; i < page.Pages.Count; i++)
                {
                    PageItem current = page.Pages[i];
                    string format = this.Pages;
                    slect+=TypeFormatting.Format(current, format);
                }
				if (PageIndex < AllPage) slect += TypeFormatting.Format(page, this.EndTag);
			}
			slect += this.Attributes["htmlend"];
			return slect;
		}

		/// <summary>
		/// For example, with pagecount 5 and pageall 12, pages 1 to 5 use PageUrlFormat and page 6
		/// onward uses the more-page pattern.
		/// </summary>
		private string GetPagePath(int p)
		{
			if (PageCount >= p) return PageUrlFormat;
			return MorePageUrlFormat;
		}
	}

}
