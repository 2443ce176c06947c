/*
 * Serializable user type stored as XML attributes in the member config, together with its list of
 * page templates. AddPage gives each new page the next free id from GetMaxId. Remove deletes a
 * page by that id, which is the value ConfigEditor's page checkboxes carry.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Meta.Member
{
	[Serializable]
	public class UserType
	{
		[XmlArray("Pages")]
		public System.Collections.Generic.List<PageTemplate> Pages
		{
			get
			{
				return pages;
			}
			set
			{
				pages = value;
			}
		}

		[XmlAttribute("UserGroup")]
		public int UserGroup
		{
			get
			{
				return ugroup;
			}
			set
			{
				ugroup = value;
			}
		}
		[XmlAttribute("RootPath")]
		public string RootPath
		{
			get
			{
				return rootPath;
			}
			set
			{
				rootPath = value;
			}
		}
		[XmlAttribute("EntityCode")]
		public string EntityCode
		{
			get
			{
				return entitycode;
			}
			set
			{
				entitycode = value;
			}
		}

		[XmlAttribute("Id")]
		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
		[XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		[XmlAttribute("Review")]
		public bool Review
		{
			get
			{
				return review;
			}
			set
			{
				review = value;
			}
		}

		private System.Collections.Generic.List<PageTemplate> pages = new System.Collections.Generic.List<PageTemplate>();
		/// <summary>
		/// These defaults apply to new types and to XML that lacks the attribute: group 2, root
		/// "~/space/", id -1, empty name.
		/// </summary>
		private int ugroup=2;
		private string rootPath="~/space/";
		private int id=-1;
		private string name = "";
		private string entitycode;
		private bool review;
		public bool AddPage(string temp, string file)
		{
			// Both template and file are required; if either is missing, nothing is added and
			// false is returned.
			if (!string.IsNullOrEmpty(temp) && !string.IsNullOrEmpty(file))
			{
				PageTemplate pt = new PageTemplate();
				pt.Id = GetMaxId();
				pt.Template = temp;
				pt.Pagefile = file;
				Pages.Add(pt);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Removes only the first page whose id matches; returns false when none does.
		/// </summary>
		public bool Remove(int id)
		{
			PageTemplate pt = null;
			foreach (PageTemplate p in this.Pages)
			{
				if (p.Id == id)
				{
					pt = p;
					break;
				}
			}
			if (pt != null)
			{
				Pages.Remove(pt);
				return true;
			}
			return false;
		}
		private int GetMaxId()
		{
			// Returns one more than the highest existing id, e.g. ids 1, 4, 2 give 5, and an empty
			// list gives 1; ids freed below the maximum are not reused.
			int id = 1;
			foreach (PageTemplate pt in Pages)
			{
				if (pt.Id >= id) id = pt.Id + 1;
			}
			return id;
		}
	}
}
