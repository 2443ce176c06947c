/*
 * Maps table names to arrays of join conditions and renders them as a chain of LEFT OUTER JOIN
 * clauses, with each table's conditions joined by AND.
 */
using System.Collections.Specialized;

namespace Meta.Data
{
	public class TableCollection : NameObjectCollectionBase
	{
		// Creates an empty TableCollection.
		public TableCollection() {
		}

		public void Add(string name, string[] conditions) 
		{ 
			// Adding a name that already exists replaces its conditions. The base class's default
			// key comparison ignores case.
			if(this[name]!=null)
				BaseRemove(name);
			BaseAdd((string) name.Clone(), conditions); 
		}

		public void Add(string name, string condition)
		{
			// A null or empty condition stores an empty array, which ToSqlText renders with no ON
			// clause.
			Add(name, string.IsNullOrEmpty(condition) ? new string[0] : new string[] { condition });
		}

		public void Remove(string name)
		{
			BaseRemove(name);
		}

		// Gets or sets the array of string associated with the specified key.
		public string[] this[string name] 
		{
			get 
			{
				return (name == null) ? null : (string[]) BaseGet(name);
			}
			set 
			{ 
				Add(name,value); 
			}
		}

		public string[] this[int index] 
		{
			get 
			{
				return this[Keys[index]];
			}
			set 
			{ 
				this[Keys[index]] = value; 
			}
		}

		internal string ToSqlText ()
		{
			string str = string.Empty;
			foreach (string tableName in this)
			{
				str += " LEFT OUTER JOIN  " + tableName;
				string[] conditions=this[tableName];
				// For example, Orders with conditions a=b and c=d renders as " LEFT OUTER JOIN
				// Orders ON a=b AND c=d".
				if(conditions.Length>0)
				{
					str +=" ON ";
					for(int i=0;i<conditions.Length;i++)
					{
						if(i>0)
							str+= " AND ";
						str += conditions[i];
					}
				}
			}
			return str;
		}
	}
}
