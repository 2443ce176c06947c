/*
 * Keeps recent keywords for each type in one long-lived cookie, each type a subkey holding a
 * url-encoded comma list. GetRecords reads the request cookie. The two-argument SetRecord finds or
 * creates the cookie and keeps it in HttpContext.Items for the rest of the request. It merges the
 * word through the three-argument overload and then sets the cookie on the response.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Meta.Contents
{
    public class Records
    {
        public static List<Record> GetRecords(string type)
        {
            List<Record> list = new List<Record>();
            HttpCookie cookie = HttpContext.Current.Request.Cookies[key];

            if (cookie == null)
            {
                return list;
            }

            // A missing subkey gives null, treated as empty, so the result is an empty list. Empty
            // pieces between commas are skipped, and a keyword that itself held a comma comes back
            // as two records.
            string records = HttpContext.Current.Server.UrlDecode(cookie.Values[type]);
            if (records == null)
            {
                records = "";
            }

            string[] feeds = records.Split(',');

            Record record;
            foreach (string feed in feeds)
            {
                if (!string.IsNullOrEmpty(feed))
                {
                    record = new Record();
                    record.KeyWord = feed;
                    list.Add(record);
                }
            }

            return list;
        }

        public static void SetRecord(string type, string[] records, ref HttpCookie cookie)
        {
            string cookierecords = HttpContext.Current.Server.UrlDecode(cookie.Values[type]);
            if (cookierecords == null)
            {
                cookierecords = "";
            }

            string[] storedRecords = cookierecords.Split(',');
            //追掉重复
            foreach (string record in records)
            {
                // Only words not already stored are added, each one prepended so the newest comes
                // first, e.g. stored "b,a" plus "c" becomes "c,b,a".
                if (!string.IsNullOrEmpty(record) && !StringHelper.InArray(record, storedRecords, false))
                {
                    if (cookierecords.Length > 0)
                    {
                        cookierecords = "," + cookierecords;
                    }

                    cookierecords = record + cookierecords;
                }
            }

            string[] mergedRecords = cookierecords.Split(',');

            // Beyond 10 entries only the first 10, which are the newest, are kept.
            if (mergedRecords.Length > 10)
            {
                string[] newrecords = new string[10];
                for (int i = 0; i < 10; i++)
                {
                    newrecords[i] = mergedRecords[i];
                }

                cookie.Values[type.ToString()] = HttpContext.Current.Server.UrlEncode(string.Join(",", newrecords));

                return;
            }

            cookie.Values[type.ToString()] = HttpContext.Current.Server.UrlEncode(cookierecords);
        }

        private static string key = "____meta_records";
        public static void SetRecord(string type, string word)
        {
            // Keeping the cookie in Items lets several calls in one request build on the same
            // object instead of rereading the request cookie.
            HttpCookie cookie = HttpContext.Current.Items[key] as HttpCookie;

            if (cookie == null)
            {
                cookie = HttpContext.Current.Request.Cookies[key];
                if (cookie == null)
                {
                    cookie = new HttpCookie(key);

                    cookie.Expires = DateTime.Now.AddYears(50);
                    HttpContext.Current.Response.AppendCookie(cookie);
                }

                // The expiry is renewed for an existing cookie too, because cookies read from the
                // request carry no expiry.
                cookie.Expires = DateTime.Now.AddYears(50);
                HttpContext.Current.Items[key] = cookie;
            }

            if (!string.IsNullOrEmpty(word))
            {
                SetRecord(type, new string[] { word }, ref cookie);
            }

            // SetCookie replaces any response cookie of the same name, so the last call in a
            // request sends the fully merged value.
            HttpContext.Current.Response.SetCookie(cookie);
        }
    }
}
