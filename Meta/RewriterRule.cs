/*
 * Holds a LookFor/SendTo string pair, which XmlSerializer reads and writes as attributes of those
 * names on one element.
 */
using System;

namespace Meta{
	/// <summary>
	/// 重写的时候使用的规则
	/// </summary>
	[Serializable]
	public class RewriterRule{
		private string lookFor;
		private string sendTo;


		[System.Xml.Serialization.XmlAttribute("LookFor")]
		public string LookFor{
			get{return lookFor;}
			set{lookFor = value;}
		}


		[System.Xml.Serialization.XmlAttribute("SendTo")]
		public string SendTo{
			get{return sendTo;}
			set{sendTo = value;}
		}
	}
}
