/*
 * Reads and writes site files given as application URLs. Paths are mapped with MContext.MapPath,
 * and text uses the configured charset, or gb2312 when none is set. Both methods create the target
 * folder first, even when only reading. FormatFileName fills the date tokens found in content
 * paths.
 */
using System.IO;
using System.Text;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using System;

namespace Meta.Portal
{
    public class IO
    {
        /// <summary>
        /// 获取模板文件
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetTextFile(string url)
        {
            string fn = MContext.Current.MapPath(url);
            string dir = fn.Replace(Path.GetFileName(fn), "");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string charset = GeneralConfig.Charset;
            if (string.IsNullOrEmpty(charset))
            {
                charset = "gb2312";
            }
            // An unknown charset name makes Encoding.GetEncoding throw.
            Encoding encoding = Encoding.GetEncoding(charset);
            string text = "";
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(fn, encoding);
                text = sr.ReadToEnd();

                return text;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool SaveFile(string url, string text)
        {
            string fn = MContext.Current.MapPath(url);
            string dir = fn.Replace(Path.GetFileName(fn), "");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string charset = GeneralConfig.Charset;
            if (string.IsNullOrEmpty(charset))
            {
                charset = "gb2312";
            }

            Encoding encoding = Encoding.GetEncoding(charset);

            // File.Create truncates an existing file. Only failures while encoding or writing
            // return false; errors from mapping the path, creating the folder or opening the file
            // propagate.
            FileStream fo = File.Create(fn);
            try
            {
                byte[] data = encoding.GetBytes(text);
                fo.Write(data, 0, data.Length);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                fo.Close();
            }
        }

        /// <summary>
        /// 格式化文件格式
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string FormatFileName(string path)
        {
            // Uses local time, and month and day have no leading zero, e.g. {month} in the third
            // month becomes 3, not 03.
            DateTime now = DateTime.Now;

            string returnValue = path.Replace("{year}", now.Year.ToString());
            returnValue = returnValue.Replace("{month}", now.Month.ToString());
            returnValue = returnValue.Replace("{day}", now.Day.ToString());

            return returnValue;
        }
    }
}
