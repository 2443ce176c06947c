/*
 * Holds a shared list of regex patterns with replacement texts; Write applies each pattern
 * case-insensitively to the rendered output, and does nothing until Add has been called.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace Meta.Generating
{
	public class CopyrightInfo
	{
		private static NameValueCollection data;

		public static void Add(string r,string text){
			if(data==null){
				data=new NameValueCollection();
			}
			data.Add(r.ToLower(),text);
		}

		internal static void Write(ref string text)
		{
			if(data==null) return;
			Regex regex = null;
			foreach(string key in data.Keys){
				regex=new Regex(key,RegexOptions.IgnoreCase);
				text=regex.Replace(text,data[key]);
			}
		}
	}
}
