/*
 * Reads and writes objects as XML files or strings, using XmlSerializer instances cached per type.
 * It also encodes name/value collections as a run of {[name][value]} groups. FormatTextProperty
 * escapes braces and brackets so they cannot end a group early. TextPropertySerializer finds each
 * group with the shared regex and restores the value with TextPropertyUnReplace.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace Meta{
	/// <summary>
	/// Summary description for SerializationHelper.
	/// </summary>
	public static class SerializationHelper{
		/// <summary>
		/// The lazy groups stop at the first "][" and "]}", and Singleline lets values span line
		/// breaks; this holds only because literal brackets and braces are escaped before writing.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\{\\[(?<name>.*?)\\]\\[(?<content>.*?)\\]\\}",System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);//用于匹配自定义xml文本

		public static object Load(Type type,string filename){
			FileStream stream = null;
			try{
				stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				XmlSerializer x = GetXmlSerializer(type);
				return x.Deserialize(stream);
			}catch (Exception ex){		
				// Log the error stating it was unable to deserialize the xml into the specified type,
				// and included the path that was being used to retrieve the xml from.

				Meta.Diagnostics.Log.WriteErrorX(ex.ToString());
				// Any failure, from a missing file to XML that does not fit the type, is logged in
				// full and replaced with one fixed message.
				throw new MException("配置文件读取错误！");
			}finally{
				if (stream != null) stream.Close();
			}


		}

		/// <summary>
		/// 获取一个缓存中的XmlSerializer
		/// </summary>
		/// <param name="type">对象的类型</param>
		/// <returns></returns>
		public static XmlSerializer GetXmlSerializer(Type type){
			// For the type Meta.RewriterRule the key is "MCACHE_META_REWRITERRULE"; reusing the
			// serializer avoids the cost of building a new one on every call.
			string cacheKey = "MCACHE_"+type.FullName.ToUpper().Replace(".","_");
			XmlSerializer ret = MCache.Get(cacheKey) as XmlSerializer;
			if (ret==null){
				ret = new XmlSerializer(type);
				MCache.Max(cacheKey,ret);
			}

			return ret;
		}

		public static string Serialize(object obj){
			MemoryStream stream = new MemoryStream();
			try{
				XmlSerializer x = GetXmlSerializer(obj.GetType());
				x.Serialize(stream,obj);
				// Rewinds the stream so the reader starts at the beginning of the written XML
				// instead of at its end.
				stream.Position = 0;

                StreamReader sr = new StreamReader(stream);

				return sr.ReadToEnd() ;
			}catch (Exception ex){
				throw ex;
			}finally{
				if (stream != null) stream.Close();
			}
		}

		public static void Save(object obj, string filename){
			FileStream stream = null;
			try{
				// FileMode.Create overwrites an existing file from the start.
				stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				XmlSerializer x = GetXmlSerializer(obj.GetType());
				x.Serialize(stream, obj);
			}catch( Exception ex ){
				throw ex;
            }finally{
				if (stream != null) stream.Close();
			}//end try
		}//end func

		/// <summary>
		/// 根据文本属性序列化到类
		/// </summary>
		/// <param name="text"></param>
		/// <param name="custom"></param>
		public static void TextPropertySerializer(string text,NameValueCollection custom){
			Match m = regex.Match(text);
			while (m.Success){
				string name = m.Groups["name"].Value;
				string content = m.Groups["content"].Value;

				// Only the content is unescaped; the name is stored as captured, and a later group
				// with the same name replaces the earlier value.
				custom[name] = TextPropertyUnReplace(content);

				m = m.NextMatch();
			}
		}

		/// <summary>
		/// 将键值对转变为自定义xml文本
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string FormatTextProperty(string key,string value){
			// For key "a[1]" and value "x}" the result is "{[a^<@1^>@][x^)@]}".
			return "{["+TextPropertyReplace(key) + "]["+TextPropertyReplace(value)+"]}";
		}

		/// <summary>
		/// 将键值对转变为自定义xml文本
		/// </summary>
		/// <param name="custom"></param>
		/// <returns></returns>
		public static string FormatTextProperty(NameValueCollection custom){
			string ret = "";

			foreach (string key in custom.Keys){
				ret += "{["+TextPropertyReplace(key) + "]["+TextPropertyReplace( custom[key] )+"]}";
			}

			return ret;
		}

		/// <summary>
		/// 把字符串变换为不可在自定义xml文本中出现的字符串
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string TextPropertyReplace(string s){
			// Null and empty both become an empty string, so a null value reads back as empty.
			if (string.IsNullOrEmpty(s)) return "";

			s = s.Replace("{","^(@");
			s = s.Replace("[","^<@");
			s = s.Replace("}","^)@");
			s = s.Replace("]","^>@");

			return s;
		}

		/// <summary>
		/// 恢复替换的字符串
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string TextPropertyUnReplace(string s){
			if (string.IsNullOrEmpty(s)) return "";

			s = s.Replace("^(@","{");
			s = s.Replace("^<@","[");
			s = s.Replace("^)@","}");
			s = s.Replace("^>@","]");

			return s;
		}
	}
}
