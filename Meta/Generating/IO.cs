/*
 * Reads and writes text files at paths mapped through MContext.MapPath, using the charset from
 * GeneratConfig and falling back to gb2312 when it is empty. Both file methods create the target
 * directory first. The FormatFileName overloads replace {year}, {month} and {day} with the current
 * date, and Replace then treats any other braced text as a DateTime format string.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Meta.Formatting;

namespace Meta.Generating
{
	/// <summary>
	/// IO 的摘要说明。
	/// </summary>
	public class IO
	{
		/// <summary>
		/// 读取文档
		/// </summary>
		public static string GetTextFile(string url)
		{
			string path = MContext.MapPath(url);

			// Example: C:\site\a\b.htm gives C:\site\a\ as the directory.
			string filepath = path.Replace(Path.GetFileName(path),"");
			if (!Directory.Exists(filepath))
				Directory.CreateDirectory(filepath);

			string charset = GeneratConfig.GetConfig().Charset;
			if (string.IsNullOrEmpty(charset))
				charset = "gb2312";

			Encoding ec = Encoding.GetEncoding(charset);
			string text = "";
			StreamReader s=null;
			try
			{
				s = new StreamReader(path, ec);
				text = s.ReadToEnd();

				return text;

			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new MException("读取文件" + url + "失败！", ex);
			}
			finally
			{
				if (s != null)
				{
					s.Close();
					s.Dispose();
				}
			}
		}

		/// <summary>
		/// 保存文件
		/// </summary>
		public static bool SaveFile(string url, string text)
		{
			string path = MContext.MapPath(url);

			string filepath = path.Replace(Path.GetFileName(path),"");
			if (!Directory.Exists(filepath))
				Directory.CreateDirectory(filepath);


			string charset = GeneratConfig.GetConfig().Charset;
			if (string.IsNullOrEmpty(charset))
				charset = "gb2312";

			Encoding ec = Encoding.GetEncoding(charset);

			// Errors while creating the file are thrown, while errors while encoding or writing
			// return false. File.Create replaces any existing content.
			FileStream s = File.Create(path);

			try
			{
				byte[] bytes = ec.GetBytes(text);

				s.Write(bytes, 0,bytes.Length);

				return true;
			}
			catch
			{

				return false;
			}
			finally
			{
				s.Close();
				s.Dispose();
			}
		}
		/// <summary>
		/// 格式化路径字符串
		/// </summary>
		public static string FormatFileName(string path)
		{
			DateTime d=DateTime.Now;
			// Month and day are not zero-padded, so 5 March gives 3 and 5.
			string filename = path.Replace("{year}", d.Year.ToString());
			filename = filename.Replace("{month}", d.Month.ToString());
			filename = filename.Replace("{day}", d.Day.ToString());

			// The lazy match takes each pair of braces on its own, so "{yyyyMMdd}_{HH}" is
			// formatted as two separate matches.
			string format = @"\{(?<value>.*?)\}";
			filename = Regex.Replace(
				filename,
				format,
				new MatchEvaluator(Replace),
				RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Singleline);

			return filename;
		}
		/// <summary>
		/// 格式化
		/// </summary>
		public static string FormatFileName(string path, TextFormatting format)
		{
			// Braces are swapped for square brackets while format.Format runs and restored
			// afterwards. Any square brackets already in the path also become braces.
			string filename = path.Replace('{', '[').Replace('}', ']');

			filename = format.Format(filename);
			filename = filename.Replace('[', '{').Replace(']', '}');
			string f = @"\{(?<value>.*?)\}";
			filename = Regex.Replace(
				filename,
				f,
				new MatchEvaluator(Replace),
				RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Singleline);

			return filename;
		}

		static string Replace(Match match)
		{
			// Example: {HHmm} at 14:05 becomes 1405. DateTime.Now is read again for each match.
			return match.Value.Replace("{" + match.Groups["value"].Value + "}",
				DateTime.Now.ToString(match.Groups["value"].Value));
		}
	}
}
