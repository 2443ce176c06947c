using System.Collections.Generic;

namespace Meta.Web.Common
{
#if OLDER_COPY // SortOrderType is built from Enumeration.cs
	public enum SortOrderType
	{
		Descending,Ascending
	}
#endif
	/// <summary>
	/// Summary description for SortOrder.
	/// </summary>
	public class SortOrder
	{
		private List<string> properties = new List<string>();
		private SortOrderFlags flags;

		public SortOrder()
		{
		}

		public SortOrder(SortOrderFlags soflags)
		{
		   flags = soflags;
		}
		public SortOrderFlags OrderSortFlags
		{
			get{ return flags; }
			set{ flags = value; }
		}
		public bool HasFlags
		{
			get{ return properties.Count>0 || flags != SortOrderFlags.None;}
		}

		public List<string> Properties
		{
			get{ return properties;}
		}

		public void AddProperty(string name,SortOrderType type)
		{
			properties.Add(name + (type == SortOrderType.Ascending?"":" desc "));
		}

		public void AddProperty(string name)
		{
			properties.Add(name);
		}


		public override string ToString()
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("SortOrderFlags:");
			for(int i=0;i<6;i++)
			{
				if((flags&(SortOrderFlags)i)==((SortOrderFlags)i))
				{
					str.Append(i.ToString() + ";");
				}
			}
			str.Append("Properties:");
			foreach(string od in Properties)
			{
				str.Append(od + ";");
			}
			return str.ToString();
		}
	}
}
