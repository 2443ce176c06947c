/*
 * Loads key/value pairs from a text file whose lines have the form <s>key</s><d>value</d>. The
 * table is cached under the file name. Replace then treats each key as a case-insensitive regular
 * expression and substitutes that key's value throughout the input. GetTempData builds, on first
 * use, a two-way table mapping keys to values and values back to keys, and M reads its group "key"
 * from that table.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
namespace Meta.Contents
{
	/// <summary>
	/// 文本资源类
	/// </summary>
	public class TextResources
	{
		public TextResources(string fileName,int cacheSeconds)
		{
			string cacheKey=fileName;
			// The cache key is the file name exactly as passed in, so different spellings of one
			// path load separately.
			data=MCache.Get(cacheKey) as Hashtable;
			if(data==null)
			{
				data=new Hashtable();
				string path=MContext.MapPath(fileName);
				// A missing file leaves an empty table, and nothing is cached for it.
				if(!System.IO.File.Exists(path))return;
				using(TextReader tr=new StreamReader(path,Encoding.Default))
				{
					string str;
					while((str=tr.ReadLine())!=null)
					{
						Regex regex=new Regex("\\G<s>(?<key>.+)</s><d>(?<value>.+)</d>$");
						Match match=regex.Match(str);
						// When a key appears more than once, the first line wins and later ones
						// are ignored.
						if(match.Success&&data[match.Groups["key"].Value]==null)
						{
							data.Add(match.Groups["key"].Value,match.Groups["value"].Value);
						}
					}
					tr.Close();
				}
				// cacheSeconds only decides whether the table is cached; its value is not passed
				// to the cache.
				if(cacheSeconds>0)MCache.Insert(cacheKey,data);
			}
		}

		/// <summary>
		/// 使用此处定义的键值对对指定的字符串执行替换
		/// </summary>
		/// <param name="doubleaction">是否进行双向运算</param>
		public string Replace(string input,bool doubleaction)
		{
			string output=input;

			foreach(string key in data.Keys)
			{
				// Keys are applied in Hashtable order, which is unspecified, so overlapping
				// patterns may replace in either order.
				Regex regex=new Regex(key,RegexOptions.IgnoreCase|RegexOptions.Multiline|RegexOptions.Singleline);
				output=regex.Replace(output,data[key].ToString());
			}
			return output;
		}

		private string M(Match m)
		{
			return GetTempData()[m.Groups["key"].Value].ToString();
		}

		private Hashtable GetTempData()
		{
			if(temp==null)
			{
				temp=new Hashtable();
				foreach(string key in data.Keys)
				{
					if(temp[key]==null)temp.Add(key,data[key]);
					// A value that equals an existing key keeps that key's entry, because the
					// first entry added wins.
					if(temp[data[key]]==null)temp.Add(data[key],key);
				}
			}
			return temp;
		}

		private Hashtable data;
		private Hashtable temp;
	}
}
