/*
 * Maps attribute types to their argument arrays, with one entry per type. Add and the indexer
 * setter both replace any existing entry, while the getter throws for a type never added.
 */
using System;
using System.Collections.Generic;

namespace Meta.Formatting
{
	public class AttributeSet
	{
		public object[] this[Type key]
		{
			get { return attributeSet[key]; }
			set { Add(key,value); }
		}
		public IEnumerable<Type> Keys
		{
			get { return attributeSet.Keys; }
		}
		Dictionary<Type, object[]> attributeSet = new Dictionary<Type,object[]>();
		public void Add(Type attribute, object[] _params)
		{
			if (attributeSet.ContainsKey(attribute))
			{
				attributeSet[attribute] = _params;
			}
			else
			{
				attributeSet.Add(attribute, _params);
			}
		}
	}
}
