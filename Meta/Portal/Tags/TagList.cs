/*
 * Gives a list of tag descriptions the XML root element "TagList" for serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Portal.Tags
{
	[XmlRoot("TagList")]
	public class TagList:List<TagDesgin>
	{
	}
}
