/*
 * Helpers for the content collector. They choose a data source, turn a link found on a page into
 * an absolute URL, read a local file in a given charset, and convert a template with {name}
 * placeholders into a regular expression with named groups. All methods are static, and the only
 * shared state is the pattern strings they read.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Meta.Contents;
using System.Web;
namespace Meta.Plugin
{
    	/// <summary>
    	/// CollectHelper 的摘要说明
    	/// </summary>
    	public class CollectHelper
        {


            /// <summary>
            /// An empty source falls back to HttpWeb. Otherwise the loaded object is returned only
            /// if it implements IDataSource, and null is returned if it does not.
            /// </summary>
            public static IDataSource CreateSource(string source)
            {
                if (String.IsNullOrEmpty(source))
                    return new HttpWeb();
                return Assemblies.GetAssemblie(source) as IDataSource;
            }
            public static string[] Sources()
            {
                return new string[] { };
            }
            public static string AbsoluteUrl(string refurl, string url)
            {

                if (StringHelper.IsAbsoluteUrl(url))
                    return url;
                string value = url;
                if (value.StartsWith("/"))
                {
                    Uri u = new Uri(refurl);
                    value = "http://" + u.Authority + value;
                }
                else
                {
                    string currpath = refurl.Replace("/" + Path.GetFileName(refurl), "");
                    while (value.StartsWith("../"))
                    {
                        // Each leading "../" drops one path segment; extra "../" segments stop
                        // at the site root.
                        int root = currpath.IndexOf("://");
                        int cut = currpath.LastIndexOf("/");
                        if (cut >= 0 && (root < 0 || cut > root + 2))
                            currpath = currpath.Substring(0, cut);
                        value = value.Substring(3);
                    }
                    value = currpath + "/" + value;
                }

                return value;

            }
            /// <summary>
            /// Maps url to a server path and reads the whole file in charset, which defaults to
            /// gb2312 when none is given. A read failure returns "" instead of throwing, and the
            /// reader is closed in finally on both paths.
            /// </summary>
            public static string ReadFile(string url, string charset)
            {
                string path = MContext.MapPath(url);
                if (String.IsNullOrEmpty(charset))
                    charset = "gb2312";
                Encoding en = Encoding.GetEncoding(charset);

                string result = "";
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(path, en);
                    result = sr.ReadToEnd();

                    return result;
                }
                catch
                {
                    return "";
                }
                finally{
                    if (sr != null)
                    {
                        sr.Close();
                        sr.Dispose();
                    }
                }
            }
            /// <summary>
            /// Matches a {name} placeholder whose name starts with a letter, a CJK character or an
            /// underscore. The pattern string then rewrites it into a lazy named group, so {title}
            /// becomes (?&lt;title&gt;.*?).
            /// </summary>
            private static string expression = @"\{(?<value>[一-龥A-Za-z_]+?.*?)\}";
            private static string pattern = @"(?<${value}>.*?)";
            /// <summary>
            /// A " -- " in a template marks text to skip and is turned into .*?.
            /// </summary>
            private static string commonexp = @" -- ";
            private static string commonpat = @".*?";
            /// <summary>
            /// Does the same conversion as ToRegular, but a placeholder's group cannot cross a
            /// '&gt;' or match '[' or '^', which keeps a captured href inside its tag.
            /// </summary>
            public static string ToRegularForHref(string s)
            {
                if (String.IsNullOrEmpty(s)) return "";
                string link = @"(?<${value}>[^\[^>]*?)";
                string result = s.Replace("\n", "");
                result = Regex.Replace(result, expression, link);
                result = Regex.Replace(result, commonexp, commonpat);

                return result;
            }
            /// <summary>
            /// Line breaks are removed before the conversion. For example,
            /// &lt;h1&gt;{title}&lt;/h1&gt; -- &lt;p&gt;{body}&lt;/p&gt; becomes
            /// &lt;h1&gt;(?&lt;title&gt;.*?)&lt;/h1&gt;.*?&lt;p&gt;(?&lt;body&gt;.*?)&lt;/p&gt;.
            /// Other regex characters in the template are left as they are.
            /// </summary>
            public static string ToRegular(string s)
            {
                if (String.IsNullOrEmpty(s)) return "";

                string result = s.Replace("\n", "");
                result = Regex.Replace(result, expression, pattern);
                result = Regex.Replace(result, commonexp, commonpat);

                return result;
            }

        }
}
