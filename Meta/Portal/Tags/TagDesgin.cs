/*
 * Describes one tag in a form XML can serialize: name, title, description and button image as
 * attributes, and its parameters as a TagParams array. The strings start empty, while the
 * parameter list stays null until it is set or deserialized.
 */
using System;
using System.Collections.Generic;
using TagParam = Meta.Generating.Tags.TagParam;

namespace Meta.Portal.Tags
{
	[System.Serializable]
	public class TagDesgin
	{
		private string des = "";
		private string title="";
		private string image = "";
		private string key ="";
		private List<TagParam> paras;

		/// <summary>
		/// Name is stored in the field called key.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}
	
		[System.Xml.Serialization.XmlArray("TagParams")]
		public List<TagParam> TagParams
		{
			get
			{
				return paras;
			}
			set
			{
				paras = value;
			}
		}


		[System.Xml.Serialization.XmlAttribute("Description")]
		public string Description
		{
			get
			{
				return des;
			}
			set
			{
				des = value;
			}
		}

		[System.Xml.Serialization.XmlAttribute("Title")]
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}
		[System.Xml.Serialization.XmlAttribute("ButtonImage")]
		public string ButtonImage
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
			}
		}

	}
}
