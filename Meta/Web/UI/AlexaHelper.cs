/*
 * Looks up a domain's Alexa popularity, its Baidu and Google indexed-page counts and its Google
 * PageRank over HTTP. Each method builds a query URL, reads the whole response and picks out one
 * value with XPath, a regular expression or a split. Baidu and Google first reduce the host to its
 * registered domain with GetDomain. Every lookup catches all exceptions and returns a fallback
 * (-1, "0" or the unknown-rank text), so network or parse failures look the same as an empty
 * result.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Meta.Web.UI
{
    /// <summary>
    /// 获取域名在搜索中被收录的情况
    /// </summary>
    public class AlexaHelper
    {
        /// <summary>
        /// 获取Alexa Rank值
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static int AlexaRank(string url)
        {
            // Returns -1 both when the POPULARITY node is missing and when the request or the XML
            // load fails.
            try
            {
                GetDomain(url);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(baseUrl + url);
                WebResponse res = req.GetResponse();
                using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(sr);
                    XmlNode node = xmldoc.SelectSingleNode("/ALEXA/SD/POPULARITY");
                    if (node != null)
                        return TypeParse.ToInt(node.Attributes["TEXT"].InnerText);
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// 获取Baidu收录数
        /// </summary>
        /// <returns></returns>
        public static string Baidu(string domain, ref string url)
        {
            try
            {
                // url is a ref parameter, so the caller also gets the search address that was
                // used, even when "0" comes back; it stays unchanged only if GetDomain throws, as
                // it does for a null domain.
                string host = GetDomain(domain);
                url = "http://www.baidu.com/s?tn=baiduadv&q6=" + host;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                WebResponse res = req.GetResponse();
                // The page is decoded as gb2312; another encoding would garble the Chinese text
                // that the regex matches.
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.GetEncoding("gb2312")))
                {
                    string s = sr.ReadToEnd();
                    // Group q lazily takes everything between the result-count phrase and the
                    // first following 个, and it is returned raw, commas included.
                    Match match = Regex.Match(s, @"<strong>找到相关结果数(?<q>.*?)个");
                    if (match.Success)
                        return match.Groups["q"].Value;

                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// 得到域名
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static string GetDomain(string host)
        {
            string[] hostsplit = host.Split('.');
            string[] spliters = { "com", "org", "net" };
            string url = hostsplit[hostsplit.Length - 1];
            if (hostsplit.Length > 1)
            {
                string over = hostsplit[hostsplit.Length - 2];
                url = over + "." + url;
                if (hostsplit.Length > 2 && StringHelper.InArray(over, spliters, true))
                {
                    over = hostsplit[hostsplit.Length - 3];
                    url = over + "." + url;
                }
            }
            return url;
        }
        /// <summary>
        /// Google收录数
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static string Google(string domain)
        {
            try
            {
                string host = GetDomain(domain);
                string url = "http://www.google.com/search?ie=utf-8&q=site%3A" + host;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US) AppleWebKit/534.7 (KHTML, like Gecko) Chrome/7.0.517.41 Safari/534.7";
                WebResponse res = req.GetResponse();
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.GetEncoding("utf-8")))
                {
                    string s = sr.ReadToEnd();
                    Match match = Regex.Match(s, @"<div id=resultStats>(?<q>.*?)<nobr>");
                    if (match.Success)
                    {
                        s = match.Groups["q"].Value;
                        string resultCount = "";
                        // Keeps only digits and commas from the captured text, e.g. "About 1,230
                        // results " -> "1,230"; when no digit is present the result is an empty
                        // string, not "0".
                        foreach (char c in s)
                        {
                            if (Char.IsNumber(c) || c == ',')
                                resultCount += c.ToString();
                        }
                        return resultCount;
                    }
                    return "0";
                }
            }
            catch
            {
                return "0";
            }

        }
        /// <summary>
        /// 获取Google Pagerank值
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static string GooglePR(string domain)
        {
            try
            {
                PageRank page = new PageRank();
                //拼出URL地址
                string queryUrl = "http://www.google.cn/search?client=navclient-auto&features=Rank:&q=info:" + domain + "&ch=" + page.CalculateChecksum(domain);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(queryUrl);
                //设置HTTP包头的"USER-Agent"属性，模拟浏览器向服务器发送请求，以避免请求过程中被服务器拒绝
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727; .NET CLR 3.0.04506.30)";
                req.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/xaml+xml, application/vnd.ms-xpsdocument, application/x-ms-xbap, application/x-ms-application, */*";
                WebResponse res = req.GetResponse();
                using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                {
                    string s = sr.ReadToEnd();
                    //由于Google返回不规则XML，无法通过XMLDOM读取，只能简单转换。
                    //需要根据冒号拆分返回的字符串
                    string[] FXstr = s.Split(':');
                    if (FXstr.Length == 3)
                    {
                        return FXstr[2].ToString();
                    }
                    return "未知";
                }
            }
            catch
            {
                return "未知";
            }
        }

        /// <summary>
        /// Query prefix for AlexaRank; the url argument is appended right after url=.
        /// </summary>
        private static string baseUrl = "http://data.alexa.com/data/TCaX/0+qO000fV?cli=10&dat=snba&ver=7.0&cdt=alx_vw=20&url=";
    }
}
