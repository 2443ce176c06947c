/*
 * Describes one tag parameter in a form XML can serialize: name, title, description, default value
 * and an IsDefault flag, all written as attributes. The strings default to empty and the flag to
 * false.
 */
using System;
using System.Xml;

namespace Meta.Portal.Tags
{
	/// <summary>
	/// TagParam 描述 TAG 的参数类型
	/// </summary>
	[Serializable]
	public class TagParam
	{
		private string name = "";
		/// <summary>
		/// 参数名
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Name")]
		public string Name
		{
			set { name= value; }
			get { return name;}
		}

		private string title = "";
		/// <summary>
		/// 参数标题
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Title")]
		public string Title
		{
			set { title= value; }
			get { return title;}
		}

		private string description = "";
		/// <summary>
		/// 参数描述
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Description")]
		public string Description
		{
			set { description= value; }
			get { return description;}
		}

		private string defvalue = "";
		/// <summary>
		/// 默认值
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("DefaultValue")]
		public string DefaultValue
		{
			set { defvalue= value; }
			get { return defvalue;}
		}

		private bool _default = false;
		/// <summary>
		/// 为默认值
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("IsDefault")]
		public bool IsDefault
		{
			set { _default= value; }
			get { return _default;}
		}

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create instances while
		/// reading.
		/// </summary>
		public TagParam()
		{
		}

		/// <summary>
		/// Sets name, title, description and default value in that order; IsDefault stays false.
		/// </summary>
		public TagParam(string n, string t,string des,string dv)
		{
			name = n;
			title = t;
			description = des;
			defvalue = dv;
		}
	}
}
