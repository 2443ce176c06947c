/*
 * String helpers shared across the site: array lookup, URL and HTML handling, width-based
 * truncation, MD5 hex digests, and drawing text into a wrapped bitmap. The methods keep no state.
 * MD5 relies on TypeParse.BytesToString for its uppercase hex form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Meta
{
    /// <summary>
    /// 字符串处理
    /// </summary>
    public class StringHelper
    {
        /// <summary>
        /// 字符串是否在数组中
        /// </summary>
        public static bool InArray(string str, string[] array, bool ignoreCase)
        {
            return IndexOfArray(str, array, ignoreCase) > -1;
        }

        public static int IndexOfArray(string str, string[] array)
        {
            return IndexOfArray(str, array, false);
        }

        private static int IndexOfArray(string str, string[] array, bool ignoreCase)
        {
            for (int i = 0; i < array.Length; i++)
            {
                // Array items are trimmed before comparing but str is not. The first match wins,
                // so a duplicate returns the lower index.
                if (string.Compare(str, array[i].Trim(), ignoreCase) == 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// 是否为带协议的绝对地址
        /// </summary>
        public static bool IsAbsoluteUrl(string url)
        {
            return !string.IsNullOrEmpty(url) && Regex.IsMatch(url, @"^[a-zA-Z][a-zA-Z0-9+.-]*://");
        }

        public static string Join(string separator, int[] values)
        {
            string[] items = new string[values.Length];
            for (int i = 0; i < values.Length; i++) items[i] = values[i].ToString();
            return string.Join(separator, items);
        }

        public static string[] Split(string str, string separator)
        {
            // StringSplitOptions.None keeps empty pieces, so "a,,b" split on "," gives three
            // items.
            return str.Split(new string[] { separator }, StringSplitOptions.None);
        }

        /// <summary>
        /// 按显示宽度截取(双字节字符计2), 截断时追加end
        /// </summary>
        public static string UnicodeSubString(string str, int len, string end)
        {
            // Null, empty or a non-positive len returns str unchanged.
            if (string.IsNullOrEmpty(str) || len <= 0) return str;
            int width = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // Characters above 0xFF count 2 and the rest count 1. When the running width
                // passes len, the string is cut before that character. Example with len 3 on
                // "a中b": the widths run 1, 3, 4, so the result is "a中" plus end. The length of end
                // is not counted.
                width += str[i] > 0xff ? 2 : 1;
                if (width > len) return str.Substring(0, i) + end;
            }
            return str;
        }

        /// <summary>
        /// 去掉HTML标记
        /// </summary>
        public static string ClearHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            // Script and style blocks are removed together with their content first, because the
            // later tag pass alone would leave their code behind as text. Singleline lets a block
            // span lines, and the lazy .*? stops at the first matching close tag.
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"<[^>]*>", "");
            // Only &nbsp; is decoded; other entities stay as written.
            return html.Replace("&nbsp;", " ");
        }

        /// <summary>
        /// 取出HTML中全部图片地址
        /// </summary>
        public static string[] MatchImg(string html)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(html))
            {
                // Captures the src value up to a quote, whitespace or >, whether it is quoted with
                // " or ' or not quoted. An img without src adds nothing.
                foreach (Match m in Regex.Matches(html, @"<img\b[^>]*?\bsrc\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase))
                    list.Add(m.Groups[1].Value);
            }
            return list.ToArray();
        }

        public static string MD5(string str)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // Yields the 32-character uppercase hex form of the MD5 of the UTF-8 bytes.
                return TypeParse.BytesToString(md5.ComputeHash(Encoding.UTF8.GetBytes(str)));
            }
        }

        public static string ToString(object value)
        {
            // Both null and DBNull become the empty string.
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static string UrlEncode(string str)
        {
            return HttpUtility.UrlEncode(str);
        }

        /// <summary>
        /// 将文字画成指定宽度的图片, 自动换行
        /// </summary>
        public static Image TexttoImage(string text, string fontName, int fontSize, int width)
        {
            using (Font font = new Font(fontName, fontSize, GraphicsUnit.Pixel))
            {
                SizeF size;
                using (Bitmap b = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(b))
                {
                    // The 1×1 bitmap only supplies a Graphics for measuring. Passing width as the
                    // layout limit makes the height include wrapped lines.
                    size = g.MeasureString(text, font, width);
                }
                // One pixel row is added above the rounded-up height. The caller owns the returned
                // bitmap and must dispose it.
                Bitmap image = new Bitmap(width, (int)Math.Ceiling(size.Height) + 1);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    g.DrawString(text, font, Brushes.Black, new RectangleF(0, 0, width, size.Height + 1));
                }
                return image;
            }
        }
    }
}
