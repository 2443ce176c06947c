/*
 * Keeps Field objects in order and renders them as a comma-separated select list of
 * table-qualified column names.
 */
using System;
using System.Collections;

namespace Meta.Data
{
	[Serializable]
	public class FieldCollection : CollectionBase 
	{
		public FieldCollection()
		{
		}

		public void Insert(Field field)
		{
			int index = this.Count;
			this.List.Insert(index,field);
		}

		public void Insert(int index,Field field)
		{
			int i = index;
			// An index past the end, or exactly -1, appends the field. Any other negative value
			// reaches List.Insert, which throws ArgumentOutOfRangeException.
			if(i > this.Count || i ==-1)
				i = this.Count;
			this.List.Insert(i,field);
		}

		public void Add(Field field)
		{
			this.List.Add(field);
		}

		public int IndexOf(Field field)
		{
			return this.List.IndexOf(field);
		}
		
		public void Remove(Field field)
		{
			List.Remove(field);
		}

		public Field this[int index]
		{
			get
			{
				return ((Field)(List[index]));
			}
		}

		/// <summary>
		/// Compares lowercased names and returns the first match, or null if none matches. A null
		/// name throws once the collection holds any field.
		/// </summary>
		public Field this[string name]
		{
			get{
				foreach(Field f in this.List)
					if(f.Name.ToLower() == name.ToLower())
						return f;
				return null;
			}
		}

		internal string ToSqlText()
		{
			string str = string.Empty;
			foreach (Field f in this)
			{
				if (str.Length > 0)
					str+= ",";

				// Function text is prepended with no separator. For example, Function "count "
				// with table Orders and column Id gives "count Orders.Id".
				if (f.Function != null)
					str += f.Function + f.TableName + "." + f.Name;
				else
					str += f.TableName + "." + f.Name;
			}
			return str;
		}
	}
}
