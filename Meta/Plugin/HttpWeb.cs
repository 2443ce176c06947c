/*
 * Fetches web pages over HTTP GET as a data source. It builds a list of content URLs and returns
 * one page per Read call, with image and link addresses made absolute. InitList expands Listing
 * lines into URLs, then treats each Pattern line as one level deeper: it fetches every URL in the
 * list and replaces the list with the "href" captures found. Read walks that list forward or
 * backward by the "order" setting. Request applies cookie and charset settings, records baseUrl
 * for SetAbsoluteUrl, and can append pages found by "mergepages" patterns, using the merging flag
 * to keep that step from nesting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Collections;
using Meta;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Data;

namespace Meta.Plugin
{
    public class HttpWeb : IDataSource
    {
        private string list = "";
        private string pattern = "";
        /// <summary>
        /// Position of the next URL Read returns. InitList sets it to the first or last entry, and
        /// each successful Read moves it by one.
        /// </summary>
        private int index;
        private string encoding;
        /// <summary>
        /// Stays null until InitList runs, which Test, Read and Urls trigger on first use.
        /// </summary>
        private ArrayList urls;
        private NameValueCollection settings;
        /// <summary>
        /// Holds the URL last passed to Request, so SetAbsoluteUrl has to run right after the
        /// Request whose page it rewrites.
        /// </summary>
        private string baseUrl;
        /// <summary>
        /// True while ReadData or a merge step is fetching, so Request skips following mergepages
        /// for those pages.
        /// </summary>
        private bool merging;
        /// <summary>
        /// Filled once by GetMergepages, so later changes to the "mergepages" setting are not seen.
        /// </summary>
        private string[] mergepages;

        public NameValueCollection Settings
        {
            get
            {
                // Created on demand so lookups such as Settings["order"] never run against a null
                // collection.
                if (settings == null)
                {
                    settings = new NameValueCollection();
                }
                return settings;
            }
            set
            {
                settings = value;
            }
        }

        // A port may follow the host (a site served on another port than 80).
        static string urlexp = "^http(s)?://([\\w-]+\\.)+[\\w-]+(:\\d+)?(/[\\w- ./?%&=,|]*)?$";
        /// <summary>
        /// Named groups are numbered 1 to 4 here, so \2 is hhh. The closing quote must therefore
        /// match the opening one, or both must be absent.
        /// </summary>
        static string imgsrc = @"<img(?<Attributes1>[\s\S]*?)src=(?<hhh>['""""]?)(?<url>[^\[^>]*?\.(?:gif|jpg|jpeg|jpe|png|bmp))\2(?<Attributes2>[\s\S]*?)>";
        static string ahref = @"<a(?<Attributes1>[\s\S]*?)href=(?<hhh>['""""]?)(?<url>[^\[^>]*?)\2(?<Attributes2>[\s\S]*?)>";

        /// <summary>
        /// Runs both tag patterns over the page in place, resolving each captured address through
        /// Evuluator. A null or empty page is left untouched.
        /// </summary>
        private void SetAbsoluteUrl(ref string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                data = Regex.Replace(data, @imgsrc, new MatchEvaluator(Evuluator), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                data = Regex.Replace(data, @ahref, new MatchEvaluator(Evuluator), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
        }
        /// <summary>
        /// Resolves the url group against baseUrl with CollectHelper.AbsoluteUrl and puts the
        /// result back into the matched tag text. On an empty capture or any exception it returns
        /// the tag unchanged.
        /// </summary>
        private string Evuluator(Match match)
        {
            string host = baseUrl;
            try
            {
                if (!string.IsNullOrEmpty(match.Groups["url"].Value))
                {
                    string url = match.Groups["url"].Value;
                    url = CollectHelper.AbsoluteUrl(host, url);
                    return match.Value.Replace(match.Groups["url"].Value, url);
                }
                else
                {
                    return match.Value;
                }
            }
            catch
            {
                return match.Value;
            }
        }

        /// <summary>
        /// Addresses of list pages separated by carriage returns. A line may hold one {a-b} number
        /// range.
        /// </summary>
        public string Listing
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
            }
        }

        /// <summary>
        /// 正则匹配 {ur} 的子页
        /// </summary>
        public string Pattern
        {
            get
            {
                return pattern;
            }
            set
            {
                pattern = value;
            }
        }

        /// <summary>
        /// Encoding name used to decode responses and to read the cookie file. When empty, Request
        /// falls back to Encoding.Default.
        /// </summary>
        public string Charset
        {
            get
            {
                return encoding;
            }
            set
            {
                encoding = value;
            }
        }

        /// <summary>
        /// Returns the entry at index + 1, or an empty string when the list is not built or that
        /// position lies past its end.
        /// </summary>
        public string Current
        {
            get
            {
                if (urls != null && urls.Count > index + 1)
                {
                    return urls[index + 1].ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Builds the list if needed and returns InitList's message followed by every URL on its
        /// own line. If the list already exists, only the header and URLs are returned.
        /// </summary>
        public string Test()
        {
            string msg = "";
            if (urls == null)
            {
                msg = InitList();
            }
            msg += "\r\n内容地址:\r\n";
            foreach (string url in urls)
            {
                msg += url + "\r\n";
            }
            return msg;
        }

        /// <summary>
        /// Returns false when index is outside the list or the fetch throws. Example with three
        /// URLs and order "asc": index starts at 0, reads 0, 1 and 2, then 3 fails the range check.
        /// With any other order it reads 2, 1, 0 and stops at -1.
        /// </summary>
        public bool Read(ref string data)
        {
            if (urls == null)
            {
                InitList();
            }
            if (index < 0 || index > urls.Count - 1)
            {
                return false;
            }
            try
            {
                string url = urls[index].ToString();
                data = Request(url);
                SetAbsoluteUrl(ref data);
                if (!string.IsNullOrEmpty(Settings["order"]) && Settings["order"].ToLower() == "asc")
                {
                    index++;
                }
                else
                {
                    index--;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private string InitList()
        {
            urls = new ArrayList();
            string msg = "";
            // Dropping "\n" and splitting on "\r" lets both CRLF and bare CR line breaks separate
            // entries.
            string[] lines = Listing.Replace("\n", "").Split('\r');
            foreach (string line in lines)
            {
                // Only the first {a-b} in a line is expanded. For example, "list_{1-3}.html"
                // yields list_1, list_2 and list_3.
                Match m = Regex.Match(line, @".*?(?<index>{\d+?-\d+?}).*?");
                if (m.Success)
                {
                    string key = m.Groups["index"].Value;
                    string vs = key.Substring(1, key.Length - 2);
                    string[] vss = vs.Split('-');
                    // TypeParse.ToInt is called with 0 as the fallback, and Min/Max let a reversed
                    // range like {5-2} still count 2 through 5.
                    int v1 = TypeParse.ToInt(vss[0], 0);
                    int v2 = TypeParse.ToInt(vss[1], 0);
                    for (int value = Math.Min(v1, v2); value <= Math.Max(v1, v2); value++)
                    {
                        string url = line.Replace(key, value.ToString());
                        // The trimmed text is tested against urlexp, but the untrimmed line is
                        // what gets stored.
                        if (Regex.IsMatch(url.Trim(), @urlexp))
                        {
                            urls.Add(url);
                        }
                    }
                }
                else if (Regex.IsMatch(line.Trim(), @urlexp))
                {
                    urls.Add(line);
                }
            }
            // Each non-empty Pattern line is one level. Its regex must define a group named "href"
            // for any links to be collected.
            string[] patterns = pattern.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
            msg = "";
            int i = 0;
            while (i < patterns.Length)
            {
                Regex rg = new Regex(patterns[i], RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                i++;
                // The current list is copied and then cleared, so the links found at this level
                // become the input to the next. A level that finds nothing leaves later levels
                // with no URLs to fetch.
                string[] tem = new string[urls.Count];
                urls.CopyTo(tem);
                urls.Clear();
                foreach (string p in tem)
                {
                    if (!string.IsNullOrEmpty(p))
                    {
                        try
                        {
                            string purl = p.Replace("\n", "");
                            string html = Request(purl);
                            // msg keeps the last page read, plus any exception text. It is only
                            // returned when no URLs remain, which lets a caller see what was
                            // fetched.
                            msg = html;//读到了，也不一定有效，要看匹配了几项
                            // The range key is taken from the current level number, so each level
                            // can have its own range.
                            if (!string.IsNullOrEmpty(Settings["lrange" + (i - 1)]))
                            {
                                string zo = Settings["lrange" + (i - 1)];
                                // The setting has the form "start -- end". The page is narrowed to
                                // the first text running from start to end, and the whole page is
                                // kept when that does not match. A missing end part leaves just
                                // the start pattern.
                                string[] zos = zo.Split(new string[] { " -- " }, StringSplitOptions.None);
                                string zo1 = zos[0];
                                string zo2 = "";
                                if (zos.Length > 1)
                                {
                                    zo2 = zos[1];
                                }
                                Match zom = Regex.Match(html, zo1 + ".*?" + zo2, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if (zom.Success)
                                {
                                    html = zom.Value;
                                }
                            }
                            // Every match contributes its href, resolved against the page it came
                            // from. Only results passing urlexp are kept.
                            Match m = rg.Match(html);
                            while (m.Success)
                            {
                                string href = m.Groups["href"].Value;
                                href = CollectHelper.AbsoluteUrl(purl, href);
                                if (Regex.IsMatch(href, @urlexp))
                                {
                                    urls.Add(href);
                                }
                                m = m.NextMatch();
                            }
                        }
                        catch (Exception e)
                        {
                            msg += e.ToString();
                        }
                    }
                }
            }
            // Read moves forward only when "order" is "asc", so that value starts at the front;
            // otherwise Read walks backwards from the last url.
            if (!string.IsNullOrEmpty(Settings["order"]) && Settings["order"].ToLower() == "asc")
            {
                index = 0;
            }
            else
            {
                index = urls.Count - 1;
            }
            // A non-empty list replaces the message with a count. The fixed message is used only
            // when nothing at all was read.
            if (urls.Count > 0)
            {
                msg = urls.Count + "条内容链接\r\n";
            }
            if (msg == "")
            {
                msg = "未读到列表页!";
            }
            return msg;
        }

        /// <summary>
        /// Builds the list on first access, so callers can read it without calling Test or Read.
        /// </summary>
        public ArrayList Urls
        {
            get
            {
                if (urls == null)
                {
                    InitList();
                }
                return urls;
            }
        }

        /// <summary>
        /// Fetches one address with merging set, so mergepages are not followed, then makes its
        /// links absolute. Returns an empty string if anything throws.
        /// </summary>
        public string ReadData(object param)
        {
            try
            {
                merging = true;
                string msg = Request(param.ToString());
                merging = false;
                SetAbsoluteUrl(ref msg);
                return msg;
            }
            catch
            {
                return "";
            }
        }

        private string Request(string url)
        {
            bool isRequest = false;

            //使用get的根据访问的url传递cookies
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            //header cookies
            if (!string.IsNullOrEmpty(Settings["cookie"]))
            {
                if (Settings["cookie"].ToLower() == "get")
                {
                    request.CookieContainer = CookieHelper.GetCookieContainerByUri(new Uri(url));
                }
                else
                {
                    request.CookieContainer = new CookieContainer();
                    Uri u = new Uri(url);
                    string cookiefile = Settings["cookie"];
                    string cookies = CollectHelper.ReadFile(cookiefile, Charset);
                    string[] arr = cookies.Split(';');
                    foreach (string cookie in arr)
                    {
                        string[] arr1 = cookie.Split('=');
                        // Pairs without '=' are skipped, and text after a second '=' is dropped
                        // from the value.
                        if (arr1.Length > 1)
                        {
                            Cookie c = new Cookie(arr1[0].Trim(), arr1[1].Trim());
                            request.CookieContainer.Add(u, c);
                        }
                    }
                }
            }
            request.AllowAutoRedirect = true;
            // Set before the fetch so the merge step and SetAbsoluteUrl resolve addresses against
            // this URL.
            baseUrl = url;
            request.KeepAlive = false;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";
            request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            request.Method = "GET";
            string html = "";
            HttpWebResponse response = null;
            // Any failure or a status other than OK leaves html empty, because exceptions here are
            // swallowed.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
                isRequest = true;
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    isRequest = false;
                }
                if (isRequest)
                {
                    Encoding programEncoding = Encoding.Default;
                    if (!String.IsNullOrEmpty(Charset))
                    {
                        programEncoding = Encoding.GetEncoding(Charset);
                    }
                    Stream stream = response.GetResponseStream();
                    StreamReader sr = new StreamReader(stream, programEncoding);
                    html = sr.ReadToEnd();
                    sr.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
            catch
            {
            }
            // Line breaks and whitespace between tags are removed and " -- " is collapsed.
            // Patterns, lrange bounds and merge patterns are therefore matched against this
            // compact form.
            html = html.Replace("\r", "").Replace("\n", "").Replace(" -- ", "--");
            html = Regex.Replace(html, @">\s*?<", "><");
            // For each merge pattern, only the first match's href is fetched and appended. merging
            // is raised meanwhile so those nested requests do not merge again.
            if (!merging && GetMergepages.Length > 0)
            {
                merging = true;
                string mhtml = "";
                foreach (string pattern in GetMergepages)
                {
                    Regex rg = new Regex(@pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    Match m = rg.Match(html);
                    if (m.Success)
                    {
                        string href = m.Groups["href"].Value;
                        href = CollectHelper.AbsoluteUrl(baseUrl, href);
                        if (Regex.IsMatch(href, @urlexp))
                        {
                            mhtml += Request(href);
                        }
                    }
                }
                merging = false;
                html += mhtml;
            }
            return html;
        }

        /// <summary>
        /// Passes the setting through CollectHelper.ToRegularForHref and splits the result into
        /// CR-separated patterns. An empty setting gives an empty array, so Request skips merging.
        /// </summary>
        private string[] GetMergepages
        {
            get
            {
                if (mergepages == null)
                {
                    if (!string.IsNullOrEmpty(Settings["mergepages"]))
                    {
                        mergepages = CollectHelper.ToRegularForHref(Settings["mergepages"]).Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        mergepages = new string[0];
                    }
                }
                return mergepages;
            }
        }
    }
}
