/*
 * Stores name/value pairs and writes them into page text as hidden input fields. ToString builds
 * one input per key, and Write places that markup just before a marker or, when no marker is
 * found, at the end of the text.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;



namespace Meta.Generating
{

	/// <summary>
	/// ViewState
	/// </summary>
    public class ViewState : NameValueCollection
	{
		/// <summary>
		/// The sign is used as a case-insensitive regular expression pattern. Every match gets the
		/// hidden inputs inserted in front of it, and the text of sign itself is put back after
		/// them.
		/// </summary>
		public virtual void Write(ref string text,string sign)
		{
			Regex regex=new Regex(sign,RegexOptions.IgnoreCase);
			if(regex.IsMatch(text))
			{
				text = regex.Replace(text, ToString() + sign);
			}
			else
			{
				text = text + ToString();
			}
		}


		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			
			foreach (string key in Keys)
			{
				// The id and name are both the key. base[key] joins several values for one key
				// with commas, and only the value is HTML-encoded.
				sb.AppendLine(string.Format("<input id=\"{0}\" name=\"{0}\" type=\"hidden\" value=\"{1}\" />",key,System.Net.WebUtility.HtmlEncode(base[key])));
			}
			
			return sb.ToString();
		}
	}
}
