/*
 * Holds one side page's settings and generates its static pages with Channel.BuildPage, using the
 * template that PageHelper resolves. A single page is rendered once, to the file that Content
 * names under FilePath. Otherwise Content names a provider whose side-data items each become one
 * page. Each page gets the item's ID as a query value, then the item's PageUrl is set and saved
 * back through that provider.
 */
using System;
using Meta.Web.Configuration;
using Meta;
using System.Collections;
using System.Collections.Specialized;

namespace Meta.Portal.Channels
{
	/// <summary>
	/// 边页
	/// </summary>
	public class Sidepage
	{
		private int pageID;
		public int PageID
		{
			get { return pageID; }
			set { pageID = value; }
		}
		private string name;
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		private bool single;
		public bool Single
		{
			get{ return single; }
			set{ single = value; }
		}

		private string content;
		public string Content
		{
			get { return content; }
			set { content = value; }
		}
		private string template;
		public string Template
		{
			get { return template; }
			set { template = value; }
		}
		private string filepath;
		public string FilePath
		{
			get { return filepath; }
			set { filepath = value; }
		}

		private string description;
		public string Description
		{
			get { return description; }
			set { description = value; }
		}


		/// <summary>
		/// 创建页面
		/// </summary>
		/// <returns></returns>
		public bool BuildPage()
		{
			// FilePath must not be null. A trailing slash is added so that page names can be
			// appended directly.
			string path = filepath;
			if(!path.EndsWith("/"))
				path+="/";

			string tplPath = PageHelper.GetTemplate(template);
			if (Single)
			{
				Channel.BuildPage(tplPath, path + content);
			}
			else
			{
			
				ISidedataProvider sdp = ProviderManager.Instance(content) as ISidedataProvider;
				ArrayList arr = GetContents();
				// GetContents gives null when Content does not resolve to an ISidedataProvider,
				// which is reported as false. An empty list still counts as success.
				if (arr != null)
				{
					foreach (IContent item in arr)
					{
						NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
						nvc.Add("ID", item.ID.ToString());
						Channel.BuildPage(tplPath, path + item.PageName, nvc);
						item.PageUrl = path + item.PageName;
						sdp.Save(item);
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Generates the same per-item pages as BuildPage(), but over a list the caller supplies.
		/// Any exception is reported as false, and items built before the failure keep their pages
		/// and saved URLs.
		/// </summary>
		public bool BuildPage(ArrayList list)
		{
			string path = filepath;
			if (!path.EndsWith("/"))
				path += "/";

			string tplPath = PageHelper.GetTemplate(template);
			{
				try
				{
					ISidedataProvider sdp = ProviderManager.Instance(content) as ISidedataProvider;
					foreach (IContent item in list)
					{
						NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
						nvc.Add("ID", item.ID.ToString());
						Channel.BuildPage(tplPath, path+item.PageName, nvc);
						item.PageUrl = path + item.PageName;
						sdp.Save(item);
					}
				}
				catch
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 获取内容列表
		/// </summary>
		/// <returns></returns>
		public ArrayList GetContents()
		{
			ISidedataProvider sdp = ProviderManager.Instance(content) as ISidedataProvider;
			if (sdp != null)
			{
				return sdp.GetSidedata();
			}
			return null;


		}

	}
}
