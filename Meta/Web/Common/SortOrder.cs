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
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("SortOrderFlags:");
			for(int i=0;i<6;i++)
			{
				if((flags&(SortOrderFlags)i)==((SortOrderFlags)i))
				{
					builder.Append(i.ToString() + ";");
				}
			}
			builder.Append("Properties:");
			foreach(string od in Properties)
			{
				builder.Append(od + ";");
			}
			return builder.ToString();
		}
	}
}
