/*
 * Holds one smiley record as four plain get/set properties: an integer id plus code, URL and text
 * strings, with no validation and no defaults beyond zero and null.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Common
{
	public class Smiley
	{
		private int smileyid;
		private string smileycode;
		private string smileyurl;
		private string smileytext;

		public int SmileyID
		{
			get{ return smileyid;}
			set{ smileyid = value;}
		}

		public string SmileyCode
		{
			get{ return smileycode;}
			set{ smileycode = value;}
		}

		public string SmileyUrl
		{
			get{ return smileyurl;}
			set{ smileyurl = value;}
		}

		public string SmileyText
		{
			get{ return smileytext;}
			set{ smileytext = value;}
		}
	}        
}
