/*
 * Property container backed by dictionaries, holding string values by name and an optional
 * `AttributeSet` per key. Adding an existing key overwrites its value, and the indexer stores
 * `value.ToString()`. Reading an unknown key through the indexer throws `KeyNotFoundException`.
 */
using System.Web;
using System.Collections.Generic;



namespace Meta.Formatting
{
	/// <summary>
	/// 自定义参数，没有实体
	/// </summary>
	public class CustomObject : IPropertyContainer
	{

		private Dictionary<string,string> properties = new Dictionary<string,string>();
		private Dictionary<string,AttributeSet> attributes = new Dictionary<string,AttributeSet>();

		public CustomObject() { }

		public IEnumerable<string> PropertyNames{ get{ return properties.Keys; }}
		

		public object this[string key]
		{
			get{ return properties[key]; }
			set{ Add(key, value.ToString()); }
		}

		/// <summary>
		/// Without attributes, any `AttributeSet` stored earlier for this key is left in place.
		/// </summary>
		public void Add(string k, string v)
		{
			if(properties.ContainsKey(k))
			{
				properties[k]=v;
				return;
			}
			properties.Add(k,v);
		}
		public void Add(string k,string v,AttributeSet atts)
		{
			if(properties.ContainsKey(k))
			{
				properties[k]=v;
				attributes[k]=atts;
				return;
			}
			properties.Add(k,v);
			attributes.Add(k,atts);
		}
		/// <summary>
		/// Returns null when the key was never added with attributes.
		/// </summary>
		public AttributeSet AttributeSet(string key)
		{
			if(attributes.ContainsKey(key))
				return attributes[key];
			return null;
		}
	}
}
