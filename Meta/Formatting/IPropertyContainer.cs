using System;
using System.Collections.Generic;

namespace Meta.Formatting
{
	/// <summary>
	/// Provides property names for available (read/write) properties.
	/// </summary>
	/// <remarks>
	/// IPropertyContainer cannot be used for tranversing object model  since the inner objects
	/// are not provided. Instead the implementation should flatten the model hierarchy and provide
	/// all inner properties.
	/// 
	/// Instance of IPropretyContainer may delegate to object, for example Contact. In case of any
	/// ordinary object, property names correspond to object accessor properties.
	/// </remarks> 
	public interface IPropertyContainer
	{
		/// <summary>
		/// Returns available (writable) properties.
		/// </summary>
		IEnumerable<string> PropertyNames{ get; }
		
		/// <summary> 
		/// Get requested property. If property name is unknown (last name in PropertyNames
		/// returns true), returns String.Empty.
		/// </summary>
		object this[string key]{ get; set; }

		/// <summary>
		/// 格式化属性
		/// </summary>
		AttributeSet AttributeSet(string key);
	}
}
